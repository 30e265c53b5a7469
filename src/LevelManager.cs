using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's level rules: the xp needed for each level, the level cap, what a level up gives,
/// and which shop items unlock at which level. Levels start at 1.
/// </summary>
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// The menu unlocks machine two at level 50 on machine one, so the cap must be at least 50.
	/// </summary>
	[SerializeField] private int m_level_cap = 50;
	/// <summary>
	/// Xp from level 1 to 2; each later level needs m_xp_increase_per_level more. With the
	/// defaults: 100, 125, 150 and so on.
	/// </summary>
	[SerializeField] private float m_xp_to_level_two = 100.0f;
	[SerializeField] private float m_xp_increase_per_level = 25.0f;
	/// <summary>
	/// Each level up raises the grab limit by this much.
	/// </summary>
	[SerializeField] private int m_consumable_limit_increase_per_level = 1;

	/// <summary>
	/// Level to the kinds of shop item that unlock there.
	/// </summary>
	private Dictionary<int, List<ShopItemUnlocked.UnlockTypes>> m_level_item_unlocks = new Dictionary<int, List<ShopItemUnlocked.UnlockTypes>>();

	public int get_level_cap()
	{
		return m_level_cap;
	}

	/// <summary>
	/// Xp needed to go from level to level + 1; above 0 for every level below the cap.
	/// </summary>
	public float get_xp_to_next(int level)
	{
		return m_xp_to_level_two + m_xp_increase_per_level * (level - 1);
	}

	/// <summary>
	/// Called once per level gained, with the level being left, while Player's xp guard is on (so
	/// this must not give xp).
	/// </summary>
	public void activate_level_effect(Player player, int level)
	{
		player.increment_max_consumable_limit(m_consumable_limit_increase_per_level);

		// A shop item locked to level N opens when level N - 1 is left.
		List<ShopItemUnlocked.UnlockTypes> unlocks;
		if(m_level_item_unlocks.TryGetValue(level + 1, out unlocks))
		{
			foreach(ShopItemUnlocked.UnlockTypes unlock_type in unlocks)
			{
				Debug.Log("Level " + (level + 1) + " unlocks a " + unlock_type + " item in the shop");
			}
		}
	}

	/// <summary>
	/// Shop items register their unlock level each time they init; a level of 1 or less means no
	/// lock, and duplicates are ignored.
	/// </summary>
	public void register_level_item_unlocks(int level, ShopItemUnlocked.UnlockTypes unlock_type)
	{
		if(level <= 1)
		{
			return;
		}
		List<ShopItemUnlocked.UnlockTypes> unlocks;
		if(!m_level_item_unlocks.TryGetValue(level, out unlocks))
		{
			unlocks = new List<ShopItemUnlocked.UnlockTypes>();
			m_level_item_unlocks[level] = unlocks;
		}
		if(!unlocks.Contains(unlock_type))
		{
			unlocks.Add(unlock_type);
		}
	}
}
