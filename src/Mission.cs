using UnityEngine;

/// <summary>
/// Base of every mission. MissionManager picks the role (normal, global or prerequisite) from the
/// parent the mission sits under, starts, pauses and ends it, and listens to its state changes;
/// subclasses watch the game in start, stop watching in pause, and report with set_progress.
/// </summary>
public class Mission : MonoBehaviour
{
	/// <summary>
	/// Saved as an int, so the values must not be reordered.
	/// </summary>
	public enum MissionStatus
	{
		NOT_STARTED = 0,
		IN_PROGRESS = 1,
		PAUSED = 2,
		COMPLETE = 3
	};

	// Represents a Callback for when the mission's objective changes (i.e. progress is made).
	public delegate void MissionStateChangeHandler(Mission mission);

	/// <summary>
	/// Stable id, separate from the slot index: completion bits and the current mission are saved
	/// by it, so ids run 0 to count-1 in name order within the mission's parent.
	/// </summary>
	[SerializeField]
	private int m_mission_identifier = 0;
	[SerializeField]
	private string m_short_description = "";
	[SerializeField]
	private string m_description = "";
	/// <summary>
	/// Coins paid by give_reward.
	/// </summary>
	[SerializeField]
	private int m_reward = 0;
	/// <summary>
	/// Prerequisite missions, and global missions with a normal one paused behind them, should set
	/// this: an interruption overwrites the paused mission.
	/// </summary>
	[SerializeField]
	private bool m_not_interruptable = false;
	/// <summary>
	/// When false, MissionManager waits for the main panel before starting the mission.
	/// </summary>
	[SerializeField]
	private bool m_can_pop_up_outside_of_game = false;
	/// <summary>
	/// Seconds between finishing and the completion screen; the next mission is chosen at once.
	/// </summary>
	[SerializeField]
	private float m_wait_to_pop_up_next_after_finished = 0f;
	/// <summary>
	/// Player level a prerequisite mission needs before it interrupts the current mission.
	/// </summary>
	[SerializeField]
	private int m_required_player_level = 0;
	[SerializeField]
	private MainSubHUDManager.Arrows m_tutorial_arrow = MainSubHUDManager.Arrows.NONE;
	/// <summary>
	/// The arrow shows when the mission completes if true, when it interrupts if false.
	/// </summary>
	[SerializeField]
	private bool m_tutorial_arrow_show_on_complete = false;
	[SerializeField]
	private GameObject m_tutorial_arrow_pulsate_object = null;

	private int m_index = -1;
	private int m_global_mission_index = -1;
	private int m_prerequisite_mission_index = -1;
	private float m_progress = 0f;
	private MissionStatus m_status = MissionStatus.NOT_STARTED;

	// Event data:
	private event MissionStateChangeHandler m_state_changed = null;

	/// <summary>
	/// Stores the slot index only. It runs again when the mission interrupts or is dequeued, so it
	/// leaves the global and prerequisite indexes, the progress and the status (maybe loaded
	/// already) alone.
	/// </summary>
	public virtual void init(int index)
	{
		m_index = index;
	}

	/// <summary>
	/// A restart resumes a paused mission and keeps its progress; a fresh start clears it. The
	/// manager refreshes its displays itself right after, so no change is fired here.
	/// </summary>
	public virtual void start(bool restart)
	{
		m_status = MissionStatus.IN_PROGRESS;
		if (!restart)
		{
			m_progress = 0f;
		}
	}

	/// <summary>
	/// Subclasses drop their game listeners here; end goes through it too.
	/// </summary>
	public virtual void pause()
	{
		m_status = MissionStatus.PAUSED;
	}

	/// <summary>
	/// Finishes the mission: pause drops the listeners, then it counts as complete.
	/// </summary>
	public void end()
	{
		pause();
		m_status = MissionStatus.COMPLETE;
	}

	/// <summary>
	/// Makes the mission playable again for the restart loop.
	/// </summary>
	public void reset()
	{
		m_status = MissionStatus.NOT_STARTED;
		m_progress = 0f;
	}

	public virtual void save_instance_data(int scene)
	{
		string prefix = make_player_prefs_prefix(scene);
		PlayerPrefs.SetFloat(prefix + "progress", m_progress);
		PlayerPrefs.SetInt(prefix + "status", (int)m_status);
	}

	public virtual void load_instance_data(int scene)
	{
		// With nothing saved the values already set (e.g. COMPLETE from the manager's bits) stay.
		string prefix = make_player_prefs_prefix(scene);
		m_progress = PlayerPrefs.GetFloat(prefix + "progress", m_progress);
		m_status = (MissionStatus)PlayerPrefs.GetInt(prefix + "status", (int)m_status);
	}

	/// <summary>
	/// Key prefix unique per mission, not per slot: the paused mission and the interrupter that
	/// took its slot are saved together. Global missions are shared by all scenes.
	/// </summary>
	protected string make_player_prefs_prefix(int scene)
	{
		if (is_global_mission())
		{
			return "Mission::global_" + m_mission_identifier + "::";
		}
		if (is_prerequisite_mission())
		{
			return "Mission::scene_" + scene + "::prereq_" + m_prerequisite_mission_index + "::";
		}
		return "Mission::scene_" + scene + "::normal_" + m_mission_identifier + "::";
	}

	/// <summary>
	/// Not clamped: progress past 1 is kept. The manager decides completion from it.
	/// </summary>
	public void set_progress(float progress)
	{
		m_progress = progress;
		if (m_state_changed != null)
		{
			m_state_changed(this);
		}
	}

	public float get_progress()
	{
		return m_progress;
	}

	public Mission.MissionStatus get_status()
	{
		return m_status;
	}

	public void set_status(Mission.MissionStatus status)
	{
		m_status = status;
	}

	/// <summary>
	/// Already true at full progress, before end runs.
	/// </summary>
	public bool is_mission_complete()
	{
		return m_status == MissionStatus.COMPLETE || m_progress >= 1f;
	}

	public void register_state_change_handler(MissionStateChangeHandler cb)
	{
		m_state_changed += cb;
	}

	public void unregister_state_change_handler(MissionStateChangeHandler cb)
	{
		m_state_changed -= cb;
	}

	/// <summary>
	/// Pays the reward coins to the player; they do not count as earned coins for listeners.
	/// </summary>
	public void give_reward()
	{
		Player player = Player.get_instance();
		if (player)
		{
			player.change_current_bonus_currency(m_reward, false, false);
		}
		else
		{
			Debug.LogWarning("could not give the reward of mission " + name + ": no Player");
		}
	}

	public int get_reward()
	{
		return m_reward;
	}

	public int get_index()
	{
		return m_index;
	}

	public int get_mission_identifier()
	{
		return m_mission_identifier;
	}

	public void set_global_mission_index(int index)
	{
		m_global_mission_index = index;
	}

	public bool is_global_mission()
	{
		return m_global_mission_index >= 0;
	}

	public void set_prerequisite_mission_index(int index)
	{
		m_prerequisite_mission_index = index;
	}

	/// <summary>
	/// -1 when this is not a prerequisite mission; saved as "no interrupter".
	/// </summary>
	public int get_prerequisite_mission_index()
	{
		return m_prerequisite_mission_index;
	}

	public bool is_prerequisite_mission()
	{
		return m_prerequisite_mission_index >= 0;
	}

	public bool is_prerequisite_mission_with_index(int index)
	{
		return is_prerequisite_mission() && m_prerequisite_mission_index == index;
	}

	/// <summary>
	/// Whether a prerequisite mission may interrupt now: the player has reached its level.
	/// </summary>
	public bool meets_prerequisites()
	{
		Player player = Player.get_instance();
		return player && player.get_current_level() >= m_required_player_level;
	}

	public bool is_not_interruptable()
	{
		return m_not_interruptable;
	}

	public bool can_pop_up_outside_of_game()
	{
		return m_can_pop_up_outside_of_game;
	}

	public float get_wait_to_pop_up_next_after_finished()
	{
		return m_wait_to_pop_up_next_after_finished;
	}

	public string get_short_description()
	{
		return m_short_description;
	}

	public string get_description()
	{
		return m_description;
	}

	/// <summary>
	/// Progress as a rounded whole percentage, capped at 100, e.g. 2 of 3 gives "67%".
	/// </summary>
	public string get_progress_text()
	{
		return string.Empty + Mathf.RoundToInt(Mathf.Clamp01(m_progress) * 100f) + "%";
	}

	public MainSubHUDManager.Arrows getTutorialArrow()
	{
		return m_tutorial_arrow;
	}

	public bool getTutorialArrowShowOnComplete()
	{
		return m_tutorial_arrow_show_on_complete;
	}

	public GameObject getTutorialArrowPulsateObject()
	{
		return m_tutorial_arrow_pulsate_object;
	}
}
