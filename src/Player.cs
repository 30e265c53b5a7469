using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class represents an instance of a player's progress
/// in the game.  It contains information such as the current
/// level, the current xp number, and other values.
/// </summary>
public class Player : MonoBehaviour
{
	// Represents a Callback for when the player gains enough xp
	// to level up.
	public delegate void LevelCallback(int cur_lvl, float exp_gained, float cur_exp, float max_exp);
	// Represents a Callback for when the player gains Bonus Currency.
	public delegate void CurrencyCallback(int amount_gained);

	/// <summary>
	/// Applied to the claw manager while any premium grabs remain, and reset to 1 once the last one
	/// is used.
	/// </summary>
	private const float c_premium_grab_modifier = 0.65f;

	/// <summary>
	/// Sets up the singleton behavior
	/// </summary>
	public void Awake()
	{
		// Only the first Player to wake becomes the instance; later ones stay active but
		// get_instance never returns them.
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one Player in scene");
		}
	}

	/// <summary>
	/// Returns a reference to this object
	/// </summary>
	/// <returns>Reference to this object</returns>
	public static Player get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Initializes the instance with its level manager, consumable
	/// limit and starting consumable amount.
	/// </summary>
	public void init(LevelManager level_manager, int consumable_limit, int consumable_starting_amount)
	{	
		// Sets the in-memory values only; load_instance_data may then replace them with the values
		// saved for the scene.
		m_current_consumables_count = consumable_starting_amount;
		m_consumable_limit = consumable_limit;
		m_level_manager = level_manager;
	}
	
	public void update()
	{
	}

	/// <summary>
	/// States whether or not the player has consumables left over.
	/// </summary>
	/// <returns>True if the player has consumables left over, false otherwise</returns>
	public bool has_consumables()
	{
		return m_current_consumables_count > 0;
	}

	/// <summary>
	/// Returns the number of consumables the player has currently.
	/// </summary>
	/// <returns>Number of consumables the player has</returns>
	public int get_current_consumable_count()
	{
		return m_current_consumables_count;
	}

	/// <summary>
	/// Returns the current consumable display count
	/// </summary>
	/// <returns>numbers representing the consumables to be displayed</returns>
	public int get_current_consumable_display_count()
	{
		return Mathf.FloorToInt( m_current_consumable_display_count );
	}

	/// <summary>
	/// Returns the player's current number of Bonus Currency.
	/// </summary>
	/// <returns>Player's current number of Bonus Currency</returns>
	public int get_current_bonus_currency()
	{
		return m_bonus_currency;
	}

	public int get_current_bonus_display_currency()
	{
		return Mathf.FloorToInt( m_bonus_display_currency );
	}

	/// <summary>
	/// Decrements the player's current consumable count by a given amount and
	/// saves it to the local storage.
	/// </summary>
	public void decrement_current_consumable(int amount)
	{
		// The stored count is clamped at zero, so decrementing past the balance loses the excess
		// rather than going negative.
		m_current_consumables_count -= amount;
		if(m_current_consumables_count < 0)
		{
			m_current_consumables_count = 0;
		}
		// Reaching zero schedules the cross promo check; the coroutine's lock keeps repeated hits
		// during its wait from queuing more.
		if(m_current_consumables_count == 0)
		{
			StartCoroutine( start_cross_promo() );
		}
		
		// Decreases snap the display value straight to the real count instead of animating; a
		// gain animation still running ends at the new count.
		m_current_consumable_display_count = m_current_consumables_count;
		m_consumable_amount_target_val = m_current_consumables_count;
		
		PlayerPrefs.SetInt("scene" + m_current_scene + "::curr_consumables", 
			m_current_consumables_count);
	}
	
	
	private System.Collections.IEnumerator start_cross_promo()
	{
		if( m_cross_promo_lock )
		{
			yield break;
		}
		m_cross_promo_lock = true;
		// The timer check runs 5 seconds after reaching zero, so grabs regained in that window do
		// not stop it; only the timer decides.
		yield return new WaitForSeconds( 5f );
	
		GameBase game = GameBase.get_instance();
		CrossPromoManager crosspromo = CrossPromoManager.get_instance();
		// The promo starts only if the consumable timer is over 25 seconds; otherwise the lock is
		// released and nothing happens.
		if( game && crosspromo && game.get_consumable_timer() > 25f )
		{
			crosspromo.start_cross_promo();
		}
		m_cross_promo_lock = false;
	}

	/// <summary>
	/// Increments the player's current consumable count by a given amount and
	/// saves it to the local storage.
	/// </summary>
	public void increment_current_consumable(int amount, bool use_limit)
	{
		if(amount <= 0)
		{
			return;
		}
		if(use_limit)
		{
			if((m_current_consumables_count + amount) > m_consumable_limit)
			{
				// Clamps to the space left under the limit; if the count is already at or over the
				// limit this is 0, so nothing is added. E.g. limit 50, count 48, amount 5 gives 2.
				amount = Mathf.Max( 0, m_consumable_limit - m_current_consumables_count );
			}
			
			// Sound and pulse only play when something was actually added under the limit.
			if(amount > 0)
			{
				SoundManager sfx_manager = SoundManager.get_instance();
				if(sfx_manager)
				{
					sfx_manager.play_sound(SoundItem.SoundEnum.SOUND_GRAB_REGENERATED, false);
				}
				GameUIManager game_ui_manager = GameUIManager.get_instance();
				if(game_ui_manager)
				{
					game_ui_manager.pulsate_consumable_text();
				}
			}
		}
		
		m_current_consumables_count += amount;
		// Mathf.Abs(1) is 1, so only gains of 2 or more animate; a gain of 1 updates the display
		// at once.
		if( amount > Mathf.Abs(1))
		{
			StartCoroutine( change_consumable_amount(m_current_consumables_count) );
		}
		else
		{
			m_current_consumable_display_count = m_current_consumables_count;
		}

		PlayerPrefs.SetInt("scene" + m_current_scene + "::curr_consumables", 
			m_current_consumables_count);
	}
	
	/// <summary>
	/// Increments the player's current premium count by a given amount and
	/// saves it to the local storage.
	/// </summary>
	public void increment_premium_consumables(int amount, bool increment_total_grabs)
	{
		// Zero or negative amounts are ignored and nothing is saved.
		if(amount > 0)
		{
			// The modifier and lowering handler are set up only on the move from none to some
			// premium grabs, so the handler is registered once per run of premium grabs.
			if( m_premium_consumables_count <= 0 )
			{
				PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
				if( prize_claw_manager )
				{
					prize_claw_manager.set_premium_modifier( c_premium_grab_modifier );
					prize_claw_manager.register_claw_event_handler(
						new PrizeClawManager.ClawCallback(decrement_premium_consumable), 
						PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
				}
			}
			m_premium_consumables_count += amount;
			
			// Without this flag the premium count changes in memory but is not written here; it is
			// saved later by save_instance_data.
			if(increment_total_grabs)
			{
				m_current_consumables_count += amount;
				if( amount > Mathf.Abs(1))
				{
					StartCoroutine( change_consumable_amount(m_current_consumables_count) );
				}
				else
				{
					m_current_consumable_display_count = m_current_consumables_count;
				}
		
				PlayerPrefs.SetInt("scene" + m_current_scene + "::curr_consumables", 
					m_current_consumables_count);

				PlayerPrefs.SetInt("scene" + m_current_scene + "::prem_consumables", 
					m_premium_consumables_count);
			}
		}
	}
	
	/// <summary>
	/// Decrements the player's current premium consumable count by 1
	/// </summary>
	private void decrement_premium_consumable()
	{
		if( m_premium_consumables_count > 0 )
		{
			// Called on each claw lowering, so one premium grab is used per lowering.
			--m_premium_consumables_count;
			// At zero the modifier goes back to 1 and the handler is removed, matching the setup
			// in increment_premium_consumables.
			if( m_premium_consumables_count <= 0 )
			{
				PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
				if( prize_claw_manager )
				{
					prize_claw_manager.set_premium_modifier( 1f );
					prize_claw_manager.unregister_claw_event_handler(
						new PrizeClawManager.ClawCallback(decrement_premium_consumable), 
						PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
				}
			}
		}
	}

	/// <summary>
	/// Returns the player's current consumable limit.
	/// </summary>
	/// <returns>Player's current consumable limit</returns>
	public int get_max_consumable_limit()
	{
		return m_consumable_limit;
	}

	/// <summary>
	/// Increments the player's current consumable limit by a given
	/// amount and saves it to local storage.  Used for progression
	/// purposes.
	/// </summary>
	public void increment_max_consumable_limit(int increment_amount)
	{
		m_consumable_limit += increment_amount;

		PlayerPrefs.SetInt("scene" + m_current_scene + "::max_consumables", 
			m_consumable_limit);
	}

	/// <summary>
	/// Saves this instance's data to local storage.
	/// </summary>
	/// <param name="scene">Scene of data to save</param>
	public void save_instance_data(int scene)
	{
		PlayerPrefs.SetFloat("scene" + scene + "::m_current_xp", m_current_xp);
		PlayerPrefs.SetInt("scene" + scene + "::level", m_current_level);
		PlayerPrefs.SetInt("scene" + scene + "::curr_consumables", 
			m_current_consumables_count);
		PlayerPrefs.SetInt("scene" + scene + "::prem_consumables", 
			m_premium_consumables_count);
		PlayerPrefs.SetInt("scene" + scene + "::max_consumables", m_consumable_limit);
		// Bonus currency is saved under one key shared by all scenes; every other value here is
		// per scene.
		PlayerPrefs.SetInt("Player::bonus_currency", m_bonus_currency);
	}

	/// <summary>
	/// Loads the player's retained data from local storage.
	/// </summary>
	/// <param name="scene">Scene of data to load</param>
	public void load_instance_data(BonusManager bonus_mgr, int scene)
	{
		m_current_scene = scene;
		m_current_xp = PlayerPrefs.GetFloat("scene" + scene + "::m_current_xp", m_current_xp);
		// The saved level is floored at 1.
		m_current_level = Mathf.Max( PlayerPrefs.GetInt("scene" + scene + "::level", 
			m_current_level ), 1);
		// The saved limit can only raise the limit passed to init, never lower it.
		m_consumable_limit = Mathf.Max( PlayerPrefs.GetInt("scene" + m_current_scene + 
			"::max_consumables", m_consumable_limit), m_consumable_limit);
		// This must come before the premium restore below, since that call passes false and leaves
		// the total count untouched.
		m_current_consumables_count = PlayerPrefs.GetInt("scene" + scene + "::curr_consumables", 
			m_current_consumables_count);
		m_current_consumable_display_count = m_current_consumables_count;
		
		int stored_premium_consumables_count = Mathf.Max( PlayerPrefs.GetInt("scene" + scene + 
			"::prem_consumables", m_premium_consumables_count ), 0);
		// Premium grabs go through increment_premium_consumables so the claw modifier and handler
		// are set up again; the count starts from its value before loading, so calling this twice
		// adds twice.
		increment_premium_consumables( stored_premium_consumables_count, false );
		
		m_bonus_currency = PlayerPrefs.GetInt("Player::bonus_currency", 
			m_starting_bonus_currency_amounts);
		
		m_bonus_display_currency = m_bonus_currency;

		// Adjust this, since it will have been saved but not properly gained.
		int bonus_xp = PlayerPrefs.GetInt("scene" + scene + "::bonus_xp", 0);
		// The bonus xp is applied and then cleared so it is counted only once.
		if(bonus_xp > 0)
		{
			gain_xp(bonus_xp, false);
			// Clear the stored bonus xp:
			PlayerPrefs.SetInt("scene" + scene + "::bonus_xp", 0);
		}
	}

	public int gain_xp(float gained_xp, bool can_be_double)
	{
		// Blocks reentry, for example from a level effect that grants xp. The flag is static, so
		// it covers every Player.
		if(s_gained_xp_guard)
		{
			Debug.LogError("gain_xp called while guard was active");
			return 0;
		}
		if(can_be_double)
		{
			BonusManager bonus_manager = BonusManager.get_instance();
			if(bonus_manager)
			{
				if( bonus_manager.is_x2_money_and_xp_active() )
				{
					// Doubling happens before the guard is set and before the cap check.
					gained_xp *= 2f;
				}
			}
		}

		s_gained_xp_guard = true;

		if( !m_level_manager ) 
		{
			Debug.LogError("LevelManager not set up properly");
			s_gained_xp_guard = false;
			return 0;
		}
		int level_cap = m_level_manager.get_level_cap();
		// At or above the cap no xp is added, nothing is saved and no callback fires.
		if( m_current_level >= level_cap ) 
		{
			s_gained_xp_guard = false;
			return 0;
		}
		
		m_current_xp += gained_xp;

		// Check if we crossed the threshold into another level.
		float max_exp = m_level_manager.get_xp_to_next( m_current_level );
		// A zero threshold returns early, before the loop could divide by it.
		if( max_exp == 0f) 
		{
			s_gained_xp_guard = false;
			return 0;
		}

		int levelups = 0;
		GameUIManager game_ui = GameUIManager.get_instance();
		// The UI gets the fill ratio before each level up, e.g. 150 xp toward 100 gives 1.5.
		if( game_ui )
		{
			game_ui.gain_xp( m_current_xp / max_exp, m_level_manager, m_current_level );
		}
		// One gain can raise several levels; leftover xp carries over. E.g. 250 xp with thresholds
		// 100 then 120 leaves level +2 and 30 xp.
		while(m_current_xp >= max_exp)
		{
			// Let's increase our level
			m_level_manager.activate_level_effect(this, m_current_level);
			
			//  increment before loop exit so we can activate lvl up fx
			++m_current_level;
			m_current_xp -= max_exp;
			++levelups;
			// At the cap the loop stops and keeps any remaining xp; the getters then report a full
			// bar.
			if(m_current_level >= level_cap)
			{
				break;
			}
			max_exp = m_level_manager.get_xp_to_next( m_current_level );
			if( game_ui )
			{
				game_ui.gain_xp( m_current_xp / max_exp, m_level_manager, m_current_level );
			}
		}
		if(levelups > 0)
		{
			SoundManager sfx_manager = SoundManager.get_instance();
			if(sfx_manager)
			{
				sfx_manager.play_sound(SoundItem.SoundEnum.SOUND_LEVEL_UP, false);
			}
			
			FXManager fx_manager = FXManager.get_instance();
			if(fx_manager)
			{
				fx_manager.activate_fx(FXManager.FXTypes.FX_LEVEL_UP, 0f, 0f, 0f);
			}
		}

		// The guard is released before mission checks and callbacks, so those can grant xp again.
		s_gained_xp_guard = false;

		if(levelups > 0)
		{
			MissionManager loc_mission = MissionManager.get_instance();
			if(loc_mission)
			{
				loc_mission.check_prereqs();
			}
		}

		if( m_exp_gained != null )
		{
			// Gets the gained amount after any doubling, and the last threshold checked.
			m_exp_gained(m_current_level, gained_xp, m_current_xp, max_exp);
		}
		
		// Every gain that passes the checks above saves all player data for the current scene.
		save_instance_data(m_current_scene);
			
		// Always returns 0, including after level ups.
		return 0;
	}

	public int get_current_level()
	{
		if( !m_level_manager ) 
		{
			Debug.LogError("LevelManager not set up properly.");
			return 0;
		}
		int level_cap = m_level_manager.get_level_cap();
		if(m_current_level < level_cap)
		{
			return m_current_level;
		}
		else
		{
			return level_cap;
		}
	}

	public float get_current_xp()
	{
		if( !m_level_manager ) 
		{
			Debug.LogError("LevelManager not set up properly.");
			return 0;
		}
		int level_cap = m_level_manager.get_level_cap();
		if(m_current_level < level_cap)
		{
			return m_current_xp;
		}
		else
		{
			// At the cap this reports the last level's threshold as the current xp, so the ratio
			// is 1.
			return m_level_manager.get_xp_to_next( level_cap - 1 );
		}
	}

	public float get_xp_to_next()
	{
		if( !m_level_manager ) 
		{
			Debug.LogError("LevelManager not set up properly.");
			return 0;
		}
		int level_cap = m_level_manager.get_level_cap();
		if(m_current_level < level_cap)
		{
			return m_level_manager.get_xp_to_next( m_current_level );
		}
		else
		{
			return m_level_manager.get_xp_to_next( level_cap - 1 );
		}
	}

	public float get_xp_ratio()
	{
		float xp_to_next = get_xp_to_next();
		if(xp_to_next == 0)
		{
			return 0f;
		}
		return (get_current_xp() / xp_to_next);
	}

	public void register_xp_gain_handler(LevelCallback cb)
	{
		m_exp_gained += cb;
	}

	public void unregister_xp_gain_handler(LevelCallback cb)
	{
		m_exp_gained -= cb;
	}

	public void process_logon_update(int scene)
	{
	}

	public static void set_log_off_time(int scene)
	{
		TimeHelper.TimeStruct cur_time = TimeHelper.get_current_time_struct();
		// The time is stored as two ints because PlayerPrefs has no 64-bit integer setter.
		PlayerPrefs.SetInt("scene" + scene + "::last_logoff_top", 
			cur_time.top_half);
		PlayerPrefs.SetInt("scene" + scene + "::last_logoff_bot", 
			cur_time.bottom_half);
	}

	public int get_num_consumables_regenerated_offline()
	{
		return m_num_consumables_regened_offline;
	}


	public void register_bonus_currency_gained_callback(CurrencyCallback cb)
	{
		m_currency_gained += cb;
	}

	public void unregister_bonus_currency_gained_callback(CurrencyCallback cb)
	{
		m_currency_gained -= cb;
	}


	public bool change_current_bonus_currency(int delta, bool can_be_double, bool 
		can_callback)
	{
		// A change that would make the balance negative is refused and nothing is changed. The
		// check uses the delta before doubling.
		if(m_bonus_currency + delta >= 0)
		{
			if(delta > 0)
			{
				if(can_be_double)
				{
					BonusManager bonus_manager = BonusManager.get_instance();
					if(bonus_manager)
					{
						if( bonus_manager.is_x2_money_and_xp_active() )
						{
							// Doubling applies only to gains, and happens after the non-negative
							// check above.
							delta *= 2;
						}
					}
				}

				m_bonus_currency += delta;
				
				//If increasing currency, callback
				if( can_callback && m_currency_gained != null )
				{
					m_currency_gained(delta);
				}
				GameUIManager game_ui_manager = GameUIManager.get_instance();
				if(game_ui_manager)
				{
					game_ui_manager.pulsate_coin_count_text();
				}
			}
			else
			{
				m_bonus_currency += delta;
			}
			
			// Each change restarts the target; if an animation is already running it just moves
			// toward the new target.
			StartCoroutine( change_bonus_currency(m_bonus_currency) );
			
			return true;
		}
		return false;
	}

	public bool can_spend_bonus_currency_amount(int amount)
	{
		if(amount > m_bonus_currency)
		{
			return false;
		}

		return true;
	}

	public void actually_spend_amount(int amount)
	{
		change_current_bonus_currency(-amount, false, true);
	}
	
	private IEnumerator change_bonus_currency( int target_val )
	{
		// The target is set before the running check, so a second call redirects the animation
		// already in progress.
		m_bonus_currency_target_val = target_val;
		if( m_changing_bonus_currency )
		{
			yield break;
		}
		m_changing_bonus_currency = true;
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		
		if( game_ui_manager )
		{
			game_ui_manager.set_coin_sprite_animating(true);
		}
		
		while( true )
		{
			float delta = m_bonus_currency_target_val - m_bonus_display_currency;
			// Stops once the rounded display value reaches the target; the rounding goes toward
			// the target so the last fraction is not waited for.
			if( Mathf.Sign(delta) < 0.0f ? 
				Mathf.FloorToInt(m_bonus_display_currency) == m_bonus_currency_target_val :
				Mathf.CeilToInt(m_bonus_display_currency) == m_bonus_currency_target_val)
			{
				break;
			}
			
			// Moves a fixed fraction of the remaining gap each physics step. E.g. 100 left at 0.05
			// moves 5, then 4.75, and so on.
			m_bonus_display_currency += Mathf.Sign(delta) * 
				Mathf.Min(m_change_currency_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));
			yield return new WaitForFixedUpdate();
		}
		// Snaps to the exact target so no fractional display value is left over.
		m_bonus_display_currency = m_bonus_currency_target_val;
		if( game_ui_manager )
		{
			game_ui_manager.set_coin_sprite_animating(false);
			game_ui_manager.end_pulsate_coin_count_text();
		}
		
		m_changing_bonus_currency = false;
	}
	
	private IEnumerator change_consumable_amount( int target_val )
	{
		// Same pattern as change_bonus_currency: a second call only changes the target of the
		// animation already running.
		m_consumable_amount_target_val = target_val;
		if( m_changing_consumable_amount )
		{
			yield break;
		}
		m_changing_consumable_amount = true;
		
		while( true )
		{
			float delta = m_consumable_amount_target_val - m_current_consumable_display_count;
			if( Mathf.Sign(delta) < 0.0f ? 
				Mathf.FloorToInt(m_current_consumable_display_count) == 
					m_consumable_amount_target_val :
				Mathf.CeilToInt(m_current_consumable_display_count) == m_consumable_amount_target_val)
			{
				break;
			}
			
			m_current_consumable_display_count += Mathf.Sign(delta) * 
				Mathf.Min(m_change_consumable_amount_delta_value * Mathf.Abs(delta), 
				Mathf.Abs(delta));
			yield return new WaitForFixedUpdate();
		}
		m_current_consumable_display_count = m_consumable_amount_target_val;
		
		m_changing_consumable_amount = false;
	}

	public void redeem_crosspromo_points(int points)
	{
		string cpkey = "CrossPromo Points Used";
		int old_points_used = PlayerPrefs.GetInt(cpkey, 0);
		// Points are a running total; only the amount above what has already been redeemed gives
		// grabs. E.g. used 10, reported 15 gives 5.
		int points_diff = Mathf.Max(points - old_points_used, 0);
		increment_current_consumable(points_diff, false);
		// The stored total never goes down, so a lower report cannot be redeemed twice.
		PlayerPrefs.SetInt(cpkey, Mathf.Max(points, old_points_used));
	}

	public void redeem_adColony_points(int points)
	{
		// Goes past the consumable limit because use_limit is false.
		increment_current_consumable(points, false);
	}

	// Local instance data:
	private int m_current_level = 1;
	private int m_current_consumables_count = 40;
	[SerializeField]
	private int m_starting_bonus_currency_amounts = 30;
	private int m_bonus_currency = 30;
	private int m_bonus_currency_target_val = -1;
	[SerializeField]
	private float m_change_currency_delta_value = 0.05f;
	private int m_consumable_amount_target_val = -1;
	[SerializeField]
	private float m_change_consumable_amount_delta_value = 0.05f;
	private LevelManager m_level_manager;

	private int m_current_scene;

	private float m_current_xp; 
	private int m_premium_consumables_count;
	private int m_consumable_limit;
	private int m_num_consumables_regened_offline;
	private float m_current_consumable_display_count;
	private float m_bonus_display_currency;
	
	//prevent crosspromo more than once:
	private bool m_cross_promo_lock;
	//Static instance data:
	private static bool s_gained_xp_guard = false;
	private static Player s_instance = null;
	// Event data:
	private event LevelCallback m_exp_gained = null;
	// Event data:
	private event CurrencyCallback m_currency_gained = null;
	
	private bool m_changing_bonus_currency;
	private bool m_changing_consumable_amount;
	
}
