/*
 * Drives one claw rig through a state machine that advances each time update() is called: free
 * joystick movement inside a rectangle, a drop, a grab, a rise, and a return to the basket where
 * the prize is released. The current state lives in m_moving. drop_claw starts the lowering,
 * update steps through MOVE_DOWN, MOVE_WAITING_FOR_GRAB and MOVE_RAISE, and return_to_basket hands
 * off to MOVE_MOVING_TO_BASKET. Coroutines run alongside the states: do_fall_check rolls random
 * instability to decide whether the held item shakes or falls, and dangle_object_coroutine sways
 * the container that holds grabbed items. init must run before anything else, because it builds
 * the claw event table and the item container. Listeners subscribe to those events through
 * register_claw_event_handler.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps one instance per scene in s_instance. Unity does not drive this per-frame logic itself:
/// update is lowercase, so an owner must call it every frame with a move direction.
/// </summary>
public class PrizeClawManager : MonoBehaviour {
	// it has been empirically determined through testing
	// that the UFO Claw requires a fixed position y.
	private const float UFO_MESH_FILTER_POSITION_Y = 1.47318f;
    /// <summary>
    /// Compared against sqrMagnitude, so it is a squared distance. 0.001 means arrival within about
    /// 0.0316 units on the horizontal plane, both for the basket and for go_to_position targets.
    /// </summary>
    private const float BASKET_MOVE_TOLERANCE = 0.001f;
	/// <summary>
	/// The return target sits 90% of the way from the over-basket point to the near-left corner.
	/// For example, over-basket x 0 and near-left x -1 give a target x of -0.9.
	/// </summary>
	private const float LERP_FACTOR_FROM_OVER_TO_NEAR = 0.9f;
	
	/// <summary>
	/// Caps the joystick factor for vertical moves and vertical fall-check timing. A factor of 2.5
	/// becomes 1.75, while 1.2 stays 1.2.
	/// </summary>
	private const float c_rise_drop_speed_modifier_cap = 1.75f;

    /// <summary>
    /// Together with instability, sets the dangle swing speed. At zero instability a swing takes
    /// about one second; at instability 1 the step multiplier is (0.75 + 0.25) / 0.25 = 4, so a
    /// swing takes about 0.25 s.
    /// </summary>
    private const float c_number_of_seconds_per_shake = 0.25f;
	/// <summary>
	/// Maximum tilt in degrees on each of the x and z axes for one dangle swing.
	/// </summary>
	private const float c_max_angle_of_rotation = 30.0f;
	
	/// <summary>
	/// Set by the first Awake. Later instances only log an error and do not replace it.
	/// </summary>
	private static PrizeClawManager s_instance = null;
	
	/// <summary>
	/// toggle_claw never destroys this claw. It only deactivates it while an unlockable is in use
	/// and reactivates it when returning to the default.
	/// </summary>
	[SerializeField] private PrizeClaw m_machine_default_claw = null;
	/// <summary>
	/// Prefabs chosen by index in toggle_claw. Null entries are ignored, and the chosen prefab is
	/// instantiated rather than used directly.
	/// </summary>
	[SerializeField] private PrizeClaw[] m_unlockable_prize_claws = null;
	[SerializeField] private RopeDraw m_rope = null;
	
	private PrizeClaw m_current_claw = null;
	/// <summary>
	/// -1 means the machine's default claw is active. Otherwise it is the index into
	/// m_unlockable_prize_claws, and it is persisted per scene.
	/// </summary>
	private int m_current_claw_idx = -1;
	/// <summary>
	/// set_grab_enabled keeps this button active and only toggles whether it can be used.
	/// </summary>
	[SerializeField] private UIActionBtn m_grab_button = null;
	/// <summary>
	/// Its cost is compared with the player's bonus currency to decide whether running out of grabs
	/// opens the grabs shop or only blinks the counter.
	/// </summary>
	[SerializeField] private ShopItem m_cheapest_grabs_item_in_shop = null;
	/// <summary>
	/// Together with m_near_left, bounds free movement through Mathf.Clamp. Near-left is the
	/// minimum and far-right the maximum, so near-left needs the smaller x and z.
	/// </summary>
	[SerializeField] private Transform m_far_right = null;
    [SerializeField] private Transform m_near_left = null;
	/// <summary>
	/// A drop is allowed only when the claw's x or z is greater than this point's. Otherwise the
	/// claw counts as over the basket.
	/// </summary>
	[SerializeField] private Transform m_over_basket = null;
    /// <summary>
    /// A drop made with x or z below this point sets m_is_in_check_minus_one_zone, which makes the
    /// return fall checks skip their last wait.
    /// </summary>
    [SerializeField] private Transform m_check_minus_one_zone = null;
	/// <summary>
	/// Falls back to this transform in init. On low-end devices Start strips its rigidbody and
	/// collider.
	/// </summary>
	[SerializeField] private Transform m_claw_parent = null;
	
	// function pointer delegates
	public delegate void ClawCallback();
	
	/// <summary>
	/// Each value indexes one multicast slot in m_claw_dropped_events.
	/// </summary>
	public enum ClawEventEnum {
		CLAW_LOWERING,
		CLAW_GRABBED,
		CLAW_DROPPED_ITEM,
		CLAW_ITEM_SHAKE,
		CLAW_RETURNED,
		CLAW_SIZE // don't delete this one it is used to show how large the array of function pointers needs to be
	}
	/// <summary>
	/// MOVE_PAUSED stores the interrupted state in m_paused_movement. MOVE_CANNOT_GRAB is entered
	/// when an item falls during the return, and allow_movement clears it.
	/// </summary>
	private enum MovementEnum {
		MOVE_NONE,
		MOVE_MOVING,
		MOVE_RAISE,
		MOVE_DOWN,
		MOVE_CANNOT_GRAB,
		MOVE_WAITING,
		MOVE_WAITING_FOR_GRAB,
		MOVE_WAITING_FOR_DROP,
		MOVE_MOVING_TO_BASKET,
		MOVE_MOVING_TO_SPOT,
		MOVE_STOPPED,
        MOVE_PAUSED
	};
	/// <summary>
	/// Height captured in init. Every rise ends here, and drop targets are measured down from it.
	/// </summary>
	private float m_start_y_value = 0.0f;	
	private float m_target_y_value = 0.0f;
    /// <summary>
    /// Starting instability for the fall checks during the rise. It comes from set_grab_accuracy or
    /// set_force_grab, and is zeroed when the claw spawns its own coin.
    /// </summary>
    private float m_grab_accuracy = 0.0f;
	/// <summary>
	/// Persisted through PlayerPrefs. The m_start_ copies are taken at load, so has_moved_this_game
	/// and has_grabbed_this_game compare against them.
	/// </summary>
	private int m_times_moved_claw = 0;
	private int m_start_times_moved = 0;
	private int m_times_grabbed = 0;
	private int m_start_times_grabbed = 0;
	
	private MovementEnum m_moving = MovementEnum.MOVE_NONE;
	private MovementEnum m_paused_movement = MovementEnum.MOVE_NONE;

	
	private Player m_player_ref;
	/// <summary>
	/// One delegate slot per ClawEventEnum value. It stays null until init, so registrations made
	/// before init are dropped.
	/// </summary>
	private ClawCallback[] m_claw_dropped_events = null;
	
	private GameObject m_object_container = null;                  // object that is dropped by claw
	/// <summary>
	/// Indexed by the int value of ItemBase.ItemWeight and multiplied into each fall roll. It must
	/// be supplied through init_item_weights before a fall check runs with a held item.
	/// </summary>
	private float[] m_item_weights = null;
	/// <summary>
	/// Both modifiers multiply every fall roll, so values above 1 make drops more likely.
	/// </summary>
	private float m_premium_drop_modifier = 1.0f;
	private float m_bonus_drop_modifier = 1.0f;
	/// <summary>
	/// While m_times_grabbed is at or below this count, fall checks never drop the item, even when
	/// instability passes 1.
	/// </summary>
	private int m_number_of_undroppable_grabs = 0;
	/// <summary>
	/// Scales horizontal speed and fall-check timing. For vertical motion it is capped by
	/// c_rise_drop_speed_modifier_cap.
	/// </summary>
	private float m_joystick_speed_facter = 1.0f;
	private float m_fast_claw_facter = 1.0f;
	/// <summary>
	/// External gate on drop_claw, set through set_grab_allowed.
	/// </summary>
	private bool m_can_grab = true;
	private float m_sqrt_2 = Mathf.Sqrt(2.0f);
    /// <summary>
    /// The default claw's local position, captured in init and added to each unlockable prefab's
    /// own local position when that claw is swapped in.
    /// </summary>
    private Vector3 m_claw_local_position_offset = Vector3.zero;
	
	// going to a position
	private Vector3 m_go_to_position = Vector3.zero;
	/// <summary>
	/// When set, it is called on arrival instead of resetting the state to MOVE_NONE.
	/// handle_move_to_spot keeps calling it every frame until something changes m_moving.
	/// </summary>
	private ClawCallback m_go_to_position_callback = null;
	
    private bool m_is_using_ufo = false;
	/// <summary>
	/// Tracks the extra rope node added when claw index 3 is chosen in the Halloween level, so the
	/// next toggle removes it.
	/// </summary>
	private bool m_is_rope_lowered = false;

	/// <summary>
	/// The UFO mesh is detached from its claw and moved back to the claw's x and z at a fixed
	/// height after every update.
	/// </summary>
	private MeshFilter m_ufo_mesh_filter = null;
	
	/// <summary>
	/// Emits while the claw drops and stops when the rise reaches the top.
	/// </summary>
	private ParticleEmitter m_ufo_tractor_beam_effect = null;
	
	/// <summary>
	/// Set when the spawned-coin effect has already played, so the collect effect at the top of the
	/// rise is skipped.
	/// </summary>
	private bool m_played_fx_already = false;
	
	/// <summary>
	/// Set by drop_claw and set_force_grab, and cleared when CLAW_DROPPED_ITEM or CLAW_RETURNED
	/// fires. register_held_item accepts items only while it is true.
	/// </summary>
	private bool m_can_pickup = false;
	/// <summary>
	/// Copied from return_to_basket's argument. When true and the claw arrives empty-handed
	/// partway, the basket return ends early.
	/// </summary>
	private bool m_can_stop_before_reaching_basket = true;
	private bool m_is_in_check_minus_one_zone = false;
	/// <summary>
	/// Delay before a registered item is parented to the container. It is exposed through
	/// get_how_long_to_wait_for_attach.
	/// </summary>
	private float m_how_long_to_wait_for_attach = 0.25f;
	
	public void Awake() {
		// make sure there are no duplicates of this class inside the same scene
		if(!s_instance) {
			s_instance = this;
		} else {
			Debug.LogError("More than one PrizeClawManager in scene");
		}
	}
	
	public static PrizeClawManager get_instance() {
		return s_instance;
	}
	
	/// <summary>
	/// On low-end devices the claw and rope lose their physics and are parented to this transform,
	/// so they follow it rigidly. Otherwise the claw parent and every rope child become
	/// non-kinematic so physics moves them.
	/// </summary>
	public void Start () {
		ScalabilityManager.DeviceCategories device = ScalabilityManager.get_instance().get_current_device_category();
		
		if(device == ScalabilityManager.DeviceCategories.DEVICE_LOW) {
			Object.Destroy(m_claw_parent.rigidbody);
			Object.Destroy(m_claw_parent.collider);
			
			m_claw_parent.parent = transform;
			m_rope.transform.parent = transform;
		} else {
			m_claw_parent.rigidbody.isKinematic = false;
			
			foreach (Transform child in m_rope.transform) {
	            child.rigidbody.isKinematic = false;
			}
		}
	}
	
	/// <summary>
	/// The event table is built first, so the handlers registered at the end of this method land in
	/// it. If no default claw is assigned, the method stops after building the table, leaving no
	/// item container.
	/// </summary>
	public void init(Player player, GameUIManager game_ui_manager) {
		
		m_claw_dropped_events = new ClawCallback[(int)ClawEventEnum.CLAW_SIZE];
		
		m_current_claw = m_machine_default_claw;
		
		if(m_current_claw == null) {
			Debug.LogError("No Claw hooked up to manager!");
			return;
		}
		
		if(!m_claw_parent) {
			m_claw_parent = transform;
		}
		
        // Captured before any swap, so it stays the default claw's offset.
        m_claw_local_position_offset = m_current_claw.transform.localPosition;
		
        if(m_rope != null) {
			m_rope.init();
        }
		
		// create object container
		m_object_container = new GameObject();
		m_object_container.name = "object_container";
		m_object_container.transform.parent = m_claw_parent;
		m_object_container.transform.position = m_current_claw.get_grab_position().position;
		m_object_container.transform.localRotation = Quaternion.identity;
		m_object_container.transform.localScale = Vector3.one;
		
		m_player_ref = player;
		if(m_player_ref == null) {
			Debug.LogError("Player null in Prize Claw");
		}
		
		if(m_far_right == null) {
			Debug.LogError("Far Right Boundary corner in PrizeClaw not set up");
		}
		
		if(m_near_left == null) {
			Debug.LogError("Near Left Boundary corner in PrizeClaw not set up");
		}
		
		if(m_over_basket == null) {
			Debug.LogError("Over Basket location in PrizeClaw not set up");
		}

		m_start_y_value = transform.position.y;
		GameUIManager chosen_game_ui_manager = game_ui_manager;
		// Every panel change pauses, and changes to the main panel or a sub menu unpause.
		// pause_movement's own check keeps a repeated pause from overwriting the saved state.
		chosen_game_ui_manager.register_panel_change_delegate(new GameUIManager.PanelChangeDelegate(pause_movement), GameUIManager.PanelChange.PANEL_ALL);
		chosen_game_ui_manager.register_panel_change_delegate(new GameUIManager.PanelChangeDelegate(unpause_movement), GameUIManager.PanelChange.PANEL_MAIN);
		chosen_game_ui_manager.register_panel_change_delegate(new GameUIManager.PanelChangeDelegate(unpause_movement), GameUIManager.PanelChange.PANEL_SUB_MENU);
		
		// Both a dropped item and a completed return clear the pickup flags and release anything
		// still in the container.
		register_claw_event_handler(new ClawCallback(reset_can_pickup), ClawEventEnum.CLAW_DROPPED_ITEM);
		register_claw_event_handler(new ClawCallback(reset_can_pickup), ClawEventEnum.CLAW_RETURNED);
		
		register_claw_event_handler(new ClawCallback(drop_possibly_held_items), ClawEventEnum.CLAW_DROPPED_ITEM);
		register_claw_event_handler(new ClawCallback(drop_possibly_held_items), ClawEventEnum.CLAW_RETURNED);
	}
	
	public void init_item_weights(float[] item_weights) {
		m_item_weights = item_weights;
	}
	
	public void set_number_of_undroppable_grabs(int num_undroppable_grabs) {
		m_number_of_undroppable_grabs = num_undroppable_grabs;
	}
	
	/// <summary>
	/// Selecting the active index again returns to the default claw, and a different valid index
	/// instantiates that prefab. Any other index falls back to the default. An item held before the
	/// swap is handed to the new claw and the claw is closed on it. The method returns at once when
	/// the unlockable array is empty.
	/// </summary>
	public void toggle_claw(int index)
	{
        if (m_unlockable_prize_claws != null && m_unlockable_prize_claws.Length == 0)
        {
            return; // we don't have any to toggle between return
        }

		// see if we are holding a coin
		ItemBase held_item = m_current_claw.get_held_item();
		
		// The UFO mesh was detached from its claw, so it is destroyed separately. The rope is
		// shown again for the next claw.
		if(m_is_using_ufo == true)
		{
			Destroy(m_current_claw.gameObject);
            Destroy(m_ufo_mesh_filter.gameObject);
            m_ufo_mesh_filter = null;
            m_ufo_tractor_beam_effect = null;
            m_rope.set_rope_enabled(true);
            m_is_using_ufo = false;
		}

		// In this level index 3 adds a rope node once. While it is lowered, any later toggle,
		// including index 3 again, removes it.
		if(UnityEngine.Application.loadedLevelName == "Halloween")
		{
			if(index == 3 && m_is_rope_lowered == false)
			{
				m_rope.add_node();
				m_is_rope_lowered = true;
			}
			else if(m_is_rope_lowered == true)
			{
				m_rope.subtract_node();
				m_is_rope_lowered = false;
			}
		}
		
		if(MathHelper.within(index, 0, m_unlockable_prize_claws.Length))
		{
			if(m_unlockable_prize_claws[index] != null)
			{
				// Choosing the current unlockable again acts as a toggle back to the default.
				if(m_current_claw_idx == index)
				{
					Destroy(m_current_claw.gameObject);				
					m_current_claw = m_machine_default_claw;
					m_current_claw.gameObject.SetActiveRecursively(true);
					m_current_claw_idx = -1;
                }
                else
                {
					// The default claw is hidden rather than destroyed, so it can be reactivated
					// later.
					if(m_current_claw_idx == -1)
					{
						m_current_claw.gameObject.SetActiveRecursively(false);
					}			
					else
					{
	                    Destroy(m_current_claw.gameObject);
					}
					PrizeClaw new_claw = (PrizeClaw)Instantiate(m_unlockable_prize_claws[index]);
					
                    // A claw prefab without an Animation component takes this branch and is
                    // handled as the UFO.
                    if (new_claw.animation == null)
                    {
                        // calculate our new position
                        Vector3 new_local_position = new_claw.transform.localPosition + m_claw_local_position_offset;
                        Vector3 local_scale = new_claw.transform.localScale;

						// UFO is the only claw that requires a this set position
                        new_local_position.y = m_claw_local_position_offset.y;

                        // Setting parent keeps the world transform, so the local values read
                        // beforehand are reapplied afterwards.
                        new_claw.transform.parent = m_claw_parent;
                        new_claw.transform.localPosition = new_local_position;
                        new_claw.transform.localScale = local_scale;
						
						m_ufo_mesh_filter = new_claw.GetComponentInChildren<MeshFilter>();
						if(m_ufo_mesh_filter)
						{
							m_ufo_tractor_beam_effect = m_ufo_mesh_filter.GetComponentInChildren<ParticleEmitter>();
                        	// Detaching keeps the mesh from dropping with the claw. update pins it
                        	// back to the claw's x and z at a fixed height.
                        	m_ufo_mesh_filter.transform.parent = null;
						}
						else
						{
							Debug.LogWarning ("could not find UFO claw mesh filter");
						}
						
                        m_rope.set_rope_enabled(false);
                        m_is_using_ufo = true;
                    }
                    else
                    {
                        Quaternion new_local_rotation = new_claw.transform.localRotation;
                        Vector3 new_local_position = new_claw.transform.localPosition + m_claw_local_position_offset;
                        Vector3 local_scale = new_claw.transform.localScale;

                        new_claw.transform.parent = m_claw_parent;
                        new_claw.transform.localRotation = new_local_rotation;
                        new_claw.transform.localPosition = new_local_position;
                        new_claw.transform.localScale = local_scale;
                    }

                    m_current_claw = new_claw;
                    m_current_claw_idx = index;
					
				}
			}
		}
		else
		{		
			if(m_current_claw && m_current_claw != m_machine_default_claw)
			{
				Destroy(m_current_claw.gameObject);
			}
			m_current_claw = m_machine_default_claw;
			m_current_claw.gameObject.SetActiveRecursively(true);
			m_current_claw_idx = -1;
		}
		
		// The container moves to the new claw's grab point, so held items line up with it.
		m_object_container.transform.position = m_current_claw.get_grab_position().position;
		
		if(held_item)
		{
			m_current_claw.set_held_item(held_item);
			m_current_claw.play_animation("close");
		}
		
		// Runs last, after any held item has been reassigned.
		m_current_claw.init();
	}
	
	public int get_current_claw_idx() {
		return m_current_claw_idx;
	}
	
	/// <summary>
	/// move_direction is used only in the free states. The UFO mesh and the rope update after every
	/// call, including while paused.
	/// </summary>
	public void update(Vector2 move_direction) {
		switch(m_moving) {
		case MovementEnum.MOVE_NONE:
		case MovementEnum.MOVE_MOVING:
			handle_movement(move_direction);
			break;
		case MovementEnum.MOVE_MOVING_TO_BASKET:
			handle_move_to_basket();
			break;
		case MovementEnum.MOVE_MOVING_TO_SPOT:
			handle_move_to_spot();
			break;
		case MovementEnum.MOVE_DOWN:
			// Movement is tested before the step, so the claw can end up to one frame's step below
			// the target before it starts closing.
			if(transform.position.y >= m_target_y_value) {
				// Example: drop rate 2 with a joystick factor of 3 gives 2 × 1.75 = 3.5 units per
				// second downward.
				float y_velocity = -(m_current_claw.get_drop_rate() * get_rise_drop_speed_multiplier());
				transform.Translate(0.0f, y_velocity * Time.deltaTime, 0.0f); 
            }
            else {
				m_moving = MovementEnum.MOVE_WAITING_FOR_GRAB;
				m_current_claw.play_animation("close");
            }
			break;
		case MovementEnum.MOVE_RAISE:
			if(transform.position.y < m_target_y_value) {

                float y_velocity = m_current_claw.get_raise_rate() * get_rise_drop_speed_multiplier();
				
                // to make sure we don't drop our new position below the target we can only add what moves us to the target not past it
                if (y_velocity * Time.deltaTime + transform.position.y <= m_target_y_value) {
					transform.Translate(0.0f, y_velocity * Time.deltaTime, 0.0f);
                }
                else {
					// Example: at y 1.0 with target 1.2 and a 0.3 step, the claw moves exactly
					// 0.2, so the next frame takes the at-top branch.
					transform.Translate(0.0f, m_target_y_value - transform.position.y, 0.0f);
                }
            } else {
				if(m_ufo_tractor_beam_effect) {
					m_ufo_tractor_beam_effect.emit = false;
				}
				
				ItemBase held_item = m_current_claw.get_held_item();
				
				// Items not collected at the top stop the claw. After 0.5 s it heads for the
				// basket carrying the item.
				if(held_item && held_item.is_collected_at_top() == false) {
					m_moving = MovementEnum.MOVE_STOPPED;
					StartCoroutine(wait_for_return(0.5f));
				} else {
					
					// Skipped when a fall check already released the prize. Otherwise the item is
					// made redeemable and resolved at the top, with an effect intensity of 0.3 by
					// default and 0.5 for PRIZE1.
					if(held_item && m_current_claw.get_did_dropped_prize() == false) {
						held_item.set_can_be_redeemed(true);
						held_item.resolve_object();
						
						// get the FX manager
						FXManager fx_man = FXManager.get_instance();
						if(fx_man && m_played_fx_already == false)
						{
							float intensity = 0.3f;

							int id = held_item.get_item_identifier();
							
							switch (id)
							{
							case (int)ItemFactory.ItemType.COIN1:
								{
									intensity = 0.3f;
									break;
								}
								
							case (int)ItemFactory.ItemType.PRIZE1:
								{
									intensity = 0.5f;
									break;
								}
							}
							
							// position the FX at the held item
							fx_man.activate_fx(FXManager.FXTypes.FX_COIN_COLLECTED, held_item.transform.position, intensity, 0.0f, 0.0f);
						}
					}
					
					m_current_claw.play_animation("open");
					// The claw returns to free movement before CLAW_RETURNED fires, so listeners
					// see it idle.
					m_moving = MovementEnum.MOVE_NONE;
					
					activate_event(ClawEventEnum.CLAW_RETURNED);
				}
            }
			break;
		case MovementEnum.MOVE_WAITING_FOR_GRAB:
			// Nothing happens until the close animation finishes. Then the claw grabs and rises in
			// the same frame.
			if(m_current_claw.done_waiting_for_animation("close")) {

				m_played_fx_already = false;
				
				// get the FX manager
				FXManager fx_man = FXManager.get_instance();
				
				// create a coin
				if(m_current_claw && (m_current_claw.is_holding_something() == false)) {
					
					Spawner spawner = Spawner.get_instance();
					// The cast throws if the current game is not a GameClawz.
					GameClawz game_ref = (GameClawz)GameBase.get_instance();
					if(spawner && game_ref) {
						GameObject new_item = spawner.spawn_coin(game_ref.get_coin_value_from_index(0), false);
						ItemBase new_item_base = new_item.GetComponent<ItemBase>();
						if(new_item_base) {
							new_item_base.transform.position = m_current_claw.get_grab_position().position;
							new_item_base.transform.parent = m_object_container.transform;

							m_current_claw.attach_object(new_item_base);
							m_grab_accuracy = 0.0f;
							
							
							if(fx_man) {
								// position the FX just under the coin
								fx_man.activate_fx(FXManager.FXTypes.FX_COIN_COLLECTED, new_item_base.transform.position + Vector3.up * 0.02f, 0.75f, 0.0f, 0.0f);
								m_played_fx_already = true;
							}
						} else {
							// A spawned object without ItemBase is discarded, leaving the claw
							// empty.
							Destroy(new_item);
						}
					}
				}
				
				if(fx_man && m_current_claw) {
					ItemBase item_base = m_current_claw.get_held_item();
					if(item_base) {
						if(item_base.get_item_weight() == ItemBase.ItemWeight.HEAVY) {
							fx_man.activate_fx(FXManager.FXTypes.FX_HEAVY_PICKUP, m_current_claw.get_grab_position().position, 1.0f, 0.0f, 0.0f);
						} else if(item_base.get_item_weight() == ItemBase.ItemWeight.VERY_HEAVY) {
							fx_man.activate_fx(FXManager.FXTypes.FX_VERY_HEAVY_PICKUP, m_current_claw.get_grab_position().position, 1.0f, 0.0f, 0.0f);
						}
					}
				}
				
				// The claw starts rising before CLAW_GRABBED fires, so handlers already see
				// MOVE_RAISE.
				raise_claw();
				activate_event(ClawEventEnum.CLAW_GRABBED);
            }
            break;
		case MovementEnum.MOVE_WAITING_FOR_DROP:
			// Either open animation finishing returns the claw to free movement.
			if(m_current_claw.done_waiting_for_animation("open")
				|| m_current_claw.done_waiting_for_animation("open_full")) {
				m_moving = MovementEnum.MOVE_NONE;
			}
                break;
        default:
            {
                break;
            }
        }
		
		// fix mesh filter position
		if(m_ufo_mesh_filter) {
			m_ufo_mesh_filter.transform.position = new Vector3(m_current_claw.transform.position.x, UFO_MESH_FILTER_POSITION_Y, m_current_claw.transform.position.z);
		}
		
		// update the rope
		if(m_rope) {
			m_rope.update();
		}
	}
	
	// private functions
	private float get_rise_drop_speed_multiplier() {
		return Mathf.Min(m_joystick_speed_facter, c_rise_drop_speed_modifier_cap);
	}
	
	/// <summary>
	/// Each axis starts at the target itself. Only an axis where the target lies at lower
	/// coordinates is replaced by a clamped, speed-limited step. Example: claw x 2 and target x 0.5
	/// make distance.x negative, so x steps toward the target, while a target at higher z is
	/// reached in one frame.
	/// </summary>
	private void handle_move_to_basket() {
        ItemBase current_item = m_current_claw.get_held_item();
		
		// An emptied claw that is allowed to stop early ends the return here and fires
		// CLAW_RETURNED. The rest of this call still runs.
		if(m_can_stop_before_reaching_basket == true && current_item == null) {
			m_moving = MovementEnum.MOVE_NONE;
			activate_event(ClawEventEnum.CLAW_RETURNED);
		}
		
        Vector3 new_position;
        Vector3 distance = get_return_target_vector();

        // Within tolerance, MOVE_WAITING keeps update from moving the claw while the drop
        // coroutine waits 0.4 s.
        if (distance.sqrMagnitude <= BASKET_MOVE_TOLERANCE) {
			m_moving = MovementEnum.MOVE_WAITING;
			StartCoroutine(wait_to_drop_prize(0.4f));
		}
		else {
			
			new_position.x = transform.position.x + distance.x;
			new_position.z = transform.position.z + distance.z;

            new_position.y = transform.position.y;
			
			distance.Normalize();
			// Return speed is scaled by both the fast-claw factor and the joystick factor, then by
			// frame time.
			float speed = m_current_claw.get_return_speed() * m_fast_claw_facter * m_joystick_speed_facter * Time.deltaTime;
			
            if (distance.x < 0.0f)
            {
                new_position.x = Mathf.Clamp(transform.position.x + (distance.x * speed), m_near_left.position.x, m_far_right.position.x);
            }
            if (distance.z < 0.0f)
            {
                new_position.z = Mathf.Clamp(transform.position.z + (distance.z * speed), m_near_left.position.z, m_far_right.position.z);
            }
            transform.position = new_position;
        }
	}
	
	/// <summary>
	/// After the delay the prize is released and CLAW_RETURNED fires. MOVE_WAITING_FOR_DROP then
	/// holds the claw until an open animation completes.
	/// </summary>
	private IEnumerator wait_to_drop_prize(float time) {
		yield return new WaitForSeconds(time);

		m_current_claw.play_drop_prize(true);
		activate_event(ClawEventEnum.CLAW_RETURNED);

		SoundManager sound_mgr = SoundManager.get_instance();
		if(sound_mgr){
			sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
		}

		m_moving = MovementEnum.MOVE_WAITING_FOR_DROP;
	}
	
	/// <summary>
	/// Moves in a straight line at return speed without clamping to the movement bounds, keeping
	/// the current height.
	/// </summary>
	private void handle_move_to_spot() {
		Vector3 new_position;
		Vector3 distance = m_go_to_position - transform.position;

		// Zeroing y makes arrival depend only on the horizontal distance.
		distance.y = 0.0f;

        if (distance.sqrMagnitude <= BASKET_MOVE_TOLERANCE) {
			if(m_go_to_position_callback != null) {
				m_go_to_position_callback();
			} else {
				m_moving = MovementEnum.MOVE_NONE;
			}

			SoundManager sound_mgr = SoundManager.get_instance();
			if(sound_mgr){
				sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
			}
        } else {
			distance.Normalize();
			float speed = m_current_claw.get_return_speed() * m_fast_claw_facter * m_joystick_speed_facter * Time.deltaTime;
			
			new_position.y = transform.position.y;
			
			new_position.x = transform.position.x + distance.x * speed;
			new_position.z = transform.position.z + distance.z * speed;

            transform.position = new_position;
        }
	}
	
	private void handle_movement(Vector2 move_direction) {
		// Uses the same test as drop_claw, so the button is enabled exactly when a drop would
		// leave the basket area.
		set_grab_enabled(transform.position.x > m_over_basket.position.x || transform.position.z > m_over_basket.position.z );

        if (move_direction.sqrMagnitude > 0.0f)
        {
#region HandleMovement
            // Only the first frame of input counts as a move and starts the looping crane sound.
            if (m_moving == MovementEnum.MOVE_NONE)
            {
				m_moving = MovementEnum.MOVE_MOVING;
				m_times_moved_claw += 1;

				SoundManager snd_mgr = SoundManager.get_instance();
				if(snd_mgr) {
					snd_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
				}
			}
            Vector3 new_position;
            float moved = m_current_claw.get_move_speed() * m_fast_claw_facter * m_joystick_speed_facter * Time.deltaTime;
             new_position.y = transform.position.y;
            // The joystick's y axis drives world z.
            new_position.x = Mathf.Clamp(transform.position.x + move_direction.x * moved, m_near_left.position.x, m_far_right.position.x);
			new_position.z = Mathf.Clamp(transform.position.z + move_direction.y * moved, m_near_left.position.z, m_far_right.position.z);
			
            transform.position = new_position; 
#endregion
        }
		else if(m_moving == MovementEnum.MOVE_MOVING) {
			m_moving = MovementEnum.MOVE_NONE;
			
			SoundManager snd_mgr = SoundManager.get_instance();
			if(snd_mgr) {
				snd_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
			}
		}		
	}
	
	/// <summary>
	/// Ignored before init and for CLAW_SIZE. Registering the same callback twice makes it fire
	/// twice.
	/// </summary>
	public void register_claw_event_handler(ClawCallback cb, ClawEventEnum claw_event) {
		if(m_claw_dropped_events != null && claw_event != ClawEventEnum.CLAW_SIZE) {
			m_claw_dropped_events[(int)claw_event] += cb;
		}
	}
	
	public void unregister_claw_event_handler(ClawCallback cb, ClawEventEnum claw_event) {
		if(m_claw_dropped_events != null && claw_event != ClawEventEnum.CLAW_SIZE) {
			m_claw_dropped_events[(int)claw_event] -= cb;
		}
	}
	
	public void set_grab_allowed(bool can_grab) {
		m_can_grab = can_grab;
	}

	/// <summary>
	/// Accepted only from the free states. With grabs left and the claw outside the basket area, it
	/// spends one grab and starts the descent. Over the basket it counts the attempt. With no grabs
	/// it offers the shop or blinks the counter.
	/// </summary>
	public void drop_claw() {
		if(m_moving != MovementEnum.MOVE_MOVING && m_moving != MovementEnum.MOVE_NONE) {
			return;
		}
		
		SoundManager sound_mgr = SoundManager.get_instance();

		// Set before any check, so pickups are accepted even when this attempt does not drop.
		m_can_pickup = true;
		
		if(m_can_grab && m_player_ref) {
			if(m_player_ref.has_consumables()) {
                if (transform.position.x > m_over_basket.position.x || transform.position.z > m_over_basket.position.z) {
					if (transform.position.x < m_check_minus_one_zone.position.x || transform.position.z < m_check_minus_one_zone.position.z) {
						m_is_in_check_minus_one_zone = true;
					}
					
					m_player_ref.decrement_current_consumable(1);
		
					// should get this value from the drop_distance / drop_rate
					m_target_y_value = m_start_y_value - m_current_claw.get_drop_distance();
					m_moving = MovementEnum.MOVE_DOWN;
					
					set_grab_enabled(false);
					
					activate_event(ClawEventEnum.CLAW_LOWERING);

					// Only a successful drop resets the over-basket attempt count.
					m_number_of_grabs_over_basket = 0;
					m_times_grabbed += 1;

		            if (m_ufo_tractor_beam_effect)
		            {
		                m_ufo_tractor_beam_effect.emit = true;
		            }
					
					if(sound_mgr)
						sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_CLAW_DROP, false);
				} else {
					if(!m_displayed_grabbed_message) {
						// checks how many times the player has tried to grab while over the basket
						if((++m_number_of_grabs_over_basket) >= 3) {
							GameUIManager game_ui_man = GameUIManager.get_instance();
							if(game_ui_man) {
								game_ui_man.display_help_message(HelpTipItem.HelpItemTypes.CLOSE_TO_BASKET);
							}
							
							m_displayed_grabbed_message = true;
						}
					}

					if(sound_mgr) {					
						sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OUT_OF_GRABS, false);
					}
				}
			// player has no grabs display the no grabs message
			// and offer the player to buy grabs
			} else {
				if(sound_mgr) {					
					sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OUT_OF_GRABS, false);
				}
				
				GameUIManager game_ui_manager = GameUIManager.get_instance();
				// The shop opens only when the player can afford the cheapest grabs item.
				// Otherwise the counter blinks.
				if(m_cheapest_grabs_item_in_shop &&
					m_player_ref.get_current_bonus_currency() >= m_cheapest_grabs_item_in_shop.get_currency_cost()) {
					MessageManager.display_message_static(MessageManager.MessageTypes.MSG_OUT_OF_GRABS);
					
					if(game_ui_manager){
						game_ui_manager.BringIn("ShopPanelGrabs");
					}
				} else if(game_ui_manager) {
					game_ui_manager.blink_counter();
				}
			}
		}
	}
	
	private void reset_can_pickup() {
		m_is_in_check_minus_one_zone = false;
		m_can_pickup = false;
	}
	
	/// <summary>
	/// Rise checks reset instability from the grab accuracy and use the capped vertical multiplier.
	/// They run over every rising wait.
	/// </summary>
	private void raise_claw() {
		m_target_y_value = m_start_y_value;
		m_moving = MovementEnum.MOVE_RAISE;

        if (m_current_claw && m_current_claw.is_holding_something()) {
			// re-calculate waiting time for object falling
			m_current_claw.recalculate_rising_fall_check_waits();
            StartCoroutine(do_fall_check(m_current_claw.get_rising_fall_check_waits(), 0, true, true));
        }
	}
	
	/// <summary>
	/// With a positive delay it also waits out any pause before returning. A zero or negative delay
	/// returns immediately.
	/// </summary>
	private IEnumerator wait_for_return(float time) {
		if(time > 0.0f) {
			yield return new WaitForSeconds(time);
			
			while(m_moving == MovementEnum.MOVE_PAUSED) {
				yield return new WaitForFixedUpdate();
			}
		}
		
		return_to_basket(true);
	}
	
    /// <summary>
    /// When nothing is held, only the state changes. The early-stop flag and the crane sound are
    /// left as they were.
    /// </summary>
    public void return_to_basket(bool do_fall_checks)
    {
        m_moving = MovementEnum.MOVE_MOVING_TO_BASKET;

		if(m_current_claw && m_current_claw.is_holding_something())
        {
			// re-calculate waiting time for object falling
			m_current_claw.recalculate_return_fall_check_waits();
			
            if (do_fall_checks) {
                // A drop in the minus-one zone removes the last return wait.
                StartCoroutine(do_fall_check(m_current_claw.get_returning_fall_check_waits(), m_is_in_check_minus_one_zone ? 1 : 0, false, false));
            }

            m_can_stop_before_reaching_basket = do_fall_checks;
			
			SoundManager snd_mgr = SoundManager.get_instance();
			if(snd_mgr){
				snd_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
			}
        }
	}

	/// <summary>
	/// Only one fall check runs at a time. A check started while another is active exits
	/// immediately, so return checks are skipped if the rise checks are still running.
	/// </summary>
	private bool m_do_fall_check_lock = false;

	/// <summary>
	/// After each wait, a random roll is added to the total instability. While the total stays at
	/// or below 1 the item shakes; past 1, and once enough grabs have been made, it is dropped and
	/// the loop ends.
	/// </summary>
	private IEnumerator do_fall_check(float[] check_waits, int length_modifier, bool reset_instability, bool is_rise_or_drop) {
		if(m_do_fall_check_lock || !m_current_claw || check_waits == null)
		{
			yield break;
		}

		m_do_fall_check_lock = true;

        if (reset_instability)
        {
			// The rise starts from the grab accuracy, and the item is lowered by that much at
			// once.
			m_total_instability = m_grab_accuracy;
            if (m_current_claw.get_held_item())
            {
				StartCoroutine(dangle_object_coroutine());
                m_current_claw.lower_object(m_total_instability, true);
            }
        }

		int i = 0;
		// Example: four waits with a length_modifier of 1 run three checks.
		while (i < (check_waits.Length - length_modifier))
		{
			float t = 0.0f;
			while (t < check_waits[i]) {
				yield return new WaitForFixedUpdate();
				
				if (m_moving != MovementEnum.MOVE_PAUSED)
                {
					// Paused frames do not advance the timer. A multiplier of 1.5 finishes a 0.3 s
					// wait in 0.2 s of unpaused time.
					t += Time.fixedDeltaTime * (is_rise_or_drop ? get_rise_drop_speed_multiplier() : m_joystick_speed_facter);
                }
			}

			// Example: instability factor 0.2, random value 0.5, both modifiers 1 and an item
			// weight of 1.5 add 0.15.
			float random_roll = m_current_claw.get_instability_factor() * Random.Range(0.0f, 1.0f) * m_bonus_drop_modifier * m_premium_drop_modifier;
			
			if(m_current_claw.get_held_item())
			{
				random_roll *= m_item_weights[(int)m_current_claw.get_held_item().get_item_weight()];
			}

			m_total_instability += random_roll;

			// A total above 1 while grabs are still within the undroppable count neither shakes
			// nor drops, and the loop continues.
			if (m_total_instability <= 1.0f)
			{
				// see if we max out our instability
				m_current_claw.lower_object(random_roll, false);
				activate_event(ClawEventEnum.CLAW_ITEM_SHAKE);
			}
			else if (m_times_grabbed > m_number_of_undroppable_grabs) // if we let go of a coin don't tell the game we let go of a prize
			{
				// if we dropped the prize then we want to go off the screen
				m_current_claw.play_drop_prize(false);
				
				// During the return, MOVE_CANNOT_GRAB freezes the claw until allow_movement runs
				// one second after the drop. During the rise the raise state continues.
				if (reset_instability == false)
				{
					m_moving = MovementEnum.MOVE_CANNOT_GRAB;
				}

				activate_event(ClawEventEnum.CLAW_DROPPED_ITEM);

				SoundManager sound_mgr = SoundManager.get_instance();
				if(sound_mgr){
					sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
				}

                break;
            }
			
			++i;
		}

		m_do_fall_check_lock = false;
	}
	
	public void set_bonus_modifier(float multiplier) {
		m_bonus_drop_modifier = multiplier;
	}
	
	public void set_premium_modifier(float multiplier) {
		m_premium_drop_modifier = multiplier;
	}
	
	public float get_total_instability() {
		return m_total_instability;
	}
	
	private void set_grab_enabled(bool enabled) {
		m_grab_button.gameObject.active = true;
		m_grab_button.controlIsEnabled = enabled;
	}
	
	/// <summary>
	/// Example: extent 0.1 and item radius 0.05 give r ≈ 0.1914 and r² ≈ 0.0366. A magnitude
	/// squared of 0.01 with an accuracy factor of 1 yields about 0.273. Without a collider the
	/// previous accuracy is kept.
	/// </summary>
	public void set_grab_accuracy(float magnitude_squared, float item_radius) {
		if(m_current_claw.collider) {
			float r = m_sqrt_2 * m_current_claw.collider.bounds.extents.x + item_radius;
			r *= r;
			
			// calculate grab accuracy
			m_grab_accuracy = magnitude_squared / ( m_current_claw.get_accuracy_factor() * r);
		}
	}
	
	/// <summary>
	/// Enables pickup, sets the starting instability directly and closes the claw, without going
	/// through drop_claw.
	/// </summary>
	public void set_force_grab(float val) {
		m_can_pickup = true;
		m_grab_accuracy = val;
		m_current_claw.play_animation( "close" );
	}
	
	/// <summary>
	/// Falls back to the manager's own position when no claw or grab point exists.
	/// </summary>
	public Vector3 get_grab_position() {
		if(m_current_claw && m_current_claw.get_grab_position()) {
			return m_current_claw.get_grab_position().position;
		}
		
		return transform.position;
	}
	
	public Transform get_claw_parent_transform() {
		return m_claw_parent;
	}
	
	public Vector3 get_return_target_vector() {
		Vector3 return_target_vector = Vector3.Lerp(m_over_basket.position, m_near_left.position, LERP_FACTOR_FROM_OVER_TO_NEAR) - transform.position;
		return_target_vector.y = 0.0f;
		
		return return_target_vector;
	}
	
	/// <summary>
	/// Positive while the claw is below its resting height.
	/// </summary>
	public float get_rise_distance() {
		float rise_distance = m_start_y_value - transform.position.y;
		return rise_distance;
	}

	public PrizeClaw get_current_prize_claw() {
		return m_current_claw;
	}
	
	// component callback
	public bool can_activate_power() {
		// Powers may activate only while the claw is idle or freely moving.
		return m_moving == MovementEnum.MOVE_MOVING || m_moving == MovementEnum.MOVE_NONE;
	}
	
	// utility functions
	private void activate_event(ClawEventEnum event_type) {
		if(m_claw_dropped_events != null && m_claw_dropped_events[(int)event_type] != null) {
			m_claw_dropped_events[(int)event_type]();
		}
		
	}
	
	/// <summary>
	/// Accepts only while m_can_pickup is true. With reset_target_y, the target becomes 0.1 below
	/// the current height, so a descent in progress stops soon after. Returns true before the
	/// delayed parenting happens.
	/// </summary>
	public bool register_held_item(ItemBase item, bool reset_target_y) {
		if(m_can_pickup){

			if(reset_target_y) {
				m_target_y_value = transform.position.y - 0.1f;
			}
			
			StartCoroutine(wait_for_attach(item));

			return true;
		}

		return false;
	}
	
	// coroutine waiting for object to settle before attaching it to the claw
	private IEnumerator wait_for_attach(ItemBase item){
		// The item may be destroyed during the wait, so it is checked before parenting.
		yield return new WaitForSeconds(m_how_long_to_wait_for_attach);
		if(item){
			item.transform.parent = m_object_container.transform;
		}
	}

	public float get_how_long_to_wait_for_attach(){
		return m_how_long_to_wait_for_attach;
	}
	
	/// <summary>
	/// Each new direction is flipped if it points within 90 degrees of the previous one, so swings
	/// alternate sides. The held-item check happens only between swings, and the tilt is cleared
	/// when the item is gone.
	/// </summary>
	private IEnumerator dangle_object_coroutine() {
		Vector2 last_forward = Vector2.right;

		while(m_current_claw.get_held_item())
		{
			Vector2 rand = Random.insideUnitCircle;
			if(Vector2.Dot(rand, last_forward) > 0.0f)
			{
				rand = -rand;
			}
			last_forward = rand;

			Quaternion start_rotation = m_object_container.transform.localRotation;
			
			// rand.y tilts about x and -rand.x about z, each by at most 30 degrees.
			Quaternion final_rotation = Quaternion.Euler(rand.y * c_max_angle_of_rotation, 0.0f, -rand.x * c_max_angle_of_rotation);

			float time = 0.0f;
			while(time <= 1.0f)
			{
				m_object_container.transform.localRotation = Quaternion.Slerp(start_rotation, final_rotation, time);

				yield return new WaitForFixedUpdate();

				time += Time.fixedDeltaTime * (m_total_instability * 0.75f + c_number_of_seconds_per_shake) / c_number_of_seconds_per_shake;
			}
		}

		m_object_container.transform.localRotation = Quaternion.identity;		
	}
	
	/// <summary>
	/// Pausing an idle claw, or pausing twice, leaves the saved state untouched.
	/// </summary>
	public void pause_movement() {
		if(m_paused_movement == MovementEnum.MOVE_NONE && m_moving != MovementEnum.MOVE_NONE) {
			m_paused_movement = m_moving;
			m_moving = MovementEnum.MOVE_PAUSED;
			
			SoundManager sound_mgr = SoundManager.get_instance();
			if(sound_mgr){
				sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
			}
		}
    }
	
	/// <summary>
	/// Schedules allow_movement one second later. Every child of the container is handed to the
	/// spawner with physics enabled, so it falls freely.
	/// </summary>
	private void drop_possibly_held_items() {
		Invoke("allow_movement", 1.0f);
		
		if(m_object_container && m_object_container.transform.GetChildCount() > 0)
		{
			// Backwards by index: each item re-parented leaves the container's child list.
			for(int i = m_object_container.transform.GetChildCount() - 1; i >= 0; --i)
			{
				Transform t = m_object_container.transform.GetChild(i);
				Spawner spawner = Spawner.get_instance();
				if(spawner)
				{
					t.gameObject.transform.parent = spawner.transform;
				}
				
				t.gameObject.rigidbody.isKinematic = false;
				
				// reset the held item's scale
				ItemBase ib = t.GetComponent<ItemBase>();
				if(ib)
				{
					ib.reset_scale();
				}
			}
		}
	}
	
	/// <summary>
	/// When paused with MOVE_CANNOT_GRAB saved, the claw becomes MOVE_NONE and pause_movement then
	/// ignores it, so it ends unpaused. Any other saved state is restored and paused again.
	/// </summary>
	private void allow_movement() {
		if(m_moving == MovementEnum.MOVE_CANNOT_GRAB) {
			m_moving = MovementEnum.MOVE_NONE;
		} else if(m_moving == MovementEnum.MOVE_PAUSED){
			unpause_movement();
			
			if(m_moving == MovementEnum.MOVE_CANNOT_GRAB) {
				m_moving = MovementEnum.MOVE_NONE;
			}
			
            pause_movement();
		}
	}
	
	public void unpause_movement() {
		if(m_moving == MovementEnum.MOVE_PAUSED) {
			m_moving = m_paused_movement;
			m_paused_movement = MovementEnum.MOVE_NONE;
		}
	}
	
	public void set_fast_claw_factor(float factor) {
		m_fast_claw_facter = factor;
	}

	public void set_joystick_speed_factor(float factor) {
		m_joystick_speed_facter = factor;
	}

	public bool has_grabbed_this_game() {
		return m_times_grabbed != m_start_times_grabbed;
	}
	
	public bool has_grabbed_once() {
		return m_times_grabbed > 0;
	}

	public bool has_moved_this_game() {
		return m_times_moved_claw != m_start_times_moved;
	}
	
	public bool has_moved_once() {
		return m_times_moved_claw > 0;
	}
	
	public void set_grabbed_once() {
		++m_times_grabbed;
	}
	
	public void set_moved_once() {
		++m_times_moved_claw;
	}
	
	/// <summary>
	/// Stops the crane sound before heading for the spot. The callback, or a reset to MOVE_NONE,
	/// runs on arrival.
	/// </summary>
	public void go_to_position(Vector3 position, ClawCallback callback) {
		SoundManager sound_mgr = SoundManager.get_instance();
		if(sound_mgr){
			sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
		}

		m_go_to_position_callback = callback;
		m_go_to_position = position;
		m_moving = MovementEnum.MOVE_MOVING_TO_SPOT;
	}
	
	/// <summary>
	/// The claw index is stored per scene, while the counters and the help flag are shared across
	/// scenes.
	/// </summary>
	public void save_instance_data(int scene) {
		PlayerPrefs.SetInt("PrizeClawManager::scene_" + scene + "::current_claw", m_current_claw_idx);
		PlayerPrefs.SetInt("PrizeClawManager::times_moved", m_times_moved_claw);
		PlayerPrefs.SetInt("PrizeClawManager::times_grabbed", m_times_grabbed);
		PlayerPrefs.SetInt("PrizeClawManager::grabbed_msg", m_displayed_grabbed_message == true? 1 : 0);
	}
	
	public void load_instance_data(int scene) {
		// The currently active index is the default when nothing is stored. The loaded index then
		// goes through toggle_claw.
		int toggle_index = PlayerPrefs.GetInt("PrizeClawManager::scene_" + scene + "::current_claw", m_current_claw_idx);
		m_times_moved_claw = PlayerPrefs.GetInt("PrizeClawManager::times_moved", 0);
		m_times_grabbed = PlayerPrefs.GetInt("PrizeClawManager::times_grabbed", 0);
		m_displayed_grabbed_message = PlayerPrefs.GetInt("PrizeClawManager::grabbed_msg", 0) != 0;
		
		// These baselines let has_moved_this_game and has_grabbed_this_game detect activity since
		// this load.
		m_start_times_moved = m_times_moved_claw;
		m_start_times_grabbed = m_times_grabbed;
		
		toggle_claw(toggle_index);
	}
	
	/// <summary>
	/// Persisted, so the close-to-basket tip is shown at most once across sessions.
	/// </summary>
	private bool m_displayed_grabbed_message = false;
	private int m_number_of_grabs_over_basket = 0;
    /// <summary>
    /// Accumulated by do_fall_check. It also speeds up the dangle swings and is exposed through
    /// get_total_instability.
    /// </summary>
    private float m_total_instability = 0.0f;
}
