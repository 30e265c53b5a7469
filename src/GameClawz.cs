using UnityEngine;
using System.Collections;

/// <summary>
/// The machine scene's game: sits on the main camera, sets up every manager in Start, drives them
/// each frame, keeps the pit stocked, and saves everything on pause, on quit and when leaving for
/// the menu.
/// </summary>
public class GameClawz : GameBase
{
	/// <summary>
	/// 0 for machine one, 1 for machine two; every save key of the scene uses it.
	/// </summary>
	[SerializeField] private int m_scene_index = 0;
	[SerializeField] private LevelManager m_level_manager = null;
	/// <summary>
	/// One drop-roll multiplier per ItemBase.ItemWeight, lightest first.
	/// </summary>
	[SerializeField] private float[] m_item_weights = new float[] { 0.5f, 1.0f, 1.5f };
	/// <summary>
	/// The first grabs ever made cannot drop their item.
	/// </summary>
	[SerializeField] private int m_number_of_undroppable_grabs = 3;
	/// <summary>
	/// The trigger in the prize chute; a released item entering it is collected.
	/// </summary>
	[SerializeField] private Collider m_basket_trigger = null;
	[SerializeField] private string m_menu_scene = "MainScreen";
	/// <summary>
	/// Game seconds between the spawns that keep the pit stocked.
	/// </summary>
	[SerializeField] private float m_spawn_interval = 5.0f;
	/// <summary>
	/// The share of the Spawner's cap that the start and the top-ups fill, leaving room for the
	/// showers of the powers and the green gem, which spawn within the cap.
	/// </summary>
	[SerializeField] private float m_fill_level = 0.6f;
	/// <summary>
	/// Percent chances of each spawn being a puzzle piece, a prize or a special item; the rest, and
	/// any of those that cannot spawn, are coins.
	/// </summary>
	[SerializeField] private int m_puzzle_piece_spawn_chance = 5;
	[SerializeField] private int m_prize_spawn_chance = 15;
	[SerializeField] private int m_special_item_spawn_chance = 5;
	/// <summary>
	/// Camera movement per unit of shake magnitude.
	/// </summary>
	[SerializeField] private float m_camera_shake_distance = 0.05f;

	private Player m_player = null;
	private SoundManager m_sound_manager = null;
	private Spawner m_spawner = null;
	private CollectionSetManager m_collection_set_manager = null;
	private GameUIManager m_game_ui_manager = null;
	private PrizeClawManager m_prize_claw_manager = null;
	private BonusManager m_bonus_manager = null;
	private PuzzleManager m_puzzle_manager = null;
	private MissionManager m_mission_manager = null;
	private JoystickManager m_joystick_manager = null;

	private float m_in_game_delta_time = 0.0f;
	private bool m_spawning_paused = false;
	private float m_spawn_timer = 0.0f;
	private bool m_shaking_camera = false;

	/// <summary>
	/// Every Awake has run by now. The order meets the managers' needs: sound first; the scene
	/// number before anything saves; each init before its load; the claw manager before anything
	/// registers claw handlers; the mission manager's init before the player's load; the UI's
	/// load before its init, which comes after the loads so it shows the loaded state.
	/// </summary>
	public void Start()
	{
		m_sound_manager = SoundManager.get_instance();
		m_spawner = Spawner.get_instance();
		m_collection_set_manager = CollectionSetManager.get_instance();
		m_player = Player.get_instance();
		m_game_ui_manager = GameUIManager.get_instance();
		m_prize_claw_manager = PrizeClawManager.get_instance();
		m_bonus_manager = BonusManager.get_instance();
		m_puzzle_manager = PuzzleManager.get_instance();
		m_mission_manager = MissionManager.get_instance();
		m_joystick_manager = JoystickManager.get_instance();

		m_sound_manager.init();
		m_sound_manager.load_instance_date();

		init(m_scene_index);
		int scene = get_scene_number();
		PlayerPrefs.SetInt("Main::last_machine_played", scene);

		m_spawner.init(ScalabilityManager.get_instance());
		m_collection_set_manager.init(m_spawner);
		m_player.init(m_level_manager, get_consumable_limit(), get_consumable_start());
		m_game_ui_manager.load_instance_data(scene);
		m_prize_claw_manager.init(m_player, m_game_ui_manager);
		m_prize_claw_manager.init_item_weights(m_item_weights);
		m_prize_claw_manager.set_number_of_undroppable_grabs(m_number_of_undroppable_grabs);
		m_bonus_manager.init(m_collection_set_manager, m_player, m_prize_claw_manager);
		m_puzzle_manager.init(m_spawner, this);
		m_mission_manager.init();

		// After PuzzleManager has registered its update delegate, before anything is loaded.
		check_versioning();

		m_prize_claw_manager.load_instance_data(scene);
		m_player.load_instance_data(m_bonus_manager, scene);
		m_bonus_manager.load_instance_data(scene);
		m_collection_set_manager.load_instance_data(scene);
		m_collection_set_manager.post_init();
		m_puzzle_manager.load_instance_data(scene);
		PuzzleFrameManager puzzle_frame_manager = PuzzleFrameManager.get_instance();
		if(puzzle_frame_manager)
		{
			puzzle_frame_manager.load_instance_data(scene);
		}
		m_spawner.load_instance_data(scene);

		m_game_ui_manager.init(this, m_player, m_bonus_manager, m_level_manager, m_puzzle_manager);

		m_mission_manager.load_instance_data(scene);
		m_mission_manager.post_init();
		// restart keeps the loaded mission's progress.
		m_mission_manager.start(true, false, false);

		// The grabs earned while away.
		regen_consumables(m_player, scene);
		m_player.process_logon_update(scene);

		// Tops up the pit; a first run starts with it empty.
		fill_world(m_puzzle_manager, m_collection_set_manager);
		m_spawn_timer = m_spawn_interval;
	}

	public void Update()
	{
		InputHelper.pre_update();

		// Game time only runs while the main panel is up.
		m_in_game_delta_time = m_game_ui_manager.is_main_panel_active() ? Time.deltaTime : 0.0f;

		update(m_player);
		m_player.update();
		// Every frame, even with the stick centred: this also runs the drop, rise and return.
		m_prize_claw_manager.update(m_joystick_manager ? m_joystick_manager.get_direction() : new Vector2(0.0f, 0.0f));
		m_bonus_manager.update(this, m_game_ui_manager);
		m_puzzle_manager.update();
		m_game_ui_manager.update(m_player, m_bonus_manager, this, m_joystick_manager);

		if(!m_spawning_paused)
		{
			m_spawn_timer -= m_in_game_delta_time;
			if(m_spawn_timer <= 0.0f)
			{
				m_spawn_timer = m_spawn_interval;
				if(m_spawner.get_number_of_spawns() < get_fill_target())
				{
					spawn_random_item(m_puzzle_manager, m_collection_set_manager);
				}
			}
		}

		// The device's back key.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			m_game_ui_manager.hardware_button_pressed();
		}

		InputHelper.post_update();
	}

	public void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			save_all();
		}
		else
		{
			regen_consumables(m_player, get_scene_number());
			m_player.process_logon_update(get_scene_number());
		}
	}

	public void OnApplicationQuit()
	{
		save_all();
	}

	/// <summary>
	/// The way back to the menu, called from a button: saves, tells the menu it is entered from a
	/// machine, and loads it.
	/// </summary>
	public void return_to_main_menu()
	{
		save_all();
		PlayerPrefs.SetInt("Main::coming_from_machine", 1);
		Application.LoadLevelAsync(m_menu_scene);
	}

	private void save_all()
	{
		int scene = get_scene_number();
		m_mission_manager.save_instance_data(scene);
		m_player.save_instance_data(scene);
		m_prize_claw_manager.save_instance_data(scene);
		m_bonus_manager.save_instance_data(scene);
		m_collection_set_manager.save_instance_data(scene);
		m_puzzle_manager.save_instance_data(scene);
		PuzzleFrameManager puzzle_frame_manager = PuzzleFrameManager.get_instance();
		if(puzzle_frame_manager)
		{
			puzzle_frame_manager.save_instance_data(scene);
		}
		m_spawner.save_instance_data(scene);
		m_game_ui_manager.save_instance_data(scene);
		m_sound_manager.save_instance_date();
		// regen_consumables counts the offline grabs from this time.
		Player.set_log_off_time(scene);
	}

	/// <summary>
	/// Game time rather than wall-clock time: 0 while a menu covers the game.
	/// </summary>
	public float get_in_game_delta_time()
	{
		return m_in_game_delta_time;
	}

	/// <summary>
	/// A coin's value is its item identifier.
	/// </summary>
	public int get_coin_value_from_index(int index)
	{
		return Spawner.get_instance().get_coin_array()[index].get_item_identifier();
	}

	/// <summary>
	/// Spawns a coin of a random value; null when none can spawn.
	/// </summary>
	public GameObject create_coin(bool use_limit)
	{
		ItemBase[] coins = Spawner.get_instance().get_coin_array();
		if(coins == null || coins.Length == 0)
		{
			return null;
		}
		return Spawner.get_instance().spawn_coin(get_coin_value_from_index(Random.Range(0, coins.Length)), use_limit);
	}

	/// <summary>
	/// Stops and restarts the spawns that keep the pit stocked, while powers clear it.
	/// </summary>
	public void set_spawning_paused(bool paused)
	{
		m_spawning_paused = paused;
	}

	/// <summary>
	/// Fills the pit up to its fill level, unless spawning is paused.
	/// </summary>
	public void fill_world(PuzzleManager pm, CollectionSetManager csm)
	{
		if(m_spawning_paused)
		{
			return;
		}
		// Ends at the fill level or when not even a coin can spawn; puzzle pieces do not count
		// toward the total but have their own small cap.
		while(m_spawner.get_number_of_spawns() < get_fill_target() &&
			spawn_random_item(pm, csm))
		{
		}
	}

	private int get_fill_target()
	{
		return Mathf.FloorToInt(m_spawner.get_max_number_of_spawns() * m_fill_level);
	}

	/// <summary>
	/// A puzzle piece, prize or special item by the spawn chances, else a coin; null when nothing
	/// can spawn.
	/// </summary>
	private GameObject spawn_random_item(PuzzleManager pm, CollectionSetManager csm)
	{
		GameObject spawned = null;
		int roll = Random.Range(0, 100);
		if(roll < m_puzzle_piece_spawn_chance)
		{
			if(pm)
			{
				spawned = pm.spawn_random_puzzle_piece(true);
			}
		}
		else if(roll < m_puzzle_piece_spawn_chance + m_prize_spawn_chance)
		{
			if(csm)
			{
				spawned = csm.create_random_prize(true, false);
			}
		}
		else if(roll < m_puzzle_piece_spawn_chance + m_prize_spawn_chance + m_special_item_spawn_chance)
		{
			spawned = m_spawner.spawn_special_item(-1, true);
		}

		if(!spawned)
		{
			spawned = create_coin(true);
		}
		return spawned;
	}

	/// <summary>
	/// Jitters the camera for duration seconds, fading out, then puts it back. A shake already
	/// running is not restarted.
	/// </summary>
	public void shake_camera(float duration, float magnitude)
	{
		if(!m_shaking_camera)
		{
			StartCoroutine(shake_camera_coroutine(duration, magnitude));
		}
	}

	private IEnumerator shake_camera_coroutine(float duration, float magnitude)
	{
		m_shaking_camera = true;
		Vector3 rest_position = transform.localPosition;
		float start_time = Time.time;
		while(Time.time - start_time < duration)
		{
			float strength = magnitude * m_camera_shake_distance * (1.0f - (Time.time - start_time) / duration);
			Vector2 offset = Random.insideUnitCircle;
			transform.localPosition = rest_position + new Vector3(offset.x * strength, offset.y * strength, 0.0f);
			yield return new WaitForEndOfFrame();
		}
		transform.localPosition = rest_position;
		m_shaking_camera = false;
	}

	public Collider get_basket_trigger()
	{
		return m_basket_trigger;
	}
}
