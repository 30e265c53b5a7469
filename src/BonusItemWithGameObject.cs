using UnityEngine;

/// <summary>
/// Bonus item that points at inspector-set objects: the toss destination and its ghost effect
/// prefab, the laser, or the magnet object.
/// </summary>
public class BonusItemWithGameObject : BonusItem
{
	[SerializeField] private GameObject[] m_game_objects = new GameObject[0];

	public GameObject get_first_game_object()
	{
		return get_game_object_by_index(0);
	}

	// null when the index is out of range
	public GameObject get_game_object_by_index(int index)
	{
		if (MathHelper.within(index, 0, m_game_objects.Length))
		{
			return m_game_objects[index];
		}

		return null;
	}
}
