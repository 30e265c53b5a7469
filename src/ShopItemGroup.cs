/*
 * Keeps a static list of groups of ShopItemUnlocked items keyed by an integer id, so the items in
 * one group can switch their icons off together, or all but one, and a chosen default can be
 * switched back on. Each group adds itself to the list when constructed, add_to_group reuses the
 * group with that id or creates one, and empty_static_variables clears the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemGroup
{	
	public static ShopItemGroup add_to_group(ShopItemUnlocked shop_item, int group_id)
	{
		ShopItemGroup temp_group = null;
		foreach (ShopItemGroup group in s_groups)
		{
			if (group.m_group_id == group_id)
			{
				temp_group = group;
				break;
			}
		}
		if (temp_group == null)
		{
			temp_group = new ShopItemGroup(group_id);
		}
		temp_group.add_shop_item(shop_item);
		return temp_group;
	}
	
	public static ShopItemGroup get_group(int group_id)
	{
		foreach (ShopItemGroup group in s_groups)
		{
			if (group.m_group_id == group_id)
			{
				return group;
			}
		}
		return null;
	}	
	
	public void add_shop_item(ShopItemUnlocked shop_item)
	{
		// There is no duplicate check, so one item can be listed twice; remove_shop_item then
		// drops only its first entry.
		m_shop_items.Add(shop_item);
	}
	
	public void remove_shop_item(ShopItemUnlocked shop_item)
	{
		if (m_shop_items.Contains(shop_item))
		{
			m_shop_items.Remove(shop_item);
		}
	}
	
	public void deactivate_all()
	{
		foreach (ShopItemUnlocked shop_item in m_shop_items)
		{
			shop_item.set_icons_active(false);
		}
	}
	
	public void deactivate_all_but(ShopItemUnlocked shop_item)
	{
		foreach (ShopItemUnlocked iter_item in m_shop_items)
		{
			// Compares references, so only that exact item keeps its icons.
			if (iter_item != shop_item)
			{
				iter_item.set_icons_active(false);
			}
		}
	}
	
	public void set_default(ShopItemUnlocked default_item)
	{
		m_default_item = default_item;
	}

	public void activate_default()
	{
		if (m_default_item)
		{
			m_default_item.set_icons_active(true);
		}
	}
	
	public static void empty_static_variables() 
	{
		s_groups.Clear();
	}
	
	private ShopItemGroup(int id)
	{		
		m_group_id = id;
		s_groups.Add(this);
	}
	
	~ShopItemGroup()
	{
		s_groups.Remove(this);
	}
	
	private static List<ShopItemGroup> s_groups = new List<ShopItemGroup>();
	
	private int m_group_id;
	private ShopItemUnlocked m_default_item;
	private List<ShopItemUnlocked> m_shop_items = new List<ShopItemUnlocked>();
}
