using UnityEngine;

/// <summary>
/// This class provides a base for our games.
/// NOTE : ALL SCENES MUST USE THIS BASE!
/// Basic high-level stuff at the moment. As our games develop, it's a goal to establish 
/// a less and less variance within each game.
/// </summary>
public abstract class GameBase : MonoBehaviour 
{
	private static float s_online_time_per_consumable = (float)(50f); // 50 seconds per token.
	private static float s_offline_time_per_consumable = (float)(15f); // 15 minutes per token.
	
	public delegate void UpdateVersionDelegate(float from_version, float to_version);

	public enum TimeUnits
	{
		second = 0,
		minute = 1,
		hour = 2,
	}
	
	[SerializeField] protected string m_game_name = null;
	[SerializeField] protected string m_consumable_name = null;
	[SerializeField] protected int m_consumable_limit = 40;
	[SerializeField] protected int m_consumable_start = 80;
	
	private static TimeUnits s_online_time_unit = TimeUnits.second;
	private static TimeUnits s_offline_time_unit = TimeUnits.minute;
	
	protected Camera m_main_camera = null;
	
	protected float m_consumable_timer = 0;
	protected float m_consumable_timer_start_val = 0;
	protected int m_number_of_runs = 0;
	protected int m_scene_number = 0;
	
	// OPTIONAL version 1.0f used as a base by default.
	// NOTE - THIS MUST BE A FLOAT
	protected static float s_version = 1.0f;

	protected UpdateVersionDelegate m_update_version_event;	
	
	// The game runs as a singleton.
	private static GameBase s_instance = null;
	
	public void Awake()
	{
		// The first GameBase to wake becomes the instance. Later ones only log an error, and
		// s_instance still points to the first.
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one GameBase in scene");
		}
	}
	
	/// <summary>
	/// Gets the instance of the game for services and basic state handling.
	/// </summary>
	/// <returns>The instance.</returns>
	public static GameBase get_instance()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Initializes this instance with its scene number.
	/// </summary>
	///  <param name="scene_number">scene_number, because we have multiple machines.</param>
	public virtual void init(int scene_number)
	{
		m_scene_number = scene_number;
		
		// Uses the online rate for this scene. For example, the default 50 in seconds gives one
		// token every 50 s.
		m_consumable_timer_start_val = calulate_online_consumable_rate_in_seconds();
		m_consumable_timer = m_consumable_timer_start_val;
		
		m_number_of_runs = PlayerPrefs.GetInt("GameBase::number_of_runs", 0);
		// The stored count goes up on every init, but m_number_of_runs keeps the value from
		// before, so is_first_run is true for the whole first session.
		PlayerPrefs.SetInt("GameBase::number_of_runs", m_number_of_runs + 1);
		
		m_main_camera = gameObject.GetComponent<Camera>();
	}
	
	/// <summary>
	/// Updates this instance.
	/// </summary>
	/// <param name="player">player pass in the object to keep it up to date.</param>
	public virtual void update(Player player)
	{
		// delta time to consumable tokens
		if(Time.timeScale < 0.01)
		{
			;	
		}
		else
		{
			// Dividing by timeScale turns scaled time back into real seconds, so the refill runs
			// at wall-clock speed during slow motion. Near-zero scales are skipped above to avoid
			// dividing by zero.
			m_consumable_timer -= Time.deltaTime/Time.timeScale;
			
			if(m_consumable_timer <= 0)
			{
				// The timer resets to its full start value and does not carry the overshoot, so a
				// long frame loses the extra time.
				m_consumable_timer = m_consumable_timer_start_val;
				
				if(player)
				{
					// At most one token is granted per frame, however large the time step.
					player.increment_current_consumable(1, true);
				}
			}
		}
	}
	
	public float calulate_online_consumable_rate_in_seconds() 
	{
		return calculate_consumable_rate_in_seconds(
			get_online_time_per_consumable(), 
			get_online_time_unit());
	}
	
	public float calulate_offline_consumable_rate_in_seconds()
	{
		return calculate_consumable_rate_in_seconds(
			get_offline_time_per_consumable(),
			get_offline_time_unit());
	}
	
	public static float calculate_consumable_rate_in_seconds(
		float rate, TimeUnits unit)
	{
		// 60 raised to the unit's enum value gives seconds per unit: second 1, minute 60, hour
		// 3600. This depends on the enum's values staying 0, 1, 2.
		float time_unit = Mathf.Pow(60, (float)unit);
		
		return time_unit * rate;
	}
	
	/// <summary>
	/// Gets the online time per consumable.
	/// </summary>
	/// <returns>The time per consumable.</returns>
	public float get_online_time_per_consumable()
	{
		// The key uses "scene_" with an underscore, as the offline rate's does.
		float time_per_consumable = PlayerPrefs.GetFloat(
			"scene_" + get_scene_number() + "::online_regen",
					get_default_online_time_per_consumable());
		
		return time_per_consumable;
	}
	
	/// <summary>
	/// Gets the default online time per consumable rate.
	/// </summary>
	/// <returns>The default online time per consumable rate.</returns>
	public static float get_default_online_time_per_consumable()
	{		
		return s_online_time_per_consumable;
	}
	
	/// <summary>
	/// Gets the online time unit.
	/// </summary>
	/// <returns>The timer unit.</returns>
	public static TimeUnits get_online_time_unit()
	{
		return s_online_time_unit;
	}
	
	/// <summary>
	/// Gets the offline time per consumable.
	/// </summary>
	/// <returns>The time per consumable.</returns>
	public float get_offline_time_per_consumable()
	{
		float time_per_consumable = PlayerPrefs.GetFloat(
			"scene_" + get_scene_number() + "::offline_regen",
					get_default_offline_time_per_consumable());
		
		return time_per_consumable;
	}
	
	/// <summary>
	/// Gets the default offline time per consumable rate.
	/// </summary>
	/// <returns>The default offline time per consumable rate.</returns>
	public static float get_default_offline_time_per_consumable()
	{		
		return s_offline_time_per_consumable;
	}
	
	/// <summary>
	/// Gets the offline time unit.
	/// </summary>
	/// <returns>The timer unit.</returns>
	public static TimeUnits get_offline_time_unit()
	{
		return s_offline_time_unit;
	}

	/// <summary>
	/// Gets the name of the game.
	/// </summary>
	/// <returns>The game name.</returns>
	public string get_game_name()
	{
		return m_game_name;
	}
	
	/// <summary>
	/// Gets the name of the consumable.
	/// </summary>
	/// <returns>The consumable name.</returns>
	public string get_consumable_name()
	{
		return m_consumable_name;
	}
	
	/// <summary>
	/// Gets the consumable limit.
	/// </summary>
	/// <returns>The consumable limit.</returns>
	public int get_consumable_limit()
	{
		return m_consumable_limit;
	}
	
	/// <summary>
	/// Gets the consumable start.
	/// </summary>
	/// <returns>The consumable start.</returns>
	public int get_consumable_start()
	{
		return m_consumable_start;
	}
	
	/// <summary>
	/// Gets the consumable timer.
	/// </summary>
	/// <returns>The consumable timer.</returns>
	public float get_consumable_timer()
	{
		return m_consumable_timer;
	}
	
	/// <summary>
	/// Gets the main camera.
	/// </summary>
	/// <returns>The main camera.</returns>
	public Camera get_main_camera()
	{
		return m_main_camera;
	}
	
	/// <summary>
	/// Gets the number of runs.
	/// </summary>
	/// <returns>The number of runs.</returns>
	public int get_number_of_runs()
	{
		return m_number_of_runs;
	}
	
	/// <summary>
	/// Gets the scene number.
	/// </summary>
	/// <returns>The scene number.</returns>
	public int get_scene_number()
	{
		return m_scene_number;
	}
	
	/// <summary>
	/// Determines whether this instance is first run.
	/// NOTE - This means it's run before, not that it's authotatically the firt scene
	/// as we have multiple machines but not invidiually tutorials.
	/// </summary>
	/// <returns><c>true</c> if this instance is first run; otherwise, <c>false</c>.</returns>
	public bool is_first_run()
	{
		return m_number_of_runs == 0;
	}
	
	/// <summary>
	/// Hook to use versioning services (mostly for upgrade antics).
	/// </summary>
	public void check_versioning()
	{
		float version = PlayerPrefs.GetFloat("game_version", 0f);
		
		// Any mismatch runs the upgrade hook, including the first launch, where the stored value
		// is 0.
		if(version != s_version)
		{
			update_version(version, s_version);
			// The new version is saved only after the delegates have run, so an exception in one
			// leaves the upgrade to be retried.
			PlayerPrefs.SetFloat("game_version", s_version);
		}
	}
	
	public void register_update_version_delegate(UpdateVersionDelegate callback)
	{
		m_update_version_event += callback;
	}
	
	/// <summary>
	/// Updates the PlayerPrefs to the latest version (if needed).
	/// Easy hook to do pref conversion for upgrade reasons.
	/// </summary>
	protected virtual void update_version(float from_version, float to_version)
	{
		if(m_update_version_event != null)
		{
			m_update_version_event(from_version, to_version);
		}
	}
	
	/// <summary>
	/// Regens the consumables based on the last online time and the offline rate
	/// defined in this base.
	/// </summary>
	/// <param name="player">Player to keep updated on end.</param>
	/// <param name="scene">Scene.</param>
	public static int regen_consumables(Player player, int scene)
	{
		TimeHelper.TimeStruct last_ts = new TimeHelper.TimeStruct();
		TimeHelper.TimeStruct curr_ts = TimeHelper.get_current_time_struct();
		
		last_ts.top_half = PlayerPrefs.GetInt(
			"scene" + scene + "::last_logoff_top", 0);
		last_ts.bottom_half = PlayerPrefs.GetInt(
			"scene" + scene + "::last_logoff_bot", 0);
		
		// When no logoff has been stored, the current time is used, so the first launch earns no
		// offline tokens.
		if(last_ts.top_half == 0 && last_ts.bottom_half == 0)
		{
			last_ts = curr_ts;
		}
		
		float diff = TimeHelper.get_time_difference_in_seconds(last_ts);
		
		float consumable_offline_rate = PlayerPrefs.GetFloat(
			"scene_" + scene + "::offline_regen", 
				get_default_offline_time_per_consumable());
		
		consumable_offline_rate = 
			calculate_consumable_rate_in_seconds(consumable_offline_rate, get_offline_time_unit());
		
		// With the default 15 minutes, the rate is 900 s. A gap of 3,000 s earns 3 tokens, and the
		// remainder is dropped. A negative gap, such as a clock set back, earns 0.
		int num_consumables_earned = Mathf.Max(0, (int)(diff / consumable_offline_rate));
		
		int max_consumables = 
			PlayerPrefs.GetInt(
				"scene" + scene + "::max_consumables", 0);

		// If the count was never saved, it defaults to the maximum, which makes the condition
		// below false, so nothing is granted.
		int curr_consumables = PlayerPrefs.GetInt(
			"scene" + scene + "::curr_consumables", 
			max_consumables); // If this has not been set yet, max it out.
		
		// We only support no negative and if this machine has not been unlocked, we will return
		
		if(curr_consumables >= 0 
		   && curr_consumables < max_consumables)
		{
			if(player)
			{
				player.increment_current_consumable(
					num_consumables_earned, true);
				
				curr_consumables = player.get_current_consumable_count();
			}
			else // Do not use this route if player is found (as it will do sanity checks).
			{
				// Adds at most the room left below the maximum. For example, with max 40 and
				// current 35, earning 10 adds 5.
				curr_consumables += Mathf.Min( // Min caps it at the limit.
					(max_consumables - curr_consumables), num_consumables_earned);

				PlayerPrefs.SetInt(
					"scene" + scene + "::curr_consumables", 
					curr_consumables);
			}
		}
		
		// The logoff time is stored even when nothing was granted, so time spent full or locked is
		// never banked for later.
		PlayerPrefs.SetInt(
			"scene" + scene + "::last_logoff_top", curr_ts.top_half);
		PlayerPrefs.SetInt(
			"scene" + scene + "::last_logoff_bot", curr_ts.bottom_half);
		
		// Returns the stored count unchanged when the condition fails, which can be negative for a
		// locked machine.
		return curr_consumables;
	}	
}
