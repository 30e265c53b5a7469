/*
 * Holds a serialized list of typed bonus prefabs and instantiates them by position, by type, or
 * all at once, returning null when nothing can be created.
 */
using System;

using UnityEngine;

public class BonusItemWithPrefab : BonusItem
{
	[Serializable]
	private class BonusPrefabContainer
	{
		public BonusPrefabTypes m_type;
		public GameObject m_prefab;
	}

	public enum BonusPrefabTypes
	{
		BP_BOMB,
		BP_MULTICLAW,
		BP_SIZE
	};
	
	/// <summary>
	/// Position matters: the index methods use array slots, and the type methods take entries in
	/// this order.
	/// </summary>
	[SerializeField] private BonusPrefabContainer[] 	m_bonus_prefabs = new BonusPrefabContainer[1];
	
	
	public GameObject instantiate_first_object()
	{
		// Uses only slot 0; gives null when the list is empty or that slot has no prefab.
		if(m_bonus_prefabs.Length > 0 && m_bonus_prefabs[0].m_prefab)
		{
			return Instantiate(m_bonus_prefabs[0].m_prefab) as GameObject;
		}
		
		return null;
	}
	
	public GameObject instantiate_object(int index)
	{
		if(m_bonus_prefabs.Length > index && m_bonus_prefabs[index].m_prefab)
		{
			return Instantiate(m_bonus_prefabs[index].m_prefab) as GameObject;
		}
		return null;
	}
	
	public GameObject instantiate_object(BonusPrefabTypes bonus_prefab_type)
	{
		foreach(BonusPrefabContainer pre  in m_bonus_prefabs)
		{
			// The first matching entry with a prefab wins; later entries of the same type are
			// ignored.
			if(pre.m_type == bonus_prefab_type && pre.m_prefab != null)
			{
				return Instantiate(pre.m_prefab) as GameObject;
			}
		}
		return null;
	}
	
	public GameObject[] instantiate_all_objects()
	{
		if(m_bonus_prefabs.Length > 0)
		{
			// The result has the same length as the list, and slots without a prefab stay null, so
			// indices line up with m_bonus_prefabs.
			GameObject[] return_objs = new GameObject[m_bonus_prefabs.Length];
			
			for(int i = 0; i < m_bonus_prefabs.Length; i++)
			{
				if(m_bonus_prefabs[i].m_prefab)
				{
					return_objs[i] = Instantiate(m_bonus_prefabs[i].m_prefab) as GameObject;
				}
			}
			
			return return_objs;
		}
		
		return null;
	}
	
	public GameObject[] instantiate_all_objects_with_type(BonusPrefabTypes bonus_prefab_type)
	{
		if(m_bonus_prefabs.Length > 0)
		{
			// Two passes: the first counts matches so the result is exactly sized, and the second
			// instantiates them in list order. The result is null for an empty list and an empty
			// array when nothing matches.
			int psize = 0;
			for(int i = 0; i < m_bonus_prefabs.Length; i++)
			{
				if(m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab != null)
				{
					psize++;
				}
			}
			
			GameObject[] return_objs = new GameObject[psize];
			
			for(int i = 0, j = 0; i < m_bonus_prefabs.Length && j < psize; i++)
			{
				if(m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab != null)
				{
					return_objs[j] = Instantiate(m_bonus_prefabs[i].m_prefab) as GameObject;
					j++;
				}
			}
			
			return return_objs;
		}
		
		return null;
	}
}
