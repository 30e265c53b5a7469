using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Note - bonus indexes must match up to:
//  * default SpriteAnimData's SPRITE_CLAW_POWER_ANIMS array
//  * dictionary in strings?.csv: description_power_
public class BonusManager : MonoBehaviour 
{
	#region Definitions
	/// <summary>
	/// Single scene instance: the first BonusManager to wake becomes the instance, and any later
	/// one only logs an error and is never returned.
	/// </summary>
	public void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one BonusManager in scene");
		}
	}

	public static BonusManager get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Order matters here. m_powers_active is first filled as "this power has an item in the
	/// scene", then init_bonus reads that flag and resets it to false. After init it means "this
	/// power is in use".
	/// </summary>
	public void init(CollectionSetManager csm, Player player, PrizeClawManager prize_claw_manager)
	{
		// A new bool array is already all false. The loop below states the starting state
		// outright.
		m_powers_active = new bool[(int)BonusTypes.BONUS_SIZE];

		// deactivate all
		for (int j = 0; j < m_powers_active.Length; ++j)
		{
			m_powers_active[j] = false;
		}

		// gather the bonus items from their parents
		if (m_power_bonus_parent)
		{
			// Inactive children are skipped by GetComponentsInChildren, so a disabled item never
			// becomes a power.
			m_power_bonuses = m_power_bonus_parent.GetComponentsInChildren<BonusItem>();
		}
		else
		{
			m_power_bonuses = new BonusItem[0];
		}

		if (m_tradein_bonus_parent)
		{
			m_tradein_bonuses = m_tradein_bonus_parent.GetComponentsInChildren<BonusItem>();
		}
		else
		{
			m_tradein_bonuses = new BonusItem[0];
		}

		// link each power to its collection set and flag it as present
		foreach (BonusItem bonus_item in m_power_bonuses)
		{
			// -1 means the item has no collection set. find_collection_set_id_for_bonus_type
			// returns the same value when nothing is found.
			int collection_set_id = -1;
			if (bonus_item)
			{
				// The first collection set whose associated type matches wins. Later sets with the
				// same type are ignored.
				foreach (CollectionSet collection_set in csm.get_collection_sets())
				{
					if (bonus_item.get_bonus_type() == collection_set.get_associated_bonus_type())
					{
						collection_set_id = collection_set.get_identifier();
						break;
					}
				}

				bonus_item.init(collection_set_id, this);

				// BONUS_NONE (-1) and BONUS_SIZE are not valid indexes into m_powers_active, so
				// both are filtered out before indexing.
				if (bonus_item.get_bonus_type() != BonusTypes.BONUS_NONE && bonus_item.get_bonus_type() != BonusTypes.BONUS_SIZE)
				{
					m_powers_active[(int)bonus_item.get_bonus_type()] = true;
				}
			}
		}

		// same for the trade ins
		foreach (BonusItem bonus_item in m_tradein_bonuses)
		{
			int collection_set_id = -1;
			if (bonus_item)
			{
				foreach (CollectionSet collection_set in csm.get_collection_sets())
				{
					if (bonus_item.get_bonus_type() == collection_set.get_associated_bonus_type())
					{
						collection_set_id = collection_set.get_identifier();
						break;
					}
				}

				bonus_item.init(collection_set_id, this);

				if (bonus_item.get_bonus_type() != BonusTypes.BONUS_NONE && bonus_item.get_bonus_type() != BonusTypes.BONUS_SIZE)
				{
					// This return leaves init entirely. Trade-ins after this one, special items,
					// logic hookup and spawn limits are all skipped for this call.
					if ((int)bonus_item.get_bonus_type() >= m_powers_active.Length)
					{
						Debug.LogError("INDEX OUT OF RANGE.");
						return;
					}

					m_powers_active[(int)bonus_item.get_bonus_type()] = true;

					// The cast gives null for a plain BonusItem, so setup only runs for items of
					// the generic-reward subclass.
					BonusItemWithGenericReward generic_reward_item = bonus_item as BonusItemWithGenericReward;
					if (bonus_item.get_bonus_type() == BonusTypes.BONUS_GENERIC_REWARDS && generic_reward_item != null)
					{
						generic_reward_item.setup_reward_types();
					}
				}
			}
		}

		// special items have no collection set
		foreach (BonusItem bonus_item in m_special_bonuses)
		{
			if (bonus_item)
			{
				// Special items always get -1, so get_bonus_by_collection_set_id(-1) can find one
				// of them first.
				bonus_item.init(-1, this);

				if (bonus_item.get_bonus_type() != BonusTypes.BONUS_NONE && bonus_item.get_bonus_type() != BonusTypes.BONUS_SIZE)
				{
					m_powers_active[(int)bonus_item.get_bonus_type()] = true;
				}
			}
		}

		m_player_ref = player;
		m_prize_claw_manager_ref = prize_claw_manager;

		// hook up the logic for each power
		m_bonus_logic = new bonus_logic_delegate[(int)BonusTypes.BONUS_SIZE];
		// Only types whose item was found above get a logic delegate. The final argument forces
		// special items and x2 to be hooked up even when no item was present.
		init_bonus(BonusTypes.BONUS_BOMB, bomb_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_TRACTOR_BEAM, tractor_beam_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_STRONG_CLAW, strong_claw_bonus_logic, strong_claw_bonus_init, false);
		init_bonus(BonusTypes.BONUS_TOSS_A_PRIZE, toss_a_prize_bonus_logic, toss_a_prize_bonus_init, false);
		init_bonus(BonusTypes.BONUS_LASER_SIGHT, laser_sight_bonus_logic, laser_sight_bonus_init, false);
		init_bonus(BonusTypes.BONUS_ANTI_GRAVITY, anti_gravity_bonus_logic, anti_gravity_bonus_init, false);
		init_bonus(BonusTypes.BONUS_PHASE_OUT, phase_out_bonus_logic, phase_out_bonus_init, false);
		init_bonus(BonusTypes.BONUS_BLACK_HOLE, black_hole_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_BOUNTY, bounty_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_BONFIRE, bonfire_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_MAGNET_CLAW, magnet_claw_bonus_logic, magnet_claw_bonus_init, false);
		// A null logic delegate makes activate_bonus return true without spending mana, so these
		// buttons do nothing when pressed.
		init_bonus(BonusTypes.BONUS_STICKY_CLAW, null, null, false);
		init_bonus(BonusTypes.BONUS_VOLCANO, null, null, false);
		init_bonus(BonusTypes.BONUS_INCINERATE, null, null, false);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_BLUE, special_item_blue_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_RED, special_item_red_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_PURPLE, special_item_purple_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_GREEN, special_item_green_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_WHITE, special_item_white_logic, null, true);
		init_bonus(BonusTypes.BONUS_X2_MONEY_AND_XP, x2_money_and_xp_logic, null, true);

		// limit the bonus spawns by device strength
		ScalabilityManager.DeviceCategories device_category = ScalabilityManager.get_current_device_category_static();
		// Any other device category keeps the field default of 55.
		if (device_category == ScalabilityManager.DeviceCategories.DEVICE_LOW)
		{
			m_max_bonus_spawns = 30;
		}
		else if (device_category == ScalabilityManager.DeviceCategories.DEVICE_MEDIUM)
		{
			m_max_bonus_spawns = 65;
		}
		else if (device_category == ScalabilityManager.DeviceCategories.DEVICE_HIGH)
		{
			m_max_bonus_spawns = 85;
		}

		if (m_power_bonuses.Length <= 0)
		{
			Debug.LogError("m_power_bonuses.Length: " + m_power_bonuses.Length);
		}

		if (m_tradein_bonuses.Length <= 0)
		{
			Debug.LogError("m_tradein_bonuses.Length: " + m_tradein_bonuses.Length);
		}

		if (m_special_bonuses.Length <= 0)
		{
			Debug.LogError("m_special_bonuses.Length: " + m_special_bonuses.Length);
		}
	}

	// only hooks up powers that are present in the scene, unless forced
	private void init_bonus(BonusTypes bonus_type, bonus_logic_delegate bonus_logic_function, bonus_logic_delegate bonus_init_function, bool always_init)
	{
		// Presence flags are read and cleared together. Calling init_bonus twice for the same type
		// would find the flag false the second time and skip it unless forced.
		if (always_init || m_powers_active[(int)bonus_type])
		{
			m_bonus_logic[(int)bonus_type] = bonus_logic_function;
			m_powers_active[(int)bonus_type] = false;

			if (bonus_init_function != null)
			{
				// Init functions run while m_player_ref and m_prize_claw_manager_ref are already
				// set, because both are assigned before this block.
				bonus_init_function();
			}
		}
	}

	public BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type)
	{
		// Search order is special, then power, then trade-in, and the first match wins. A type
		// present in more than one array resolves to the special item. Items in these arrays are
		// dereferenced without a null check.
		foreach (BonusItem bonus_item in m_special_bonuses)
		{
			if (bonus_item.get_bonus_type() == bonus_type)
			{
				return bonus_item;
			}
		}

		foreach (BonusItem bonus_item in m_power_bonuses)
		{
			if (bonus_item.get_bonus_type() == bonus_type)
			{
				return bonus_item;
			}
		}

		foreach (BonusItem bonus_item in m_tradein_bonuses)
		{
			if (bonus_item.get_bonus_type() == bonus_type)
			{
				return bonus_item;
			}
		}

		return null;
	}

	// which_array: 0 - special, 1 - power, 2 - trade in
	private BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type, int which_array)
	{
		// Use this overload when the item must come from one array, for example because the caller
		// casts it to a subclass that only the power item has.
		if (which_array == 0)
		{
			foreach (BonusItem bonus_item in m_special_bonuses)
			{
				if (bonus_item.get_bonus_type() == bonus_type)
				{
					return bonus_item;
				}
			}
		}
		else if (which_array == 1)
		{
			foreach (BonusItem bonus_item in m_power_bonuses)
			{
				if (bonus_item.get_bonus_type() == bonus_type)
				{
					return bonus_item;
				}
			}
		}
		else if (which_array == 2)
		{
			foreach (BonusItem bonus_item in m_tradein_bonuses)
			{
				if (bonus_item.get_bonus_type() == bonus_type)
				{
					return bonus_item;
				}
			}
		}

		return null;
	}

	// given a bonus type find the collection id
	public int find_collection_set_id_for_bonus_type(BonusTypes bonus_type)
	{
		// Returns -1 both for an unknown type and for a found item without a collection set.
		BonusItem bonus_item = get_bonus_by_bonus_type(bonus_type);
		if (bonus_item)
		{
			return bonus_item.get_associated_collection_id();
		}

		return -1;
	}

	// given a collection set id find the bonus type
	public BonusItem get_bonus_by_collection_set_id(int collection_set_id)
	{
		foreach (BonusItem bonus_item in m_special_bonuses)
		{
			// Search order matches get_bonus_by_bonus_type: special, power, trade-in, first match
			// wins.
			if (bonus_item.get_associated_collection_id() == collection_set_id)
			{
				return bonus_item;
			}
		}

		foreach (BonusItem bonus_item in m_power_bonuses)
		{
			if (bonus_item.get_associated_collection_id() == collection_set_id)
			{
				return bonus_item;
			}
		}

		foreach (BonusItem bonus_item in m_tradein_bonuses)
		{
			if (bonus_item.get_associated_collection_id() == collection_set_id)
			{
				return bonus_item;
			}
		}

		return null;
	}

	public SpriteBase get_trade_in_icon_for_reward_type(BonusItemWithGenericReward.RewardTypes reward_type)
	{
		// The first pair with the matching reward type wins. Null is returned with a warning when
		// there is no map or no match.
		if (m_tradein_reward_icon_map != null)
		{
			foreach (TradeInRewardIconPair icon_pair in m_tradein_reward_icon_map)
			{
				if (icon_pair.m_reward_type == reward_type)
				{
					return icon_pair.m_trade_in_icon;
				}
			}
		}

		Debug.LogWarning("could not find trade in icon for reward of type " + reward_type);
		return null;
	}

	// given a collection set id find the bonus type
	public BonusTypes find_bonus_type_for_collection_set_id(int collection_set_id)
	{
		BonusItem bonus_item = get_bonus_by_collection_set_id(collection_set_id);
		// BONUS_NONE is returned when no item owns that collection set id.
		if (bonus_item)
		{
			return bonus_item.get_bonus_type();
		}

		return BonusTypes.BONUS_NONE;
	}
	#endregion

	#region Main Runtime Update
	/// <summary>
	/// Called by the game each frame. It refreshes buttons, ticks the bomb, regenerates mana, and
	/// counts down the fast-claw, tip and x2 timers.
	/// </summary>
	public void update(GameClawz game_clawz, GameUIManager game_ui_manager)
	{
		// enable the power buttons the player can afford
		m_highest_unlocked_power = 0;
		foreach (BonusItem bonus_item in m_power_bonuses)
		{
			// A null entry or a missing player aborts the whole update for this frame, including
			// mana regen and the timers below.
			if (!bonus_item)
			{
				Debug.Log("NO BONUS ITEM IN LIST!!!");
				return;
			}

			if (!m_player_ref)
			{
				Debug.Log("NO PLAYER REFERENCE!!!");
				return;
			}

			// Affordability here uses the raw cost without the joystick cost modifier.
			// activate_bonus uses the modified cost, so a button can be lit and still be refused.
			bool active = bonus_item.set_button_enabled((bonus_item.get_bonus_cost() <= m_current_mana), m_player_ref.get_current_level());
			if (active)
			{
				++m_highest_unlocked_power;
				// This is never cleared. Once a power has been affordable, the unused-power tip
				// countdown below runs until a power is used.
				m_power_unlocked = true; // has one been unlocked
			}
		}

		// if if the trade in mana is < current mana turn on the trade in button
		foreach (BonusItem bonus_item in m_tradein_bonuses)
		{
			bonus_item.set_button_enabled((bonus_item.get_bonus_cost() <= m_current_mana), m_player_ref.get_current_level());
		}

		// update any active powers
		if (m_bomb_in_scene)
		{
			m_bomb_in_scene.update();

			if (m_bomb_in_scene.did_explode())
			{
				// The cover colliders stay on for 2 seconds after the explosion, which keeps
				// debris in the machine. They are found by name when the coroutine runs.
				StartCoroutine(activate_cover_collider(2.0f));
				Destroy(m_bomb_in_scene.gameObject);
				deactivate_power(BonusTypes.BONUS_BOMB);
			}
		}

		// restore mana over time
		m_mana_timer += Time.deltaTime;
		// The interval is subtracted rather than the timer zeroed, so the leftover time carries
		// into the next tick. With 30 s regen and a 31 s timer, 1 s remains.
		if (m_mana_timer > m_mana_seconds_per_regen)
		{
			m_mana_timer -= m_mana_seconds_per_regen;
			// The cap includes the joystick bonus. With max 50 and modifier 10, regen stops at 60.
			// Mana gained through increment_mana is not capped here.
			if (m_current_mana < (m_max_mana + m_max_mana_joystick_modifier))
			{
				++m_current_mana;
				// play the sprite animation
				if (m_bonus_progress_bar_top)
				{
					m_bonus_progress_bar_top.PlayAnim(0);
				}

				// When a smooth change is already running, the new target is handed to it.
				// Otherwise the display jumps straight to the new value.
				if (m_changing_mana)
				{
					StartCoroutine(change_mana(m_current_mana));
				}
				else
				{
					game_ui_manager.pulsate_mana_text(true);
					m_current_display_mana = (float)m_current_mana;
					update_progress_bar(m_current_mana);
				}
			}
		}

		// handle fast claw timer
		if (m_special_item_fast_claw_timer > 0.0f)
		{
			if (game_clawz)
			{
				// Without a GameClawz the timer never falls, so fast claw stays on.
				m_special_item_fast_claw_timer -= game_clawz.get_in_game_delta_time();
			}

			if (m_special_item_fast_claw_timer <= 0.0f)
			{
				// expired!
				if (m_prize_claw_manager_ref)
				{
					// The claw goes back to a factor of 1 only once, on the frame the timer
					// crosses zero. Extra time added by another white gem restarts the countdown.
					m_prize_claw_manager_ref.set_fast_claw_factor(1.0f);
				}
			}
		}

		// handle unlocked power for tip
		if (m_power_unlocked && !m_power_unlocked_used)
		{
			// game_clawz is used here without the null check that the timers above and below have.
			m_power_unlocked_timer -= game_clawz.get_in_game_delta_time();

			if (m_power_unlocked_timer < 0.0f)
			{
				// After the tip is shown once, m_power_unlocked_used stops it from showing again.
				// That flag is also saved across scenes.
				game_ui_manager.display_help_message(HelpTipItem.HelpItemTypes.NOT_USE_POWERS);
				m_power_unlocked_used = true;
			}
		}

		// handle x2 logic
		if (m_x2_money_and_xp_timer > 0.0f)
		{
			if (game_clawz)
			{
				m_x2_money_and_xp_timer -= game_clawz.get_in_game_delta_time();
			}

			// The active flag follows the timer, so x2 turns off by itself when the countdown
			// reaches zero or below.
			m_x2_money_and_xp_active = m_x2_money_and_xp_timer > 0.0f;
		}

		if (m_laser)
		{
			m_laser.update();
		}
	}
	#endregion

	#region Instance Data Handling
	public void save_instance_data(int scene)
	{
		// The unlocked-used flag is global. Mana, max mana and the x2 timer are stored per scene
		// through the scene number in the key.
		PlayerPrefs.SetInt("BonusManager::power_unlocked_used", ((m_power_unlocked_used == true) ? 1: 0) );
		PlayerPrefs.SetInt("BonusManager::scene_" + scene + "::current_mana", m_current_mana);
		PlayerPrefs.SetInt("BonusManager::scene_" + scene + "::maximum_mana", m_max_mana);

		foreach (BonusItem bonus_item in m_power_bonuses)
		{
			bonus_item.save_instance_data(scene);
		}

		PlayerPrefs.SetFloat("BonusManager::scene_" + scene + "::x2_timer", m_x2_money_and_xp_timer);
	}

	public void load_instance_data(int scene)
	{
		// Keys are read back in the same form they were saved in save_instance_data, so the key
		// strings must stay identical in both places.
		m_power_unlocked_used = (PlayerPrefs.GetInt("BonusManager::power_unlocked_used", 0) == 0) ? false : true;
		// A scene with no save starts at m_starting_mana, not zero.
		m_current_mana = PlayerPrefs.GetInt("BonusManager::scene_" + scene + "::current_mana", m_starting_mana);
		// Saved max mana can only raise the inspector value, never lower it. A save of 40 against
		// a field of 50 gives 50.
		m_max_mana = Mathf.Max(PlayerPrefs.GetInt("BonusManager::scene_" + scene + "::maximum_mana", m_max_mana), m_max_mana);
		m_current_display_mana = (float)m_current_mana;

		foreach (BonusItem bonus_item in m_power_bonuses)
		{
			bonus_item.load_instance_data(scene);
			// Counts affordable and level-unlocked powers on top of any earlier count, because
			// m_highest_unlocked_power is not reset here.
			if (bonus_item.get_bonus_cost() <= m_current_mana)
			{
				if (m_player_ref.get_current_level() >= bonus_item.get_level_unlocked())
				{
					++m_highest_unlocked_power;
				}
			}
		}

		update_progress_bar(m_current_mana);

		m_x2_money_and_xp_timer = PlayerPrefs.GetFloat("BonusManager::scene_" + scene + "::x2_timer", 0.0f);

		// A remaining x2 timer is shown again as a UI timer. Activation is picked up in update,
		// because the timer is above zero.
		if (m_x2_money_and_xp_timer > 0.0f)
		{
			GameUIManager guim = GameUIManager.get_instance();
			if (guim)
			{
				guim.addTimer(get_x2_money_and_xp_timer, "x2 Coin/EXP"); // LOCALIZE - "x2 Coin/EXP"
			}
		}
	}
	
	/// <summary>
	/// The bar scale is fixed at 100 mana no matter what max mana is. 50 mana shows 0.5, and 120
	/// shows a full bar.
	/// </summary>
	private void update_progress_bar(float current_mana)
	{
		if (m_bonus_progress_bar)
		{
			// the bar caps at 100 mana
			float percentage = Mathf.Min(current_mana, 100.0f) / 100.0f;

			m_bonus_progress_bar.Value = Mathf.Min(percentage,1.0f);
		}
	}
	#endregion

	#region Input handler registration
	/// <summary>
	/// Listeners for use and finish events. They are called with the bonus type from activate_bonus
	/// and deactivate_power.
	/// </summary>
	public delegate void BonusCallback(BonusTypes bonus_types);
	public void register_bonus_used_handler(BonusCallback cb)
	{
		m_bonus_used += cb;
	}
	public void unregister_bonus_used_handler(BonusCallback cb)
	{
		m_bonus_used -= cb;
	}
	public void register_bonus_finished_using_handler(BonusCallback cb)
	{
		m_bonus_finished_using += cb;
	}
	public void unregister_bonus_finished_using_handler(BonusCallback cb)
	{
		m_bonus_finished_using -= cb;
	}
	#endregion

	#region Bonus Set and handling

	// bonus button entry point
	public bool activate_bonus(GameObject game_object)
	{
		// A button object without a BonusItem component logs an error and returns false.
		BonusItem bonus_item = game_object.GetComponent<BonusItem>();
		if (bonus_item)
		{
			// Button presses skip the claw-state check. Only callers that pass true are blocked
			// while the claw is busy.
			return activate_bonus(bonus_item.get_bonus_type(), false);
		}
		else
		{
			Debug.LogError("Trying to called activate_bonus with an object that doesn't have component BonusItem");
		}

		return false;
	}

	// bonus button entry point
	public bool activate_bonus(BonusTypes bonus_type, bool check_can_activate_power)
	{
		SoundManager sm = SoundManager.get_instance();

		// If we are in the middle of some claw action, don't allow bonuses to be used
		if(check_can_activate_power)
		{
			if (m_prize_claw_manager_ref && !m_prize_claw_manager_ref.can_activate_power())
			{
				return false;
			}
		}		

		BonusItem bonus_item = get_bonus_by_bonus_type(bonus_type);
		if (bonus_item == null)
		{
			return false;
		}

		if (!m_player_ref)
		{
			return false;
		}

		// The cost is scaled by the joystick modifier and rounded up, so any fraction costs a
		// whole point. A cost of 15 with modifier 0.9 gives 13.5, which becomes 14.
		if (Mathf.CeilToInt(bonus_item.get_bonus_cost() * m_mana_cost_joystick_modifier) > m_current_mana)
		{
			if (sm)
			{
				sm.play_sound(SoundItem.SoundEnum.SOUND_NO_MANA, false);
			}

			return false;
		}
		
		// Exit out if no activation logic has been set
		if (m_bonus_logic == null ||
		    bonus_type == BonusTypes.BONUS_SIZE ||
		    bonus_type == BonusTypes.BONUS_NONE ||
		    m_bonus_logic[(int)bonus_type] == null)
		{
			return true;
		}

		// Exit out if the power is currently being used (i.e. If there's already a bomb on screen already)
		if (m_powers_active[(int)bonus_type])
		{
			return false;
		}

		Spawner spawner = Spawner.get_instance();
		if (!spawner)
		{
			return true;
		}

		// If there's too much stuff on the field, never activate a bounty
		if (bonus_type == BonusTypes.BONUS_BOUNTY
		    && spawner.get_number_of_spawns() >= m_max_bonus_spawns)
		{
			GameUIManager gui = GameUIManager.get_instance();
			if (gui)
			{
				gui.display_help_message(HelpTipItem.HelpItemTypes.TOO_MANY_PRIZES, 0.0f);			
			}
			return true;
		}

		// spend the mana
		if (!try_spend_mana(Mathf.CeilToInt(bonus_item.get_bonus_cost() * m_mana_cost_joystick_modifier)))
		{
			Debug.LogError("failed spending mana!");
		}

		// fire the delegate
		m_bonus_logic[(int)bonus_type].Invoke();

		if (m_bonus_used != null)
		{
			m_bonus_used(bonus_type);
		}
			

		return true;
	}

	/// <summary>
	/// Rewards pass straight through to the player and mana. Negative mana or max mana amounts are
	/// clamped to zero by increment_mana and increment_mana_maximum.
	/// </summary>
	public void activate_bonus_with_rewards(int currency_amount,
	                                        int consumable_amount,
	                                        float xp_amount,
	                                        int mana_amount,
	                                        int max_mana_amount,
	                                        int max_consumable_amount,
	                                        ItemBase.ItemType spawn_item_type,
	                                        bool affected_by_doubling,
	                                        bool can_callback)
	{
		// gains
		m_player_ref.change_current_bonus_currency(currency_amount, affected_by_doubling, can_callback);
		// Consumables are never doubled, whatever affected_by_doubling says.
		m_player_ref.increment_current_consumable(consumable_amount, false); // never affected by XP gain
		m_player_ref.gain_xp(xp_amount, affected_by_doubling);
		increment_mana(mana_amount);
		increment_mana_maximum(max_mana_amount);
		m_player_ref.increment_max_consumable_limit(max_consumable_amount);

		// spawn some item
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			spawner.spawn_random_item_of_type(spawn_item_type);
		}
	}

	/// <summary>
	/// Every power's end goes through here, so m_bonus_finished_using fires once per deactivation,
	/// even for a power that was not active.
	/// </summary>
	private void deactivate_power(BonusTypes power_type)
	{
		m_powers_active[(int)power_type] = false;
		
		if (m_bonus_finished_using != null)
		{
			m_bonus_finished_using(power_type);
		}
	}
	#endregion

	#region Mana handling
	/// <summary>
	/// Spending fails without any change when the cost is above current mana. A cost of exactly
	/// current mana leaves zero.
	/// </summary>
	public bool try_spend_mana(int mana_cost)
	{
		if (mana_cost <= m_current_mana)
		{
			m_current_mana -= mana_cost;
			StartCoroutine(change_mana(m_current_mana));
			return true;
		}
		return false;
	}
	public void increment_mana(int mana)
	{
		// Mana added here has no cap, so it can go past max mana. Only regen is capped.
		m_current_mana += Mathf.Max(mana, 0);
		StartCoroutine(change_mana(m_current_mana));
	}
	public void increment_mana_maximum(int max_increment)
	{
		m_max_mana += Mathf.Max(max_increment, 0);
	}

	// for UI smoothness
	public int get_current_display_mana()
	{
		// Display mana is a float that moves toward the real value. Flooring stops the UI from
		// showing a point not yet reached.
		return Mathf.FloorToInt(m_current_display_mana);
	}

	public int get_max_display_mana()
	{
		return m_max_mana + m_max_mana_joystick_modifier;
	}

	public void set_max_mana_joystick_modifier(int modifier)
	{
		m_max_mana_joystick_modifier = modifier;
	}
	public void set_mana_cost_joystick_modifier(float modifier)
	{
		m_mana_cost_joystick_modifier = modifier;
	}

	/// <summary>
	/// Only one instance runs at a time. Later calls only move m_mana_target_val, and the running
	/// loop chases the new target.
	/// </summary>
	private IEnumerator change_mana(int target_val)
	{
		m_mana_target_val = target_val;

		if (m_changing_mana)
		{
			// only want one updater going at a time
			yield break;
		}

		m_changing_mana = true;

		GameUIManager game_ui_manager = GameUIManager.get_instance();

		// Add the mana pulse back in,
		// strip out the other animation though so it's not as weird
		game_ui_manager.pulsate_mana_text(false);

		// while we are away from the target, adjust to it
		while (true)
		{
			// Each frame moves 5% of the remaining gap by default. From 40 to 50, the first step
			// is 0.5, then 0.475, and so on, so the display eases in.
			float delta = m_mana_target_val - m_current_display_mana;

			// if current_display is say, 5.5 and target val is 4, we want the loop to exit because math.CeilToInt(m_current_display) == m_mana_target_val
			// if current_display is 4.9 and target val is 5, we want loop to exit because math.FloorToInt(m_current_display) == m_mana_target_val
			if (Mathf.Sign(delta) < 0.0f && Mathf.FloorToInt(m_current_display_mana) == m_mana_target_val
			    || Mathf.Sign(delta) > 0.0f && Mathf.CeilToInt(m_current_display_mana) == m_mana_target_val)
		    {
				break;
			}

			// The Min clamp keeps a step from passing the target even if m_change_mana_delta_value
			// is above 1.
			m_current_display_mana += (Mathf.Sign(delta) * Mathf.Min((m_change_mana_delta_value * Mathf.Abs(delta)), Mathf.Abs(delta)));

			update_progress_bar(m_current_display_mana);
			yield return new WaitForEndOfFrame();
		}

		// Snaps the display to the exact integer once the loop's rounding test is met.
		m_current_display_mana = m_mana_target_val;

		game_ui_manager.end_pulsate_mana_count_text();

		m_changing_mana = false;
	}
	#endregion


	#region Bonus Logic Handling

	/// <summary>
	/// The covers are looked up by name every call, so renaming those scene objects breaks the
	/// bomb. They are turned off again after time seconds.
	/// </summary>
	public IEnumerator activate_cover_collider(float time)
	{
		GameObject cover = GameObject.Find("TopBack");
		GameObject cover_left = GameObject.Find("TopLeft");
		GameObject cover_top = GameObject.Find("Top");
		cover.collider.enabled = true;
		cover_left.collider.enabled = true;
		cover_top.collider.enabled = true;
		yield return new WaitForSeconds(time);
		cover.collider.enabled = false;
		cover_left.collider.enabled = false;
		cover_top.collider.enabled = false;
	}

	void bomb_bonus_logic()
	{
		m_power_unlocked_used = true;

		// grab a bomb prefab from the generic data in BonusItemWithPrefab... hacky
		BonusItemWithPrefab bonus_item = (BonusItemWithPrefab)get_bonus_by_bonus_type(BonusTypes.BONUS_BOMB, 1);
		// The hard cast throws if the power item for BONUS_BOMB is not a BonusItemWithPrefab.
		if (bonus_item)
		{
			GameObject bomb = bonus_item.instantiate_first_object();

			if (bomb == null)
			{
				return;
			}

			BonusBomb bonus_bomb = bomb.GetComponent<BonusBomb>();
			if (bonus_bomb)
			{
				// position claw in the x and z of the prize claw render tendon
				if (m_prize_claw_manager_ref)
				{
					PrizeClaw claw = m_prize_claw_manager_ref.get_current_prize_claw();
					// Without a current claw the bomb is created but not positioned, not tracked
					// and not marked active.
					if (claw)
					{
						// keep the bomb so we can update/close cover later
						m_powers_active[(int)BonusTypes.BONUS_BOMB] = true;
						bonus_bomb.transform.position = claw.get_grab_position().position;
						Vector3 position = bonus_bomb.transform.position;
						// The bomb is set 90% of the claw's drop distance below the grab point. A
						// drop of 2 places it 1.8 lower.
						position.y -= claw.get_drop_distance() * 0.9f;
						bonus_bomb.init(position);
						m_bomb_in_scene = bonus_bomb;
					}
				}

				SoundManager sm = SoundManager.get_instance();
				if (sm)
				{
					sm.play_sound(SoundItem.SoundEnum.SOUND_BOMB_POWER, false);
				}
			}
			else
			{
				// guessing this is an error
				Destroy(bomb);
			}
		}
	}
	
	/// <summary>
	/// Throws if the strong-claw item has no ParticleEmitter child while a claw manager exists. The
	/// effect is moved onto the claw parent once, at init.
	/// </summary>
	void strong_claw_bonus_init()
	{
		BonusItemWithFloatModifier bonus_item = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_STRONG_CLAW, 1);
		m_strong_claw_fx = bonus_item.GetComponentInChildren<ParticleEmitter>();

		// parent the fx to the claw
		if (m_prize_claw_manager_ref)
		{
			m_strong_claw_fx.transform.parent = m_prize_claw_manager_ref.get_claw_parent_transform();
			m_strong_claw_fx.transform.localPosition = Vector3.zero;

			// need to only remove the modifier
			m_prize_claw_manager_ref.register_claw_event_handler(disable_strong_claw_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
			m_prize_claw_manager_ref.register_claw_event_handler(disable_strong_claw_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
		}
	}
	void strong_claw_bonus_logic()
	{
		m_power_unlocked_used = true;
		if (m_prize_claw_manager_ref)
		{
			BonusItemWithFloatModifier bonus_item = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_STRONG_CLAW, 1);
			if (bonus_item)
			{
				// activate power
				m_powers_active[(int)BonusTypes.BONUS_STRONG_CLAW] = true;
				// The item's first float is the grab multiplier. disable_strong_claw_bonus puts it
				// back to 1.
				m_prize_claw_manager_ref.set_bonus_modifier(bonus_item.get_first_float());
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_STRONG_GRIP_POWER_USED); // LOCALIZE - "Iron Grip Activated!"
			}

			SoundManager sm = SoundManager.get_instance();
			if (sm)
			{
				// activate sound for power
				sm.play_sound(SoundItem.SoundEnum.SOUND_IRON_GRIP_POWER, false);
			}

			// activate fx for power
			if (m_strong_claw_fx)
			{
				m_strong_claw_fx.emit = true;
			}
		}
	}
	void disable_strong_claw_bonus()
	{
		if (m_prize_claw_manager_ref) // reset the bonus modifier
		{
			m_prize_claw_manager_ref.set_bonus_modifier(1.0f);
		}

		if (m_strong_claw_fx)
		{
			m_strong_claw_fx.emit = false;
		}

		deactivate_power(BonusTypes.BONUS_STRONG_CLAW);
	}

	/// <summary>
	/// The power is marked active before a target is chosen, so it cannot be bought again while
	/// waiting for a touch.
	/// </summary>
	void tractor_beam_bonus_logic()
	{
		// activate power
		m_powers_active[(int)BonusTypes.BONUS_TRACTOR_BEAM] = true;

		if (m_prize_claw_manager_ref)
		{
			// Disable tractor beam on return
			m_prize_claw_manager_ref.register_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);

			// Disable tractor beam on drop
			m_prize_claw_manager_ref.register_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
		}

		// non blocking coroutine ... hacky i know
		StartCoroutine(wait_for_input_coroutine(tractor_beam_bonus_coroutine, MessageManager.MessageTypes.MSG_BONUS_FLICK_POWER_USED));
	}

	void disable_tractor_beam_bonus()
	{
		// deactivate the power
		deactivate_power(BonusTypes.BONUS_TRACTOR_BEAM);

		// remove input completion callback
		if (m_prize_claw_manager_ref)
		{
			// Disable tractor beam on return
			m_prize_claw_manager_ref.unregister_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			
			// Disable tractor beam on drop
			m_prize_claw_manager_ref.unregister_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
		}
	}

	/// <summary>
	/// Length and effect are read once at init. Without the item, the length stays 0 and the timer
	/// ends right away.
	/// </summary>
	void phase_out_bonus_init()
	{
		// get the phase out length
		BonusItemWithFloatModifier bonus_item = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_PHASE_OUT, 1);
		if (bonus_item)
		{
			m_phase_out_length = bonus_item.get_first_float();
			m_phase_out_particle_emitter = bonus_item.GetComponentInChildren<ParticleEmitter>();
		}
	}

	void phase_out_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_PHASE_OUT] = true;
		// phase out base effect override

		// display message indicating item is used
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_PHASE_OUT_POWER_USED); // LOCALIZE - "Wow-ing, that was some Phase Out!"

		// activate fx for power
		GameClawz game_clawz = (GameClawz)GameBase.get_instance();
		if (game_clawz)
		{
			// Spawning is paused at once, and the field is cleared 2 seconds later in the
			// coroutine.
			game_clawz.set_spawning_paused(true);
		}

		if (m_phase_out_particle_emitter)
		{
			m_phase_out_particle_emitter.emit = true;
		}

		StartCoroutine(phase_out_bonus_coroutine());
	}

	IEnumerator phase_out_bonus_coroutine()
	{
		yield return new WaitForSeconds(2.0f);
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			spawner.destroy_all(true, false, false, false);
		}

		// turn off fx
		if (m_phase_out_particle_emitter)
		{
			m_phase_out_particle_emitter.emit = false;
		}
		
		// display the timer timer for duration
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			// LOCALIZE - "Phase Out"
			game_ui_manager.addTimer(get_phase_out_time_remaining, "Phase Out");
		}

		// wait for specified amount of time
		m_phase_out_counter = m_phase_out_length;
		// Counts down in fixed-update steps, so the time follows the physics clock.
		while (m_phase_out_counter > 0.0f)
		{
			yield return new WaitForFixedUpdate();
			m_phase_out_counter -= Time.fixedDeltaTime;
		}

		// turn spawning back on
		phase_out_bonus_reset();
	}

	float get_phase_out_time_remaining()
	{
		return m_phase_out_counter;
	}

	void phase_out_bonus_reset()
	{
		GameClawz game_clawz = (GameClawz)GameBase.get_instance();
		if (game_clawz)
		{
			game_clawz.set_spawning_paused(false);
			// Refills the field after the phase-out clears it. Bonfire and black hole do the same.
			game_clawz.fill_world(PuzzleManager.get_instance(), CollectionSetManager.get_instance());
		}

		// deactivate the power
		deactivate_power(BonusTypes.BONUS_PHASE_OUT);
	}

	void bounty_bonus_logic()
	{
		m_power_unlocked_used = true;
		m_powers_active[(int)BonusTypes.BONUS_BOUNTY] = true;

		// display message for bounty!
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_COIN_SHOWER);		// LOCALIZE - "Coin Shower!"

		// activate shower logic
		StartCoroutine(good_item_shower_coroutine());
	}

	void bonfire_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_BONFIRE] = true;

		// Instances are taken now and passed in. If either is missing, the coroutine skips the
		// effect and only deactivates.
		StartCoroutine(bonfire_bonus_coroutine((GameClawz)GameBase.get_instance(),
											   Spawner.get_instance()));
	}

	IEnumerator bonfire_bonus_coroutine(GameClawz game_clawz,
	                                    Spawner spawner)
	{
		GameUIManager guim = GameUIManager.get_instance();
		if(guim)
		{
			guim.MoveBack();
		}

		if (game_clawz && spawner)
		{
			float bonfire_duration = 1.0f;
			ParticleEmitter[] bonus_item_emitters = null;

			// Particle effects for flames
			BonusItemWithFloatModifier bonus_item_with_float = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_BONFIRE);
			if (bonus_item_with_float)
			{
				bonfire_duration = bonus_item_with_float.get_first_float();
				bonus_item_emitters = bonus_item_with_float.gameObject.GetComponentsInChildren<ParticleEmitter>();
				if (bonus_item_emitters.Length == 0 || !bonus_item_emitters[0])
				{
					Debug.Log("Could not find emitter.");
				}
				if(bonus_item_emitters.Length > 0)
				{
					bonus_item_emitters[0].emit = true;
				}
			}
			else
			{
				Debug.Log("Did not find bonus item with float.");
			}

			// wait for the particle system to mostly consume the screen
			yield return new WaitForSeconds(4.0f);

			// reset and pause the world
			game_clawz.set_spawning_paused(true);

			// turn gravity way down
			Vector3 levelGravity = Physics.gravity;
			// Gravity is global for the whole physics scene. The original value is saved above and
			// restored after bonfire_duration.
			Physics.gravity = new Vector3(0.0f, -0.25f, 0.0f);

			// turn off collision
			spawner.set_collision_flag_all_objects_except_puzzle_pieces(false, false);

			// float in the air for a few seconds
			yield return new WaitForSeconds(bonfire_duration);

			// reset gravity
			Physics.gravity = levelGravity;

			// intensify the fire
			spawner.destroy_all(true, true, true, false);

			// turns off nearest in range lists
			spawner.set_collision_flag_all_objects_except_puzzle_pieces(true, true);

			game_clawz.set_spawning_paused(false);
			game_clawz.fill_world(PuzzleManager.get_instance(), CollectionSetManager.get_instance());

			// turn off fx
			if(bonus_item_emitters != null &&
			   bonus_item_emitters.Length > 0)
			{
				bonus_item_emitters[0].emit = false;
			}
		}

		// deactivate the power
		deactivate_power(BonusTypes.BONUS_BONFIRE);
	}

	void black_hole_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_BLACK_HOLE] = true;

		// banish some time to the bonus realm!!!
		StartCoroutine(black_hole_bonus_coroutine((GameClawz)GameBase.get_instance(),
		                                          Spawner.get_instance()));
	}

	IEnumerator black_hole_bonus_coroutine(GameClawz game_clawz,
	                                       Spawner spawner)
	{
		// default in case we missed this
		float black_hole_duration = 1.0f;
		GameObject black_hole_mesh = null;

		if (game_clawz && spawner)
		{
			// reset and pause the world
			game_clawz.set_spawning_paused(true);
			spawner.set_all_objects_interactive(false);

			BonusItemWithFloatModifier bonus_item_with_float = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_BLACK_HOLE, 1);
			if (bonus_item_with_float)
			{
				black_hole_duration = bonus_item_with_float.get_first_float();

				// The last child whose name contains "Mesh" is used as the hole.
				foreach (Transform child_transform in bonus_item_with_float.transform)
				{
					if (child_transform.name.Contains("Mesh"))
					{
						black_hole_mesh = child_transform.gameObject;
					}
				}
					
				// expand the black hole mesh
				if (black_hole_mesh)
				{
					black_hole_mesh.gameObject.active = true;
					black_hole_mesh.transform.parent = spawner.transform;
					// ease open - lerp over one second over a constant time
					for (float t = 0.0f; t < 1.0f; t += (game_clawz.get_in_game_delta_time() * 2.0f))
					{
						black_hole_mesh.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 4.0f, t);
						// manually rotate the black hole
						black_hole_mesh.transform.Rotate(0.0f, 4.0f, 0.0f);
						yield return new WaitForEndOfFrame();
					}
				}
			}

			// move all the spawned objects into the middle
			float inverse_duration = 1.0f / black_hole_duration;
			for (float t = 0; t < 1.0f; t += (game_clawz.get_in_game_delta_time() * inverse_duration))
			{
				// shrink the spawn - this lends the illusion that the spawn has been thrown to a wormhole
				spawner.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.0001f, t);
				// manually spin that spawn and apply it directly as block rotations don't spin the spawned pieces
				spawner.transform.Rotate(0.0f, 4.0f, 0.0f);
				yield return new WaitForEndOfFrame();
			}

			if (black_hole_mesh)
			{
				black_hole_mesh.gameObject.active = false;
			}

			spawner.destroy_all(true, true, true, false);
			// The spawner transform is reset after destroy_all, so new spawns from fill_world
			// start at normal scale and rotation.
			spawner.transform.localRotation = Quaternion.identity;
			spawner.transform.localScale = Vector3.one;
			spawner.set_all_objects_interactive(true);

			if (black_hole_mesh)
			{
				// Gives the mesh back to its item so the next use finds it by name again.
				black_hole_mesh.transform.parent = bonus_item_with_float.transform;
			}

			game_clawz.set_spawning_paused(false);
			game_clawz.fill_world(PuzzleManager.get_instance(), CollectionSetManager.get_instance());
		}

		// deactivate the power
		deactivate_power(BonusTypes.BONUS_BLACK_HOLE);
	}

	private void toss_a_prize_bonus_logic()
	{
		m_power_unlocked_used = true;
		m_powers_active[(int)BonusTypes.BONUS_TOSS_A_PRIZE] = true;
		
		// non blocking coroutine ... hacky i know
		StartCoroutine(wait_for_input_coroutine(toss_a_prize_coroutine, MessageManager.MessageTypes.MSG_BONUS_FLICK_POWER_USED));
	}
	
	private void toss_a_prize_bonus_init()
	{
		BonusItemWithGameObject bonus_item = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_TOSS_A_PRIZE);
		if (bonus_item)
		{
			// Object 0 is the landing point and object 1 is the ghost effect.
			m_toss_a_prize_destination = bonus_item.get_first_game_object().transform;
			m_toss_a_prize_ghost_particle_fx = bonus_item.get_game_object_by_index(1);
		}
	}
	
	/// <summary>
	/// This runs at scene init; the used message is shown when the power is bought.
	/// </summary>
	void laser_sight_bonus_init()
	{
		if (m_prize_claw_manager_ref)
		{
			// Lowering the claw ends the laser.
			m_prize_claw_manager_ref.register_claw_event_handler(disable_laser_sight , PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
		}

		// grab the laser object from the generic data in BonusItemWithGameObject
		BonusItemWithGameObject bonus_item = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_LASER_SIGHT, 1);
		if (bonus_item)
		{
			GameObject laser_item = bonus_item.get_first_game_object();
			if (laser_item)
			{
				m_laser = laser_item.GetComponent<Laser>();
				if (m_laser)
				{
					m_laser.init();

					// By default, it's disabled
					disable_laser_sight();
				}
			}
		}
	}
	
	void laser_sight_bonus_logic()
	{
		// display message indicating item is used
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_LASER_POWER_USED); // LOCALIZE - "Lighting up a Laser"

		m_power_unlocked_used = true;
		if (m_laser)
		{
			m_laser.set_laser_enabled(true);
		}

		// activate power
		m_powers_active[(int)BonusTypes.BONUS_LASER_SIGHT] = true;
		
		// sound
		SoundManager sm = SoundManager.get_instance();
		if (sm)
		{
			sm.play_sound(SoundItem.SoundEnum.SOUND_LASER_POWER, false);
		}
	}

	// Handles disabling the laser bonus
	void disable_laser_sight()
	{	
		// Only an active laser is turned off, so the lowering handler does nothing on normal
		// grabs.
		if (m_powers_active[(int)BonusTypes.BONUS_LASER_SIGHT])
		{
			if (m_laser)
			{
				m_laser.set_laser_enabled(false);
			}

			// deactivate the power
			deactivate_power(BonusTypes.BONUS_LASER_SIGHT);
		}
	}

	// if this bonus is not activated the claw's pick up radius will be returned 
	// to normal when the claw is brought back up
	void magnet_claw_bonus_init()
	{
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.register_claw_event_handler(disable_magnet_claw_returned, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			m_prize_claw_manager_ref.register_claw_event_handler(disable_magnet_claw_dropped, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
			m_prize_claw_manager_ref.register_claw_event_handler(magnet_claw_attach_tagged_items, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
		}
		// Clears magnet state at startup. It also fires a finished event for the magnet.
		disable_magnet_claw_dropped();
	}
	
	void magnet_claw_bonus_logic()
	{
		m_power_unlocked_used = true;

		// display message indicating item is used
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_MAGNET_CLAW_POWER_USED); // LOCALIZE - "Magnet Vision Activated!"

		// activate power
		m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW] = true; 
		BonusItemWithGameObject bonus_item = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_MAGNET_CLAW, 1);

		if (bonus_item && bonus_item.get_first_game_object())
		{
			bonus_item.get_first_game_object().active = true;
		}

		SoundManager sm = SoundManager.get_instance();
		if (sm)
		{
			sm.play_sound(SoundItem.SoundEnum.SOUND_MAGNET_POWER, false);
		}
	}

	void disable_magnet_claw_returned()
	{
		// A return waits 1.5 s before item sizes are restored. A drop waits 0.75 s.
		disable_magnet_claw(1.5f);
	}

	void disable_magnet_claw_dropped()
	{
		disable_magnet_claw(0.75f);
	}

	void disable_magnet_claw(float time_before_resize)
	{
		// deactivate the power
		deactivate_power(BonusTypes.BONUS_MAGNET_CLAW);
		BonusItemWithGameObject bonus_item = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_MAGNET_CLAW, 1);
		// Without the magnet object the tagged list is kept, not cleared.
		if(bonus_item && bonus_item.get_first_game_object())
		{
			bonus_item.get_first_game_object().active = false;
			// At most 4 items are released, the same as the attach loop. Others in the list are
			// only cleared.
			for (int i = 0; i <= 3 && i < m_magnet_claw_tagged_items.Count; ++i)
			{		
				// reset physics stuff
				turn_off_magnet_claw_on_object(m_magnet_claw_tagged_items[i].m_magnet_item_ref, time_before_resize);
			}
			m_magnet_claw_tagged_items.Clear();
		}
	}

	void turn_off_magnet_claw_on_object(ItemBase item, float time_before_resize)
	{
		if (item)
		{
			// reset physics stuff
			item.transform.parent = Spawner.get_instance().transform;
			item.rigidbody.velocity = Vector3.zero;
			item.rigidbody.useGravity = true;
			item.rigidbody.angularDrag = 0.0f;
			item.rigidbody.drag = 0.0f;
			item.set_magnet_pull(false);
			
			// slowly make it bigger again
			item.cancel_resize();
			item.reset_collision(time_before_resize);
		}
	}
	
	void anti_gravity_bonus_init()
	{
		// hook into the main claw callback for changing weight on grab and for resetting it on drop/claw release
		if (m_prize_claw_manager_ref)
		{
			// Registered for good. The handlers check the active flag, so they only act after the
			// power is bought.
			m_prize_claw_manager_ref.register_claw_event_handler(anti_gravity_bonus_change_weight, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
			m_prize_claw_manager_ref.register_claw_event_handler(anti_gravity_bonus_reset_weight, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			m_prize_claw_manager_ref.register_claw_event_handler(anti_gravity_bonus_reset_weight, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
		}
	}
	
	void anti_gravity_bonus_logic()
	{
		// activate power, this checks if we should do anything to the item weight
		m_powers_active[(int)BonusTypes.BONUS_ANTI_GRAVITY] = true;
	}
	
	void anti_gravity_bonus_change_weight()
	{
		if (m_powers_active[(int)BonusTypes.BONUS_ANTI_GRAVITY])
		{
			// get the prize grabbed by the claw and knock its weight down
			PrizeClaw prize_claw = m_prize_claw_manager_ref.get_current_prize_claw();
			if (prize_claw)
			{
				// store the item
				m_stored_item = prize_claw.get_held_item();

				// do nothing if no item
				if (m_stored_item)
				{
					// store the current weight
					m_stored_item_weight = m_stored_item.get_item_weight();

					// knock it down a weight, clamping to min of light ( i.e a very high floatiness )
					ItemBase.ItemWeight temp_item_weight = (ItemBase.ItemWeight)Mathf.Max(((int)m_stored_item_weight - 1 ), (int)ItemBase.ItemWeight.LIGHT);
					m_stored_item.set_item_weight(temp_item_weight);
				}
			}
		}
	}
	void anti_gravity_bonus_reset_weight()
	{
		if(m_powers_active[(int)BonusTypes.BONUS_ANTI_GRAVITY])
		{	
			// deactivate the power
			deactivate_power(BonusTypes.BONUS_ANTI_GRAVITY);

			if (m_stored_item)
			{
				// Restores the weight saved at grab time, then forgets the item so a later reset
				// does nothing.
				m_stored_item.set_item_weight(m_stored_item_weight);
				m_stored_item = null;
			}
		}
	}

	// Does this power type allow for magnetizing to the claw neck
	public bool is_magnet_claw_enabled()
	{
		// Only tagged items are pulled while this is true. Items hit earlier are ignored.
		return m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW]; 
	}

	void special_item_blue_logic()
	{
		// give some bonus mana
		increment_mana(m_special_item_num_extra_mana);

		// display message
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED); // LOCALIZE - "Gem Collected!"
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_MANA); // LOCALIZE - "+ Mana!"

		// Special-item logic is a one-shot, so the flag is cleared to allow the next gem.
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_BLUE] = false;
	}

	void special_item_green_logic()
	{
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED); // LOCALIZE - "Gem Collected!"
																								  
		// get all the coins - might want to make this an enum or an array of arrays i.e. a preset in a file somewhere
		Spawner spawner = Spawner.get_instance();
		// Past the spawn limit, the gem shows only "Gem Collected", with no shower.
		if (spawner && spawner.get_number_of_spawns() < m_max_bonus_spawns)
		{
			MessageManager.display_message_static(MessageManager.MessageTypes.MSG_COIN_SHOWER);
			m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_GREEN] = false;

			StartCoroutine(special_item_green_coroutine());
		}
	}

	IEnumerator special_item_green_coroutine()
	{
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			// spawn a screen full of chips
			for (int j = 0; j < m_special_item_num_coin_shower; ++j)
			{
				// With the default chances of 50 and 25, a roll of 0–49 gives a coin, 50–74 a gem
				// and 75–99 a prize.
				int rand = Random.Range(0, 100);
				if (rand < m_special_item_chance_to_spawn_coin)
				{
					spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_COIN);
				}
				else if (rand - m_special_item_chance_to_spawn_coin < m_special_item_chance_to_spawn_gem)
				{
					spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_SPECIAL_ITEM);
				}
				else
				{
					spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_PRIZE);
				}
				yield return new WaitForSeconds(m_special_item_time_between_spawns);
			}
		}
	}
		
	/// <summary>
	/// True only for an object whose ItemBase identifier is at or below value. A null object or one
	/// without ItemBase gives false.
	/// </summary>
	bool isCoinLessThanOrEqualTo(ref GameObject coin, int value)
	{
		if(coin)
		{
			ItemBase ib = coin.GetComponent<ItemBase>();
			if(ib && ib.get_item_identifier() <= value)
			{
				return true;
			}
		}
		return false;
	}

	IEnumerator good_item_shower_coroutine()
	{
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			// spawn a screen full of chips
			for (int j = 0; j < m_special_item_num_coin_shower; ++j)
			{
				int rand = Random.Range(0, 100);
				if (rand < m_special_item_chance_to_spawn_coin)
				{
					GameObject coin = spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_COIN);
					// Coins with an identifier of 10 or less are destroyed and the count is
					// stepped back, so a shower only counts better coins. This repeats for as long
					// as low coins keep spawning.
					if(isCoinLessThanOrEqualTo(ref coin,10))
					{
						j--;
						ItemBase ib = coin.GetComponent<ItemBase>();
						if(ib)
							spawner.destroy_object(ib);
					}	
				}
				else if (rand - m_special_item_chance_to_spawn_coin < m_special_item_chance_to_spawn_gem)
				{
					spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_SPECIAL_ITEM);
				}
				else
				{
					spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_PRIZE);
				}
				yield return new WaitForSeconds(m_special_item_time_between_spawns);
			}
		}

		// The bounty stays blocked until the whole shower has spawned.
		m_powers_active[(int)BonusTypes.BONUS_BOUNTY] = false;
	}

	void special_item_red_logic()
	{
		Player player = Player.get_instance();
		if (player)
		{
			player.gain_xp(m_special_item_extra_xp, true);
		}

		// display message
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED); // LOCALIZE - "Gem Collected!"
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_XP); // LOCALIZE - "+%s0 XP"
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_RED] = false;
	}

	void special_item_purple_logic()
	{
		Player player = Player.get_instance();
		if (player)
		{
			player.increment_current_consumable(m_special_item_bonus_grabs, false);
		}

		// display message
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED); // LOCALIZE - "Gem Collected!"
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_GRABS); // LOCALIZE - "+%s0 Claws"
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_PURPLE] = false;
	}

	void special_item_white_logic()
	{
		// display message
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED); // LOCALIZE - "Gem Collected!"
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_FAST_CLAW); // LOCALIZE - "Fast Claw!"

		// Time adds up. Two white gems give 60 s by default. The factor is set again, not
		// multiplied.
		m_special_item_fast_claw_timer += m_special_item_fast_claw_duration;

		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.set_fast_claw_factor(m_special_item_fast_claw_factor);
		}

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.addTimer(get_fast_claw_timer, "Fast Claw"); // LOCALIZE - "Fast Claw"
		}
	}

	// returns the current time left on the fast claw power
	public float get_fast_claw_timer()
	{
		return m_special_item_fast_claw_timer;
	}


	void x2_money_and_xp_logic()
	{
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_X2_COINS_XP); // LOCALIZE - "xCoins, xXP!"
		m_x2_money_and_xp_active = true;
		// x2 time adds up across uses, and the timer is saved per scene.
		m_x2_money_and_xp_timer += m_x2_money_and_xp_duration;

		GameUIManager gui = GameUIManager.get_instance();
		if (gui)
		{
			// A new UI timer is added on every use, even if one is already showing.
			gui.addTimer(get_x2_money_and_xp_timer, "x2 Coin/EXP"); // LOCALIZE - "x2 Coin/EXP"
		}
	}

	public bool is_x2_money_and_xp_active()
	{
		return m_x2_money_and_xp_active;
	}

	public float get_x2_money_and_xp_timer()
	{
		return m_x2_money_and_xp_timer;
	}

	public void register_magnet_claw_hit(ItemBase item)
	{
		// Hits are only recorded while the magnet is active. The same item can be added more than
		// once.
		if (m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW])
		{
			MagnetSortableReference magnet_sortable_reference = new MagnetSortableReference(item);
			m_magnet_claw_tagged_items.Add(magnet_sortable_reference);
		}
	}
	private void magnet_claw_attach_tagged_items()
	{
		if (m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW] && m_prize_claw_manager_ref)
		{
			Vector3 grab_position = m_prize_claw_manager_ref.get_grab_position();
			// sort the list
			foreach (MagnetSortableReference item in m_magnet_claw_tagged_items)
			{
				item.calc_distance(grab_position);
			}
			// Sorted by squared distance to the grab point, so the nearest items come first.
			m_magnet_claw_tagged_items.Sort();

			// get the main item
			PrizeClaw prize_claw = m_prize_claw_manager_ref.get_current_prize_claw();
			if (prize_claw)
			{
				// turn off last items physics
				prize_claw.get_held_item().set_collected_at_top(false);


				// turn on the victims!!!
				for (int j = 0; j <= 3 && j < m_magnet_claw_tagged_items.Count; j++)
				{
					// if the item is not the held item
					if (prize_claw.get_held_item() != m_magnet_claw_tagged_items[j].m_magnet_item_ref)
					{
						// register the object
						m_prize_claw_manager_ref.register_held_item(m_magnet_claw_tagged_items[j].m_magnet_item_ref, false);
						
						// disable gravity and push it away
						m_magnet_claw_tagged_items[j].m_magnet_item_ref.rigidbody.useGravity = false;
						m_magnet_claw_tagged_items[j].m_magnet_item_ref.rigidbody.drag = 10.0f;
						m_magnet_claw_tagged_items[j].m_magnet_item_ref.rigidbody.angularDrag = 10.0f;

						// turn off collision
						m_magnet_claw_tagged_items[j].m_magnet_item_ref.halve_collision();
						m_magnet_claw_tagged_items[j].m_magnet_item_ref.magneto_to_this(prize_claw.get_held_item().gameObject);
					}
				}
			}
		}
	}

	// class stores the item reference and the distance a
	// item is from a specific point
	private class MagnetSortableReference : System.IComparable<MagnetSortableReference>
	{
		public ItemBase m_magnet_item_ref;
		/// <summary>
		/// The default of 10000 puts items whose reference is gone after ones with a measured
		/// distance.
		/// </summary>
		private float m_distance_squared_from_grab_point = 10000.0f;

		public MagnetSortableReference(ItemBase item)
		{
			m_magnet_item_ref = item;
		}

		public void calc_distance(Vector3 grab_position)
		{
			if (m_magnet_item_ref)
			{
				Vector3 diff = grab_position - m_magnet_item_ref.transform.position;
				m_distance_squared_from_grab_point = diff.sqrMagnitude;
			}
		}
		
		public int CompareTo(MagnetSortableReference other)
		{
			// Ascending squared distance. Squares keep the order without a square root.
			return m_distance_squared_from_grab_point.CompareTo(other.m_distance_squared_from_grab_point);
		}
	} 
	#endregion

	#region Coroutines that handle a lot of logic for the powers
	private IEnumerator wait_for_input_coroutine(WaitForInputCoroutineDelegate wait_for_input_coroutine_delegate,
	                                             MessageManager.MessageTypes message_type_to_display_constantly)
	{
		GameObject raycast_target = null;
		bool waiting_for_target = true;
		GameUIManager game_ui_manager = GameUIManager.get_instance();

		// set the input callback (non blocking, thank thor for coroutines!)
		float time = c_wait_for_input_display_interval;
		while (waiting_for_target)
		{
			if (time >= c_wait_for_input_display_interval)
			{
				// Slap in a message to say the user can use their finger to select the item to throw
				MessageManager.display_message_static(message_type_to_display_constantly);
				time = 0.0f;
			}

			// Can't control the fingers
			if (game_ui_manager && !game_ui_manager.is_main_panel_active())
			{
				yield return new WaitForFixedUpdate();
				time += Time.fixedDeltaTime;
				continue;
			}

			if (m_prize_claw_manager_ref.can_activate_power() && InputHelper.get_touch_count() > 0 && InputHelper.get_touch_phase(0) == TouchPhase.Began)
			{
				Ray ray = InputHelper.get_screen_point_to_ray();
				RaycastHit raycast_hit;
				// Layer mask 1 hits only layer 0, the Default layer, so targets on other layers
				// cannot be picked.
				if (Physics.Raycast(ray, out raycast_hit, Mathf.Infinity, 1))
				{
					raycast_target = raycast_hit.collider.gameObject;
					waiting_for_target = false;
					break;
				}
			}

			yield return new WaitForFixedUpdate();
			time += Time.fixedDeltaTime;
		}

		// call the callback
		if (wait_for_input_coroutine_delegate != null)
		{
			// The target can be null. The callbacks handle that by skipping the effect.
			StartCoroutine(wait_for_input_coroutine_delegate(raycast_target));
		}
	}

	private IEnumerator toss_a_prize_coroutine(GameObject prize_to_toss)
	{
		// duh bail
		if (prize_to_toss)
		{
			// temporarily change the prizes rigidbody so it doesn't get messed up
			prize_to_toss.rigidbody.isKinematic = true;
			
			// add the fx on the object somehow as a child! 
			// the second object in the list of bonus objects
			if (m_toss_a_prize_ghost_particle_fx)
			{
				// slap on the ghost fx and parent it
				Vector3 temp = prize_to_toss.transform.position;
				temp.y += 0.2f;
				GameObject ghostParticleFx = (GameObject)Instantiate(m_toss_a_prize_ghost_particle_fx, temp, Quaternion.identity);
				
				if (ghostParticleFx)
				{
					ghostParticleFx.transform.parent = prize_to_toss.transform;
				}
			}

			Vector3 start_position = prize_to_toss.transform.position;
			// The arc runs from 0 at the start, up to c_toss_a_prize_height at mid-flight, and
			// ends at the height difference. It is added to a straight lerp.
			float height_diff = m_toss_a_prize_destination.position.y - start_position.y;

			float cur_time = 0.0f;
			while (cur_time <= c_toss_a_prize_duration)
			{
				if (!prize_to_toss)
				{
					break;
				}

				float scaled_time = cur_time / c_toss_a_prize_duration;
				float additional_height = calc_tragectory(scaled_time, 0.0f, c_toss_a_prize_height, height_diff);
				Vector3 temp = Vector3.Lerp(start_position, m_toss_a_prize_destination.position, scaled_time);
				prize_to_toss.transform.position = temp + Vector3.up * additional_height;

				yield return new WaitForEndOfFrame();
				cur_time += Time.deltaTime;
			}

			// do it here in case it was destroyed
			if (prize_to_toss)
			{
				prize_to_toss.rigidbody.isKinematic = false;
			}
		}
		
		// Deactivates even with no target, so an empty touch ends the power.
		deactivate_power(BonusTypes.BONUS_TOSS_A_PRIZE);
	}

	/// <summary>
	/// Two cubic halves joined at the middle. time 0 gives start, 0.5 gives max and 1 gives end.
	/// The slopes are ±0.75 at the ends and 0 at the peak.
	/// </summary>
	float calc_tragectory(float time_over_duration, float start, float max, float end)
	{
		float percent;
		const float SCALE_TIME_BY = 2.0f;
		const float END_MAX_DIFF = 0.75f;
		float scaled_time = SCALE_TIME_BY * time_over_duration;
		float start_inner, end_inner, start_outer, end_outer, start_diff, end_diff;
		if (scaled_time < 1.0f)
		{
			start_inner = 0.0f;
			end_inner = 1.0f;
			start_outer = start;
			end_outer = max;
			start_diff = END_MAX_DIFF;
			end_diff = 0.0f;
		}
		else
		{
			start_inner = 1.0f;
			end_inner = 2.0f;
			start_outer = max;
			end_outer = end;
			start_diff = 0.0f;
			end_diff = -END_MAX_DIFF;
		}
		// percent runs from 0 to 1 within each half. At time 0.25, scaled time is 0.5, so percent
		// is 0.5.
		percent = (scaled_time - start_inner);
		float start_diff_diff = start_diff - (end_outer - start_outer);
		float end_diff_diff = (-end_diff) - (end_outer - start_outer);
		return (1.0f - percent) * start_outer + percent * end_outer + percent * (1.0f - percent) * (start_diff_diff * (1.0f - percent) + end_diff_diff * percent);
	}

	public void tractor_beam_bonus_claw_in_position()
	{
		m_tractor_beam_claw_in_position = true;
	}

	public IEnumerator tractor_beam_bonus_coroutine(GameObject target)
	{
		if (target)
		{
			m_tractor_beam_claw_in_position = false;
			BonusItemWithFloatModifier bonus_item_with_float = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_TRACTOR_BEAM, 1);
			if (bonus_item_with_float && m_prize_claw_manager_ref)
			{
				m_prize_claw_manager_ref.go_to_position(target.transform.position, tractor_beam_bonus_claw_in_position);
				// Waits for the go_to_position callback. If it never comes, this coroutine never
				// finishes.
				while (!m_tractor_beam_claw_in_position)
				{
					yield return new WaitForFixedUpdate();
				}
				yield return new WaitForSeconds(0.75f);

				// temporarily change the prizes rigidbody so it doesn't get messed up
				target.rigidbody.isKinematic = true;

				// lerp prize over to the claw
				const float TIME_MULTIPLIER = 0.5f;
				Vector3 start_pos = target.transform.position;
				Vector3 end_pos = m_prize_claw_manager_ref.get_grab_position();

				// Turn the animations on that make the object look like its being sucked up by the tractor beam
				ParticleEmitter beam_fx = bonus_item_with_float.GetComponentInChildren<ParticleEmitter>();
				if (beam_fx)
				{
					beam_fx.transform.position = end_pos;
					beam_fx.emit = true;
				}

				// interpolate the lerp
				for (float t = 0; t < 1.0f; t += Time.fixedDeltaTime * TIME_MULTIPLIER)
				{
					target.transform.position = Vector3.Lerp(start_pos, end_pos, t);
					yield return new WaitForFixedUpdate();
				}

				// set back
				target.rigidbody.isKinematic = false;

				// Turn the animations off that make the object look like its being sucked up by the tractor beam
				if (beam_fx)
				{
					beam_fx.emit = false;
				}

			}

			// attached target, overriding the forcibly held target
			ItemBase item_base = target.GetComponent<ItemBase>();
			PrizeClaw current_claw = m_prize_claw_manager_ref.get_current_prize_claw();

			// make it a guaranteed grab
			m_prize_claw_manager_ref.set_force_grab(bonus_item_with_float.get_first_float());

			if (item_base && current_claw)
			{
				//add force, reduce gravity, and slow the rotation really quick
				current_claw.attach_object(item_base);
				item_base.start_grabbed_coroutines(current_claw.get_grab_position(), 0.4f);
			}

			// return the claw
			m_prize_claw_manager_ref.return_to_basket(true);
		}
	}
	#endregion

	// this should be  pretty well matched with collection set information, but oh well
	public enum BonusTypes
	{
		/// <summary>
		/// NONE and SIZE are sentinels, not array slots. SIZE must stay last because it sizes
		/// m_bonus_logic and m_powers_active.
		/// </summary>
		BONUS_NONE = -1, // this is used for decision making 
		/// <summary>
		/// Index values are used as array indexes and must line up with the sprite anims and
		/// description strings named at the top of the class.
		/// </summary>
		BONUS_BOMB = 0,
		BONUS_STRONG_CLAW,
		BONUS_TRACTOR_BEAM,
		BONUS_TOSS_A_PRIZE,
		BONUS_LASER_SIGHT,
		BONUS_ANTI_GRAVITY,
		BONUS_PHASE_OUT,
		BONUS_BLACK_HOLE,
		BONUS_BONFIRE,
		BONUS_BOUNTY,
		BONUS_MAGNET_CLAW,
		BONUS_STICKY_CLAW,
		BONUS_VOLCANO,
		BONUS_INCINERATE,
		BONUS_GENERIC_REWARDS,
		BONUS_SPECIAL_ITEM_BLUE,
		BONUS_SPECIAL_ITEM_RED,
		BONUS_SPECIAL_ITEM_PURPLE,
		BONUS_SPECIAL_ITEM_GREEN,
		BONUS_SPECIAL_ITEM_WHITE,
		BONUS_X2_MONEY_AND_XP,
		BONUS_SIZE,
	};

	// Definitions
	#region Constants - not exactly sure why i segmented these
	const float c_tractor_beam_time_duration = 2.0f;
	const float c_time_between_magnet_claw_drop = 0.1f;
	const int c_magnet_max_pickups = 3;
	[SerializeField]float m_mana_seconds_per_regen = 30.0f;
	[SerializeField]int m_starting_mana = 30;
	[SerializeField]int m_max_mana = 50;
	/// <summary>
	/// Default spawn limit, used only when the device category is not LOW, MEDIUM or HIGH.
	/// </summary>
	int m_max_bonus_spawns = 55;
	/// <summary>
	/// 300 s of in-game time with an affordable power and no use before the tip is shown.
	/// </summary>
	float m_power_unlocked_timer = 300.0f;
	float m_mana_cost_joystick_modifier = 1.0f;
	int m_mana_target_val = -1;
	[SerializeField]float m_change_mana_delta_value = 0.05f;
	ItemBase.ItemWeight m_stored_item_weight = ItemBase.ItemWeight.LIGHT;
	
	// Powerups
	const float c_wait_for_input_display_interval = 45.0f;
	const float c_toss_a_prize_duration = 1.25f;
	const float c_toss_a_prize_height = 0.5f;
	
	// Gold Chip Shower
	[SerializeField]int m_special_item_num_extra_mana = 20;
	
	// Bronze Chip Shower
	[SerializeField]int m_special_item_num_coin_shower = 10;
	[SerializeField]float m_special_item_time_between_spawns = 0.25f;
	/// <summary>
	/// Percent chances. Coin and gem together should stay at or below 100, and prizes get the rest.
	/// </summary>
	[SerializeField]int m_special_item_chance_to_spawn_coin = 50;
	[SerializeField]int m_special_item_chance_to_spawn_gem = 25;

	// Shiny Gem
	[SerializeField]float m_special_item_extra_xp = 25.0f;

	// Colorful Gem
	[SerializeField]int m_special_item_bonus_grabs = 4;

	// White Gem
	[SerializeField]float m_special_item_fast_claw_duration = 30.0f;
	[SerializeField]float m_special_item_fast_claw_factor = 1.5f;

	// x2 Gem / Kickstarter Reward
	[SerializeField]float m_x2_money_and_xp_duration = 300.0f;
	#endregion

	// member vars
	private static BonusManager s_instance = null;

	// events
	private event BonusCallback m_bonus_used;
	private event BonusCallback m_bonus_finished_using;

	// references to prefabs
	[SerializeField] GameObject m_power_bonus_parent;
	[SerializeField] GameObject m_tradein_bonus_parent;
	[SerializeField] TradeInRewardIconPair[] m_tradein_reward_icon_map;
	private BonusItem[] m_power_bonuses;
	private BonusItem[] m_tradein_bonuses;
	[SerializeField] BonusItem[] m_special_bonuses;
	private Player m_player_ref;
	private BonusBomb m_bomb_in_scene = null;
	
	// bonus logic
	private bonus_logic_delegate[] m_bonus_logic;
	/// <summary>
	/// Indexed by (int)BonusTypes. See init for its two meanings.
	/// </summary>
	private bool[] m_powers_active; 
	private PrizeClawManager m_prize_claw_manager_ref;
	
	// UI components
	[SerializeField] UIProgressBar m_bonus_progress_bar;
	[SerializeField] PackedSprite m_bonus_progress_bar_top;
	
	// Runtime vals
	private float m_current_display_mana = 0;
	private float m_mana_timer = 0;
	private int m_current_mana = 0;
	private bool m_power_unlocked = false;
	private bool m_power_unlocked_used = false;
	int m_max_mana_joystick_modifier = 0;
	int m_highest_unlocked_power = 0; 
	bool m_changing_mana = false;

	// strong claw
	ParticleEmitter m_strong_claw_fx;

	// phase out
	ParticleEmitter m_phase_out_particle_emitter = null;
	float m_phase_out_length = 0.0f;
	float m_phase_out_counter = 0.0f;

	// toss a prize
	Transform m_toss_a_prize_destination = null;
	GameObject m_toss_a_prize_ghost_particle_fx;

	// laser sight
	private Laser m_laser;
	
	// anti-gravity
	private ItemBase m_stored_item;
	
	// magnet claw
	private List<MagnetSortableReference> m_magnet_claw_tagged_items = new List<MagnetSortableReference>();
	
	// Special item
	float m_special_item_fast_claw_timer = 0.0f;

	// x2
	float m_x2_money_and_xp_timer = 0.0f;
	bool m_x2_money_and_xp_active = false;
	
	// Tractor Beam
	private bool m_tractor_beam_claw_in_position;

	// inner classes
	[System.Serializable]private class TradeInRewardIconPair
	{
		public SpriteBase m_trade_in_icon = null;
		public BonusItemWithGenericReward.RewardTypes m_reward_type = BonusItemWithGenericReward.RewardTypes.REWARD_NONE; 
	};

	/// <summary>
	/// Coroutine run with the touched object, or null. It is chained by wait_for_input_coroutine.
	/// </summary>
	private delegate IEnumerator WaitForInputCoroutineDelegate(GameObject target);

	private delegate void bonus_logic_delegate();
}
