/*
 * Defines a bonus whose rewards are set per trade-in tier in serialized data, and turns the chosen
 * tier into reward amounts for the bonus manager. setup_reward_types sorts every tier into one
 * reward type, and get_trade_in_icon_prefab later uses that type to look up an icon, so it must
 * run before icons are requested. activate_bonus and display_bonus_message read the same tier and
 * apply the same puzzle rule, so the messages shown match the reward granted. Trade-in text is
 * built from the tier's amounts, and descriptions come from the base class's custom description
 * array.
 */
using UnityEngine;
using System;


public class BonusItemWithGenericReward : BonusItem
{
	// This class is a bonus reward that generically contains what is needed to make it happen.
	[System.Serializable]
	private class BonusRewardTier
	{
		[SerializeField]
		public int								m_currency_amount;
		[SerializeField]
		public int								m_consumable_amount;
		[SerializeField]
		public float							m_xp_amount;
		[SerializeField]
		public int								m_mana_amount;
		[SerializeField]
		public int								m_max_mana_amount;
		[SerializeField]
		public int								m_max_consumable_amount;
		[SerializeField]
		public ItemBase.ItemType				m_spawn_item_type;
		[SerializeField]
		public bool								m_affected_by_double_bonus;
		[SerializeField]
		public bool								m_unlocks_shop_item;
	
		public BonusRewardTier()
		{
		}
		
		/// <summary>
		/// The copy lets the reward methods change the spawn type on a private tier without
		/// altering the serialized tier that later calls read.
		/// </summary>
		public BonusRewardTier(BonusRewardTier rhs)
		{
			m_currency_amount				= rhs.m_currency_amount;
			m_consumable_amount				= rhs.m_consumable_amount;
			m_xp_amount						= rhs.m_xp_amount;
			m_mana_amount					= rhs.m_mana_amount;
			m_max_mana_amount				= rhs.m_max_mana_amount;
			m_max_consumable_amount			= rhs.m_max_consumable_amount;
			m_spawn_item_type				= rhs.m_spawn_item_type;
			m_affected_by_double_bonus		= rhs.m_affected_by_double_bonus;
			m_unlocks_shop_item				= rhs.m_unlocks_shop_item;
		}
	}

	[SerializeField]
	BonusRewardTier[]	m_reward_tiers = null;

	public enum RewardTypes {
		REWARD_NONE = -1,
		REWARD_CURRENCY,
		REWARD_CONSUMABLE,
		REWARD_EXPERIENCE,
		REWARD_SHOP_ITEM_UNLOCK,
		REWARD_MAX_ENERGY,
		REWARD_MAX_CONSUMABLE,
		REWARD_PUZZLE,
		REWARD_ENERGY,
		REWARD_SIZE
	};

	/// <summary>
	/// Parallel to m_reward_tiers, built by setup_reward_types, and null until then.
	/// </summary>
	RewardTypes[] 		m_reward_types = null;
	
	
	public void setup_reward_types()
	{
		if(m_reward_tiers == null)
		{
			Debug.LogWarning("attempting to setup reward types on bonus with no reward tiers");
			return;
		}
		
		m_reward_types = new RewardTypes[m_reward_tiers.Length];
		
		// Checks run in a fixed priority and the first match wins: puzzle, currency, consumable,
		// experience, max energy, energy, max consumable, then shop unlock; a tier with 10
		// currency and 5 xp becomes REWARD_CURRENCY.
		for(int i=0; i<m_reward_types.Length; i++)
		{
			BonusRewardTier tier = m_reward_tiers[i];

			if(tier == null)
			{
				Debug.LogWarning("got null reward tier at level " + i + " for bonus " + get_display_name());
				// The skipped slot keeps the array default, enum value 0, which is
				// REWARD_CURRENCY.
				continue;
			}

			if(tier.m_spawn_item_type == ItemBase.ItemType.ITEM_PUZZLE)
			{
				m_reward_types[i] = RewardTypes.REWARD_PUZZLE;
			}
			
			else if(tier.m_currency_amount > 0)
			{
				m_reward_types[i] = RewardTypes.REWARD_CURRENCY;
			}
			
			else if(tier.m_consumable_amount > 0)
			{
				m_reward_types[i] = RewardTypes.REWARD_CONSUMABLE;
			}
			
			else if(tier.m_xp_amount > 0.0f)
			{
				m_reward_types[i] = RewardTypes.REWARD_EXPERIENCE;
			}
			
			else if(tier.m_max_mana_amount > 0)
			{
				m_reward_types[i] = RewardTypes.REWARD_MAX_ENERGY;
			}
			
			else if(tier.m_mana_amount > 0)
			{
				m_reward_types[i] = RewardTypes.REWARD_ENERGY;
			}
			
			else if(tier.m_max_consumable_amount > 0)
			{
				m_reward_types[i] = RewardTypes.REWARD_MAX_CONSUMABLE;
			}
			
			else if(tier.m_unlocks_shop_item == true)
			{
				m_reward_types[i] = RewardTypes.REWARD_SHOP_ITEM_UNLOCK;
			}
			
			else
			{
				Debug.LogWarning("could not determine reward type at level " + i + " for bonus " + get_display_name());
				// A tier with no positive amount and no unlock is marked -1.
				m_reward_types[i] = RewardTypes.REWARD_NONE;
			}
		}
	}
	
	
	public void display_bonus_message(int trade_in_tier)
	{
		// Unfortunately I need to do some special handling here because puzzle pieces are actually,
		// 		like 12 different things preferenced in order.

		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) &&
			get_bonus_type() == BonusManager.BonusTypes.BONUS_GENERIC_REWARDS)
		{
			// Copy, so that clearing the puzzle spawn below stays local to this call.
			BonusRewardTier tier = new BonusRewardTier(m_reward_tiers[trade_in_tier]);
			
			int coin_amount = tier.m_currency_amount;

			// Handle Puzzle . .

			if(tier.m_spawn_item_type == ItemBase.ItemType.ITEM_PUZZLE)
			{
				PuzzleManager puzzle_mgr = PuzzleManager.get_instance();
				
				if(puzzle_mgr && puzzle_mgr.can_spawn_puzzle_piece() == false)
				{
					tier.m_spawn_item_type = ItemBase.ItemType.ITEM_NONE;
				}
				else
				{
					coin_amount = 0;
				}
			}
			
			
			// Display Appropriate Message . .

			if(coin_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_COINS);
			}

			if(tier.m_consumable_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_GRABS);
			}

			if(tier.m_xp_amount > 0.0f)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_XP);
			}

			if(tier.m_mana_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_MANA);
			}

			if(tier.m_max_mana_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_MANA_MAX_INCREASE);
			}
		}
	}
	
	
	public override void activate_bonus(int trade_in_tier)
	{
		// Unity's object-to-bool conversion, so a missing or destroyed manager also stops here.
		if(m_bonus_manager == false)
		{
			Debug.LogError("Bonus Manager not setup properly");
			return;
		}

		// Save myself a line of code for readability's sake . .
		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) &&
			get_bonus_type() == BonusManager.BonusTypes.BONUS_GENERIC_REWARDS)
		{
			BonusRewardTier tier = new BonusRewardTier(m_reward_tiers[trade_in_tier]);
			
			int coin_amount = tier.m_currency_amount;

			// Handle Puzzle . .

			if(tier.m_spawn_item_type == ItemBase.ItemType.ITEM_PUZZLE)
			{
				PuzzleManager puzzle_mgr = PuzzleManager.get_instance();
				
				if(puzzle_mgr && puzzle_mgr.can_spawn_puzzle_piece() == false)
				{
					tier.m_spawn_item_type = ItemBase.ItemType.ITEM_NONE;
				}
				else
				{
					coin_amount = 0;
				}
			}

			// Activate Bonus . .

			m_bonus_manager.activate_bonus_with_rewards(coin_amount,
														tier.m_consumable_amount, 
														tier.m_xp_amount,
														tier.m_mana_amount,
														tier.m_max_mana_amount,
														tier.m_max_consumable_amount,
														tier.m_spawn_item_type,
														tier.m_affected_by_double_bonus,
														false);
		}
		else
		{
			// A tier outside the range or a bonus of another type falls back to plain activation
			// by type; the flag is true when the item cannot be used during a grab.
			m_bonus_manager.activate_bonus(get_bonus_type(), m_can_use_during_grab == false);
		}
	}

	public override int get_num_trade_in_tiers()
	{
		// Missing tier data counts as zero tiers.
		if(m_reward_tiers == null)
		{
			return 0;
		}
		
		return m_reward_tiers.Length;
	}

	public override string get_custom_description(int tier)
	{
		if(MathHelper.within(tier, 0, m_custom_description.Length))
			return m_custom_description[tier];
		return string.Empty.ToString();
	}

	public override string get_trade_in_text(int trade_in_tier)
	{
		// Max mana is checked first, so a tier with max mana 2 shows "+2" and "MAX" on the next
		// line, even if other amounts are larger.
		if (m_reward_tiers[trade_in_tier].m_max_mana_amount > 0)
		{
			return "+" + m_reward_tiers[trade_in_tier].m_max_mana_amount + "\nMAX";
		}
		else if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length))
        {
            // Shows the largest amount: currency 20 and xp 35.5 gives "35.5", and int amounts are
            // widened to float, so a lone 20 shows "20".
            float max_reward = Mathf.Max(new float[] { m_reward_tiers[trade_in_tier].m_currency_amount, 
											 m_reward_tiers[trade_in_tier].m_consumable_amount, 
											 m_reward_tiers[trade_in_tier].m_xp_amount, 
											 m_reward_tiers[trade_in_tier].m_mana_amount, 
											 m_reward_tiers[trade_in_tier].m_max_mana_amount, 
											 m_reward_tiers[trade_in_tier].m_max_consumable_amount });

			return max_reward.ToString();
        }

		// Null when the tier is outside the range.
		return null;
	}
	
	public override SpriteBase get_trade_in_icon_prefab(int trade_in_tier)
	{
		// Until setup_reward_types has run, the array is null and the base icon is used.
		if(m_reward_types != null && MathHelper.within(trade_in_tier, 0, m_reward_types.Length))
		{
			if(m_bonus_manager)
			{
				return m_bonus_manager.get_trade_in_icon_for_reward_type(m_reward_types[trade_in_tier]);
			}
			else
			{
				Debug.LogWarning("bonus manager not setup in bonus item " + get_display_name());
			}
		}
		
		return base.get_trade_in_icon_prefab(trade_in_tier);
	}		
}
