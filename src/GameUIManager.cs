/*
 * Runs the in-game HUD and screen panels on top of UIPanelManager. init sets up the child screens
 * and stores per-panel callbacks. update, which the game calls every frame, refreshes the counters
 * and tracks whether the main panel counts as active. After the overridden MoveForward, MoveBack
 * and BringIn move, they call switched_to_panel, which matches the new panel's name and fires the
 * callbacks stored for the matching PanelChange slots, for example to toggle ads and claw grabs.
 * Coroutines handle the delayed states: a settle delay before main counts as active, text pulses,
 * counter blinks and queued help tips. load_instance_data reads the saved ad-removal flag, which
 * decides what init registers.
 */
using System.Collections;
using System;
using UnityEngine;


	public class GameUIManager : UIPanelManager{
		/// <summary>
		/// Seconds the main panel must stay current after a switch into it before
		/// is_main_panel_active reports true; see switching_to_main_active.
		/// </summary>
		private const float DELAY_BEFORE_CONSIDER_MAIN_ACTIVE		= 0.5f;
		
		/// <summary>
		/// Number of renderer toggles in blink_timer_coroutine; at 0.2 s apart, 10 toggles take two
		/// seconds and, being even, leave the counter visible or hidden as it started.
		/// </summary>
		private const int c_number_of_blinks = 10;
		
		[SerializeField]
		private LevelUpHUD m_level_up_hud = null;
		[SerializeField]
		private MissionHUD m_mission_hud = null;
		[SerializeField]
		private ShopScreen m_shop_screen = null;
		[SerializeField]
		private PrizesScreen m_prizes_screen = null;
		[SerializeField]
		private HelpScreen m_help_screen = null;
		[SerializeField]
		private MissionInfoScreen m_mission_info_screen = null;
		[SerializeField]
		private MissionCompleteScreen m_mission_complete_screen = null;
		[SerializeField]
		private MainSubHUDManager m_main_sub_hud_manager = null;
		[SerializeField]
		private PopUpPanelManager m_pop_up_panel_manager = null;
		[SerializeField]
		private HelpTipManager m_help_tip_manager = null;
		[SerializeField]
		private OptionsScreen m_options_screen = null;
		[SerializeField]
		private UIPanel m_main_panel = null;
		[SerializeField]
		private TextMesh m_mana_count = null;
		[SerializeField]
		private TextMesh m_bonus_coin_count = null;
		[SerializeField]
		private PackedSprite m_bonus_coin_sprite = null;
		[SerializeField]
		private TimerSystem m_timer_system = null;
		[SerializeField]
		private GameObject m_ad_banner = null;
		[SerializeField]
		private GameObject m_admob_prefab = null;
		[SerializeField]
		private GameObject m_tapjoy_prefab = null;
		[SerializeField]
		private GameObject m_flurry_prefab = null;
		[SerializeField]
		private GameObject m_iab_prefab = null;
		[SerializeField]
		private GameObject m_crosspromo_prefab = null;
		[SerializeField]
		private GameObject[] m_list_hud_items_to_move = null;
		[SerializeField]
		private float m_hud_item_move_delta = 0.0f;
		[SerializeField]
		private GameObject m_resize_manager = null;
		/// <summary>
		/// Adapter component taken from the ad helper object in load_instance_data; it stays null
		/// when ads are removed, and the ad toggles skip it in that case.
		/// </summary>
		private AdMobAndroidAdapter m_admob = null;
		
		/// <summary>
		/// Set in init; when true, enable_ads does not send the banner message to the adapter.
		/// </summary>
		private bool testing_in_editor = false;
		
		public static string ADS_OBJECT_NAME = "AdMobAndroidManager";
		
		public delegate void PanelChangeDelegate();
		/// <summary>
		/// One multicast delegate per PanelChange value below PANEL_SIZE, created on first
		/// registration; a slot stays null until something is added to it.
		/// </summary>
		private PanelChangeDelegate[] m_change_panel_delegates = null;
		/// <summary>
		/// Slot keys: every switched_to_panel call fires PANEL_ALL_NOT_SUB and PANEL_ALL, every
		/// non-null switched_to_sub_panel call fires PANEL_SUB and PANEL_ALL, and the rest fire
		/// only after a panel-name match.
		/// </summary>
		public enum PanelChange{ PANEL_MAIN,
								 PANEL_PRIZE,
								 PANEL_SHOP,
								 PANEL_HELP,
								 PANEL_QUIT_TO_MAIN,
								 PANEL_SUB_MISSION_MENU,
								 PANEL_OPTIONS,
								 PANEL_SUB_MENU,
								 PANEL_ALL_NOT_SUB,
								 PANEL_SUB,
								 PANEL_ALL,
								
								 //ALWAYS KEEP SIZE LAST!
								 PANEL_SIZE 
							   };
		
		/// <summary>
		/// Whether the main panel is current this frame; the last-frame copy detects the switch
		/// into it, and the third flag is the delayed value is_main_panel_active reads, cleared at
		/// once on leaving main and set again only after the settle delay.
		/// </summary>
		private bool m_main_panel_active = true;
		private bool m_main_panel_active_last_frame = true;
		private bool m_consider_main_panel_active = true;
		private bool m_inOptions = false;
		private bool[] m_inPanel = null;
		
		private static GameUIManager s_instance = null;
		
		/// <summary>
		/// Pulse shape: scale swings between 1.0 and 1 + amplitude (1.2), with one full up-and-down
		/// every 1/frequency seconds (0.5 s); a timed pulse lasts duration seconds, and each
		/// overlapping request adds another duration.
		/// </summary>
		private float m_pulsating_amplitude = 0.2f;
		private float m_pulsating_frequency = 2.0f;
		private float m_pulsating_duration = 0.5f;
		public delegate bool GetIsPulsatingDelegate();
		
		/// <summary>
		/// Per-target state shared by all pulse coroutines on one text: the counter lets only the
		/// first coroutine animate while later ones just push m_pulse_end out, and the base scale
		/// it saves is restored when it finishes.
		/// </summary>
		public class PulsatingTextCoroutineDataSet {
			public int m_pulsating_coroutines_active = 0;
			public Vector3 m_pulsating_base_scale;
			public float m_pulse_start;
			public float m_pulse_end;
		}
		/// <summary>
		/// Coin and mana also have a flag that their untimed pulses poll through
		/// is_coin_count_pulsing and is_mana_count_pulsing, so such a pulse runs until the matching
		/// end_ method clears it.
		/// </summary>
		private PulsatingTextCoroutineDataSet m_pulsate_consumable_text_data = new PulsatingTextCoroutineDataSet();
		private PulsatingTextCoroutineDataSet m_pulsate_coin_count_text_data = new PulsatingTextCoroutineDataSet();
		private bool m_pulsating_coin_count_text = false;
		private PulsatingTextCoroutineDataSet m_pulsate_mana_count_text_data = new PulsatingTextCoroutineDataSet();
		private bool m_pulsating_mana_count_text = false;
		
		/// <summary>
		/// Pending switching_to_main_active coroutines; a coroutine applies its result only if it
		/// finishes while no other is pending.
		/// </summary>
		private int m_switching_coroutines_active = 0;
		
		private TextMesh m_current_grab_counter_text_mesh = null;
		/// <summary>
		/// Makes blink_counter drop a request while a blink is running instead of starting a second
		/// toggler.
		/// </summary>
		private bool m_blink_counter_coroutine_running = false;
		
		private bool m_ads_removed = false;
		
		/// <summary>
		/// The first instance becomes the static instance; a later one only logs an error and does
		/// not replace it.
		/// </summary>
		public void Awake(){
			if(!s_instance){
				s_instance = this;
			}else{
				Debug.LogError("More than one GameUIManager in scene");
			}
		}
		
		public static GameUIManager get_instance(){
			return s_instance;
		}
	
		/// <summary>
		/// player must be non-null when the level-up HUD is connected, because its XP ratio and
		/// level are read. Missing child references are logged and skipped.
		/// </summary>
		public void init(GameBase game, Player player, BonusManager bonus_mgr, LevelManager level_manager, PuzzleManager puzzle_manager){
			// init children
				if(m_main_sub_hud_manager){
					m_main_sub_hud_manager.init(this);
				}else{
					Debug.LogWarning("Main SubHUD is not connected to GameUIManager");
				}
				if(m_pop_up_panel_manager){
					m_pop_up_panel_manager.init(this);
				}else{
					Debug.LogWarning("Pop Up Panel Manager is not connected to GameUIManager");
				}
				if(m_level_up_hud){
					m_level_up_hud.init(player.get_xp_ratio(), player.get_current_level(), level_manager);
				}else{
					Debug.LogWarning("LevelUpHUD is not connected to GameUIManager");
				}
				if(m_mission_hud){
					m_mission_hud.init();
				}else{
					Debug.LogWarning("MissionHUD is not connected to GameUIManager");
				}
				if(m_shop_screen){
					m_shop_screen.init(this, level_manager);
				}else{
					Debug.LogWarning("ShopScreen is not connected to GameUIManager");
				}
		
				if(m_prizes_screen){
					m_prizes_screen.init(this, puzzle_manager);
				}else{
					Debug.LogWarning("PrizesScreen is not connected to GameUIManager");
				}
				if(m_mission_info_screen){
					m_mission_info_screen.init();
				}else{
					Debug.LogWarning("MissionInfoScreen is not connected to GameUIManager");
				}
				if(m_mission_complete_screen){
					m_mission_complete_screen.init();
				}else{
					Debug.LogWarning("MissionCompleteScreen is not connected to GameUIManager");
				}
				
				if(!m_bonus_coin_count){
					Debug.LogWarning("Bonus coin count text not hooked up to GameUIManager");
				}
				if(m_help_screen){
					m_help_screen.init();
				}
				if(m_help_tip_manager){
					m_help_tip_manager.init();
				}
			
			testing_in_editor = (SystemInfo.deviceUniqueIdentifier == "UnityEditor");
			
			// m_ads_removed is set by load_instance_data, so whether that ran first decides the
			// branch. When ads are removed, set_ads_permanently_disabled removes pairs that were
			// never added, which leaves those slots unchanged.
			if(m_ads_removed){
				set_ads_permanently_disabled();
			}else{
				//ads
					register_panel_change_delegate(enable_ads, PanelChange.PANEL_MAIN);
					register_panel_change_delegate(enable_ads, PanelChange.PANEL_SHOP);
			
					register_panel_change_delegate(disable_ads, PanelChange.PANEL_PRIZE);
					register_panel_change_delegate(disable_ads, PanelChange.PANEL_HELP);
					register_panel_change_delegate(enable_ads, PanelChange.PANEL_QUIT_TO_MAIN);
			
				//grab-allowed
					register_panel_change_delegate(enable_grabs, PanelChange.PANEL_MAIN);
					register_panel_change_delegate(disable_grabs, PanelChange.PANEL_SHOP);
					register_panel_change_delegate(disable_grabs, PanelChange.PANEL_PRIZE);
					register_panel_change_delegate(disable_grabs, PanelChange.PANEL_HELP);
					register_panel_change_delegate(disable_grabs, PanelChange.PANEL_OPTIONS);
					register_panel_change_delegate(disable_grabs, PanelChange.PANEL_QUIT_TO_MAIN);
			}
		}
		
		/// <summary>
		/// Called by the game each frame. It first tracks the main-panel transition, then ticks the
		/// child screens and rewrites the counter texts from the display values of the player and
		/// bonus manager.
		/// </summary>
		public void update(Player player, BonusManager bonus_mgr, GameBase game, JoystickManager joystick_manager){
			if(m_main_panel){
				m_main_panel_active = (CurrentPanel == m_main_panel);	
			}
			// Entering main starts the settle coroutine; leaving it clears the delayed flag at
			// once, so is_main_panel_active turns false in the same frame.
			if(m_main_panel_active)
			{
					if(!m_main_panel_active_last_frame)
					{
						StartCoroutine(switching_to_main_active());
					}
			}else{
				m_consider_main_panel_active = false;
			}
			m_main_panel_active_last_frame = m_main_panel_active;
			
			if(m_mission_hud){
				m_mission_hud.update();
			}
			if(m_mission_info_screen){
				m_mission_info_screen.update();
			}
			if(m_prizes_screen){
				m_prizes_screen.update();
			}
			if(m_help_screen){
				m_help_screen.update();
			}
			if(m_timer_system){
				m_timer_system.update();
			}
			
			if(joystick_manager && joystick_manager.get_current_consumable_counter() && player){
				int disp_count = player.get_current_consumable_display_count();
				string count_text = string.Empty + disp_count;
				joystick_manager.get_current_consumable_counter().text = count_text;
			}
			
			if(joystick_manager && game){
					// Fill ratio: with timer 3 and 10 seconds per consumable, it is 1 - 3/10 =
					// 0.7.
					float ratio = ((float)(1.0f - (game.get_consumable_timer() / game.get_online_time_per_consumable())));
					joystick_manager.set_current_consumable_timer(ratio);
			}
			if(m_bonus_coin_count && player){
				int disp_count = player.get_current_bonus_display_currency();
				string count_text = string.Empty + disp_count;
				m_bonus_coin_count.text = count_text;
			}
			
			if(m_mana_count && bonus_mgr){
				int disp_count = bonus_mgr.get_current_display_mana();
				int max = bonus_mgr.get_max_display_mana();
				// Shown as current over maximum, e.g. 4 and 10 give "4/10".
				string count_text = string.Empty + disp_count + "/" + max;
				m_mana_count.text = count_text;
			}
		}
		
		public void addTimer(float time, string title){
			if(m_timer_system){
				m_timer_system.add_timer(time, title);
			}
		}
		public void addTimer(TimerSystem.GetTimeDelegate get_time_delegate, string title){
			if(m_timer_system){
				m_timer_system.add_timer(get_time_delegate, title);
			}
		}
		
		/// <summary>
		/// Polls once per end of frame, so a caller yielding on it resumes only after main has
		/// stayed current past the settle delay.
		/// </summary>
		public IEnumerator wait_until_main_panel_is_active(){
			while(!is_main_panel_active()){
				yield return new WaitForEndOfFrame();
			}
		}
		/// <summary>
		/// Same wait, but it also holds while the main sub-HUD shows an arrow;
		/// m_main_sub_hud_manager must be connected.
		/// </summary>
		public IEnumerator wait_until_main_panel_is_active_and_no_arrow_menus(){
			while(!is_main_panel_active() || m_main_sub_hud_manager.isShowingArrow()){
				yield return new WaitForEndOfFrame();
			}
		}
		
		public void gain_xp(float new_ratio, LevelManager level_mgr, int current_level){
			if(m_level_up_hud){
				m_level_up_hud.update_progress_bar_yielding(new_ratio, level_mgr, current_level);
			}
		}
		/// <summary>
		/// Marks options as open only when the options screen is connected;
		/// set_options_panel_active(false) clears the mark.
		/// </summary>
		public void init_options_screen(){
			if(m_options_screen){
				m_options_screen.init();
				m_inOptions = true;
			}
		}
		
		public PrizesScreen get_prizes_screen(){
			return m_prizes_screen;
		}
		public MissionHUD get_mission_hud(){
			return m_mission_hud;
		}
		public MissionCompleteScreen get_mission_complete_screen(){
			return m_mission_complete_screen;
		}
		public MissionInfoScreen get_mission_info_screen(){
			return m_mission_info_screen;
		}
		public PopUpPanelManager get_pop_up_panel_manager(){
			return m_pop_up_panel_manager;
		}
		public ShopScreen get_shop_screen(){
			return m_shop_screen;
		}
		
		/// <summary>
		/// True only when main is current and the delayed flag is set, which is at least
		/// DELAY_BEFORE_CONSIDER_MAIN_ACTIVE seconds after returning to main and not after the
		/// options sub panel cleared it, until it is set again.
		/// </summary>
		public bool is_main_panel_active(){
			return CurrentPanel == m_main_panel && m_consider_main_panel_active;
		}
		public bool is_options_panel_active()
		{
			return m_inOptions;
		}
		
		public void set_options_panel_active(bool options_active)
		{
			m_inOptions = options_active;
		}
	
		public void set_consider_main_panel_active(bool new_val){
			m_consider_main_panel_active = new_val;
		}
		
		/// <summary>
		/// Timed pulse; calling it again during a pulse lengthens the running pulse instead of
		/// stacking a second one.
		/// </summary>
		public void pulsate_consumable_text(){
			JoystickManager joystick_mgr = JoystickManager.get_instance();
			if(joystick_mgr && joystick_mgr.get_current_consumable_counter()){
				StartCoroutine(pulsate_text_coroutine(joystick_mgr.get_current_consumable_counter().transform, m_pulsate_consumable_text_data, true, null));
			}
		}
		/// <summary>
		/// Untimed pulse that runs until end_pulsate_coin_count_text; m_bonus_coin_count must be
		/// connected.
		/// </summary>
		public void pulsate_coin_count_text(){
			m_pulsating_coin_count_text = true;
			StartCoroutine(pulsate_text_coroutine(m_bonus_coin_count.transform, m_pulsate_coin_count_text_data, false, new GetIsPulsatingDelegate(is_coin_count_pulsing)));
		}
		public void end_pulsate_coin_count_text(){
			m_pulsating_coin_count_text = false;
		}
		public bool is_coin_count_pulsing(){
			return m_pulsating_coin_count_text;
		}
		/// <summary>
		/// With use_time the pulse is timed and the flag is left as it was; without it the pulse
		/// runs until end_pulsate_mana_count_text.
		/// </summary>
		public void pulsate_mana_text(bool use_time){
			if(!use_time){
				m_pulsating_mana_count_text = true;
			}
			StartCoroutine(pulsate_text_coroutine(m_mana_count.transform, m_pulsate_mana_count_text_data, use_time, new GetIsPulsatingDelegate(is_mana_count_pulsing)));
		}
		public void end_pulsate_mana_count_text(){
			m_pulsating_mana_count_text = false;
		}
		public bool is_mana_count_pulsing(){
			return m_pulsating_mana_count_text;
		}
		/// <summary>
		/// Timed pulse with a data set the caller owns; only the first active coroutine's target
		/// animates, so one set belongs to one transform.
		/// </summary>
		public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use){
			StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, true, null));
		}
		/// <summary>
		/// This overload runs a timed pulse: with use_time true, the loop reads only the end time,
		/// so the delegate is checked for null but never polled.
		/// </summary>
		public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, GetIsPulsatingDelegate is_pulsing){
			if(is_pulsing != null){
				StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, true, is_pulsing));
			}else{
				Debug.LogWarning("GameUIManager::pulsate_text() passed a null delegate");
			}
		}
		/// <summary>
		/// The first coroutine on a data set saves the base scale and animates. Any that arrive
		/// while it runs only add m_pulsating_duration to m_pulse_end and finish at once, leaving
		/// the counter as they found it.
		/// </summary>
		private IEnumerator pulsate_text_coroutine(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, bool use_time, GetIsPulsatingDelegate is_pulsing){
			data_set_to_use.m_pulsating_coroutines_active++;
			if(data_set_to_use.m_pulsating_coroutines_active == 1){
				data_set_to_use.m_pulsating_base_scale = pulsatee.localScale;
				data_set_to_use.m_pulse_start = Time.realtimeSinceStartup;
				data_set_to_use.m_pulse_end = Time.realtimeSinceStartup + m_pulsating_duration;
				// Timed mode loops until the end time, which later calls may push out; untimed
				// mode loops while the delegate returns true, and a null delegate ends it at once.
				while((use_time && Time.realtimeSinceStartup < data_set_to_use.m_pulse_end) || (!use_time && is_pulsing != null && is_pulsing())){
					yield return new WaitForEndOfFrame();
					
					// PingPong over 0..0.5 gives a factor from 1.0 to 1.2: at 0.25 s, 0.25*2 = 0.5
					// gives 1 + 0.4*0.5 = 1.2, and at 0.5 s PingPong(1.0) is 0, back to 1.0.
					float ping_pong_value = 1.0f + 2.0f * m_pulsating_amplitude * Mathf.PingPong((Time.realtimeSinceStartup - data_set_to_use.m_pulse_start) * m_pulsating_frequency, 0.5f);
					pulsatee.localScale = ping_pong_value * data_set_to_use.m_pulsating_base_scale;
				}
			}else{
				data_set_to_use.m_pulse_end += m_pulsating_duration;
			}
			
			// Extenders never yield, so only the animating coroutine sees a count of 1 here, and
			// it puts the saved scale back.
			if(data_set_to_use.m_pulsating_coroutines_active == 1){
				pulsatee.localScale = data_set_to_use.m_pulsating_base_scale;
			}
			
			data_set_to_use.m_pulsating_coroutines_active--;
		}
	
		public void set_coin_sprite_animating(bool animating){
			if(m_bonus_coin_sprite){
				if(animating){
					// Starts animation 0 only when it is not already playing, so repeated calls
					// don't restart it.
					if(m_bonus_coin_sprite && !m_bonus_coin_sprite.IsAnimating()) {
						m_bonus_coin_sprite.PlayAnim(0);
					}
				}else{
					m_bonus_coin_sprite.StopAnim();
				}
			}
		}
		
		/// <summary>
		/// Each switch into main starts one. After the delay, only the coroutine finishing with no
		/// other pending copies the current main state into the delayed flag, so leaving and
		/// quickly returning restarts the full wait.
		/// </summary>
		private IEnumerator switching_to_main_active(){
			m_switching_coroutines_active++;
			yield return new WaitForSeconds(DELAY_BEFORE_CONSIDER_MAIN_ACTIVE);
			if(m_switching_coroutines_active == 1){
				m_consider_main_panel_active = m_main_panel_active;	
			}
			m_switching_coroutines_active--;
		}
		
		//MAIN_CODE
			
		public void register_panel_change_delegate(PanelChangeDelegate panel_delegate, PanelChange panel_that_activates_call){
			// Slots are created on first registration, sized PANEL_SIZE so each real PanelChange
			// has one; registering PANEL_SIZE itself is ignored.
			if(m_change_panel_delegates == null){
				m_change_panel_delegates = new PanelChangeDelegate[(int)(PanelChange.PANEL_SIZE)];
			}
			if(panel_that_activates_call != PanelChange.PANEL_SIZE){
				// Multicast add: a method registered twice on one slot runs twice per activation.
				m_change_panel_delegates[(int)(panel_that_activates_call)] += panel_delegate;	
			}
		}
		public void unregister_panel_change_delegate(PanelChangeDelegate panel_delegate, PanelChange panel_that_activates_call){
			if((m_change_panel_delegates != null) && (panel_that_activates_call != PanelChange.PANEL_SIZE)){
				// Removes one registration; a method not in the slot leaves it unchanged.
				m_change_panel_delegates[(int)(panel_that_activates_call)] -= panel_delegate;
			}
		}
		public void activate_panel_change_delegate(PanelChange panel_that_activates_call){
			if(m_change_panel_delegates != null){
				int clamped_panel_that_activates_call = Mathf.Min((int)(panel_that_activates_call), c_number_of_blinks);
				// Slots nothing was registered to hold null and are skipped.
				if(m_change_panel_delegates[clamped_panel_that_activates_call] != null)
				{
					m_change_panel_delegates[clamped_panel_that_activates_call](); //Call delegate directly... function is tied to delegate. 
				}
			}
		}
		
		
		//NEW_CODE
			private void switched_to_panel(UIPanelBase new_panel){
				activate_panel_change_delegate(PanelChange.PANEL_ALL_NOT_SUB);
				activate_panel_change_delegate(PanelChange.PANEL_ALL);
				//find main panel
					if(new_panel.name.Contains("Main")){
						activate_panel_change_delegate(PanelChange.PANEL_MAIN);
						if(m_main_sub_hud_manager){
							m_main_sub_hud_manager.hideArrows();
						}
					}else{
						m_main_sub_hud_manager.hide_hud_immediate();
						if(new_panel.name.Contains("Menu")){
							activate_panel_change_delegate(PanelChange.PANEL_QUIT_TO_MAIN);
						}else if(new_panel.name.Contains("Prize")){
							activate_panel_change_delegate(PanelChange.PANEL_PRIZE);
							// Jumps to the last collection set only when the prizes screen allows
							// it.
							if(m_prizes_screen.canJump()){
								m_prizes_screen.set_show_collection_set(CollectionSetManager.get_instance().get_last_collection_set_id());
								m_prizes_screen.show_collection_set();	
							}
						}else if(new_panel.name.Contains("Help")){
							activate_panel_change_delegate(PanelChange.PANEL_HELP);
							m_help_screen.checkArrowHide();
						}else if(new_panel.name.Contains("Shop")){
							activate_panel_change_delegate(PanelChange.PANEL_SHOP);
						}
						
					}
					
					// The jump permission is cleared after every switch, so it applies only to the
					// first panel switch after setCanJump(true).
					m_prizes_screen.setCanJump(false);
			}
			
			public void switched_to_sub_panel(UIPanelBase new_panel){
				// A null sub panel means no sub panel is shown; the current panel's switch logic
				// runs again and fires its delegates a second time.
				if(new_panel == null){
					switched_to_panel(curPanel);
				}else{
					activate_panel_change_delegate(PanelChange.PANEL_SUB);
					activate_panel_change_delegate(PanelChange.PANEL_ALL);
					//find sub panel
						if(new_panel.name.Contains("Mission")){
							activate_panel_change_delegate(PanelChange.PANEL_SUB_MISSION_MENU);
						}else if(new_panel.name.Contains("Hideable")){
							activate_panel_change_delegate(PanelChange.PANEL_SUB_MENU);
						}else if(new_panel.name.Contains("Options")){
							// Opening options clears the delayed main flag; it stays false until
							// it is set again or main is left and re-entered.
							set_consider_main_panel_active(false);
							activate_panel_change_delegate(PanelChange.PANEL_OPTIONS);
						}
				}
			}
				//blink the counter
			public void blink_counter(){
				// Ignored while a blink is running.
				if(!m_blink_counter_coroutine_running){
					StartCoroutine(blink_timer_coroutine());	
				}
				
			}
			public void display_help_message(HelpTipItem.HelpItemTypes help_item_type){
				display_help_message(help_item_type, 2.0f);
			}
			public void display_help_message(HelpTipItem.HelpItemTypes help_item_type, float time){
				// Does nothing without a help tip manager; otherwise the tip waits behind the
				// delay and any pop-ups.
				if(m_help_tip_manager){
					StartCoroutine(display_help_message_coroutine(help_item_type, time));
				}
			}
		//PRIVATE_FUNCTIONS
				private IEnumerator display_help_message_coroutine(HelpTipItem.HelpItemTypes help_item_type, float time){
					yield return new WaitForSeconds(time);
					while(m_pop_up_panel_manager.CurrentPanel != null){
						yield return StartCoroutine(m_pop_up_panel_manager.wait_until_pop_up_is_dismissed());
						yield return new WaitForSeconds(time);
					}
					m_help_tip_manager.bring_in_help_tip(help_item_type, m_pop_up_panel_manager);
				}
			
				private IEnumerator blink_timer_coroutine(){
					m_blink_counter_coroutine_running = true;
					JoystickManager joystick_mgr = JoystickManager.get_instance();
					if(joystick_mgr){
						m_current_grab_counter_text_mesh = joystick_mgr.get_current_consumable_counter();
						// The loop stops early if the text mesh is destroyed, which can leave the
						// renderer off after an odd number of toggles.
						for(int i = 0; m_current_grab_counter_text_mesh && i < c_number_of_blinks; i++){
							m_current_grab_counter_text_mesh.renderer.enabled = !m_current_grab_counter_text_mesh.renderer.enabled;
							yield return new WaitForSeconds(0.2f);
						}
					}
					// Cleared even when no joystick manager exists, so a later blink_counter can
					// start again.
					m_blink_counter_coroutine_running = false;
				}
				
				/// <summary>
				/// Used as panel-change delegates; a missing claw manager only logs a warning.
				/// </summary>
				public void enable_grabs(){
					PrizeClawManager claw_manager = PrizeClawManager.get_instance();
					if(claw_manager != null){
						claw_manager.set_grab_allowed(true);
					}else{
						Debug.LogWarning("could not find prize claw manager!");
					}
				}
				
				public void disable_grabs(){
					PrizeClawManager claw_manager = PrizeClawManager.get_instance();
					if(claw_manager != null){
						claw_manager.set_grab_allowed(false);
					}else{
						Debug.LogWarning("could not find prize claw manager!");
					}
				}
				
				private void enable_ads(){
					if(m_ads_removed && this.curPanel.name.ToLower().Contains("main")){
						return;
					}
					// Shows the banner object and lets the internal ad system display. Outside the
					// editor, it tells the adapter to show its banner by sending hide_banner with
					// false.
					if(m_ad_banner && !m_ad_banner.active){
						m_ad_banner.SetActiveRecursively(true);
					}
					InternalAdSystem.set_allow_display(true);
					if(!testing_in_editor && !m_ads_removed){
						if(!m_admob){
							Debug.LogWarning("Could not find  object.");
						}
						else{
							m_admob.SendMessage("hide_banner", false);
						}
					}
				}
			
				/// <summary>
				/// Counterpart of enable_ads: it sends hide_banner with true, and no editor check
				/// guards the adapter message.
				/// </summary>
				private void disable_ads(){
					if(m_ad_banner && m_ad_banner.active){
						m_ad_banner.SetActiveRecursively(false);
					}
					InternalAdSystem.set_allow_display(false);
					if(!m_ads_removed){
						if(!m_admob){
							Debug.LogWarning("Could not find  object.");
						}
						else{
							m_admob.SendMessage("hide_banner", true);
						}
					}
				}
				
				/// <summary>
				/// Saves the purchase under a PlayerPrefs key, so later load_instance_data calls
				/// read ads as removed. It destroys the ad helper and the banner, detaches the ad
				/// and grab delegates init added, and sends remove_ads to the resize manager.
				/// </summary>
				public void set_ads_permanently_disabled(){
					GameObject ads_object = GameObject.Find(ADS_OBJECT_NAME);
					if(ads_object){
						// SendMessage runs synchronously, so the helper handles it before Destroy
						// removes it.
						ads_object.SendMessage("permanently_remove_ads");
						Destroy(ads_object);
					}
					unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_MAIN);
					unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_SHOP);
				
					unregister_panel_change_delegate(disable_ads, PanelChange.PANEL_PRIZE);
					unregister_panel_change_delegate(disable_ads, PanelChange.PANEL_HELP);
					unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_QUIT_TO_MAIN);
				
					unregister_panel_change_delegate(enable_grabs, PanelChange.PANEL_MAIN);
					unregister_panel_change_delegate(disable_grabs, PanelChange.PANEL_SHOP);
					unregister_panel_change_delegate(disable_grabs, PanelChange.PANEL_PRIZE);
					unregister_panel_change_delegate(disable_grabs, PanelChange.PANEL_HELP);
					unregister_panel_change_delegate(disable_grabs, PanelChange.PANEL_OPTIONS);
					unregister_panel_change_delegate(disable_grabs, PanelChange.PANEL_QUIT_TO_MAIN);
					
					PlayerPrefs.SetInt("ADS_DISABLED_PURCHASED", 1);
					
					m_ads_removed = true;
					
					if(m_resize_manager){
						m_resize_manager.SendMessage("remove_ads");
					}else{
						Debug.Log("GameUIManager: No resize manager connected!");
					}
					
					InternalAdSystem.set_allow_display(false);
					Destroy(m_ad_banner);
			   }
				
				public bool are_ads_permanently_removed(){
					return m_ads_removed;
				}
			
		//Save/load functions
			public void save_instance_data(int scene){
				if(m_shop_screen){
					m_shop_screen.save_instance_data(scene);	
				}
			}
			/// <summary>
			/// For the saved ad flag to shape init's registrations, this must run before init.
			/// Without removal, the ad helper is found by name or instantiated; create_banner goes
			/// only to a newly created one.
			/// </summary>
			public void load_instance_data(int scene){
				m_ads_removed = (PlayerPrefs.GetInt("ADS_DISABLED_PURCHASED", 0) != 0);
				
				if(!m_ads_removed){
					GameObject number_2_object = GameObject.Find(ADS_OBJECT_NAME);
					if(!number_2_object)
					{
						number_2_object = (GameObject)(Instantiate(m_admob_prefab));
						number_2_object.SendMessage("create_banner");
					}
					
					if(number_2_object)
					{
						m_admob = number_2_object.GetComponent<AdMobAndroidAdapter>();
					}
					if(!m_admob){
						Debug.LogWarning("-----------------------------------------------------------Could not get AdmobAndroidAdapter component.");
					}
					
					// Invoke calls enable_ads by method name one second later, after the
					// panel-change delegates may already have set ad state.
					Invoke("enable_ads", 1.0f); //Can't find the reason why I need this, makes me sad 
				}
				
				// Each service helper is reused if an object with its name exists, else created
				// from its prefab. One lookup uses the "(Clone)" suffix Unity gives instantiated
				// copies, so a copy made here is found on later loads.
				GameObject tapjoy_object = GameObject.Find("TapjoyAndroidManager");
				if(!tapjoy_object){
					tapjoy_object = (GameObject)(Instantiate(m_tapjoy_prefab));
				}
				
				GameObject flurry_object = GameObject.Find("Flurry(Clone)");
				if(!flurry_object){
					flurry_object = (GameObject)(Instantiate(m_flurry_prefab));
				}
				
				GameObject iab_object = GameObject.Find("IABAndroidManager");
				if(!iab_object){
					iab_object = (GameObject)(Instantiate(m_iab_prefab));
				}
				
				GameObject crosspromo_object = GameObject.Find("CrossPromoManager");
				if(!crosspromo_object){
					crosspromo_object = (GameObject)(Instantiate(m_crosspromo_prefab));
				}
				
				
				if(m_shop_screen){
					m_shop_screen.load_instance_data(scene, m_ads_removed);	
				}
			}
			
		//override to catch changes to panel current panel
			public override bool MoveForward(){
				bool moved_forward = base.MoveForward();
				switched_to_panel(this.curPanel);
				return moved_forward;
			}
			public override bool MoveBack(){
				bool moved_back = base.MoveBack();
				switched_to_panel(this.curPanel);
				return moved_back;
			}
			public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir){
				base.BringIn(panel, dir);
				// Reports the requested panel rather than reading curPanel after the move.
				switched_to_panel(panel);
			}
			
			public MainSubHUDManager get_main_sub_hud_manager(){
				return m_main_sub_hud_manager;	
			}
		
			public void show_tapjoy(){
				GameObject tapjoy_object = GameObject.Find("TapjoyAndroidManager");
				if(tapjoy_object){
					tapjoy_object.SendMessage("show_tapjoy");
				}
			}
			
			public void display_no_internet_connection_message(){
				display_help_message(HelpTipItem.HelpItemTypes.NO_INTERNET_CONNECTION);
			}
			
			/// <summary>
			/// Toggles between the main and menu panels by name through the base string overload of
			/// BringIn, not this class's override; nothing happens when there is no current panel.
			/// </summary>
			public void hardware_button_pressed(){
            	if(base.CurrentPanel){
					if(base.CurrentPanel.ToString().Contains("MainPanel") != true){
	                	base.BringIn("MainPanel");
					}else if(base.CurrentPanel.ToString().Contains("MainPanel") == true){
						base.BringIn("MenuPanel");
					}
				}
			}
	}
