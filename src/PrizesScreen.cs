/*
 * Builds and runs a scrolling prize screen. init finds the scroll list and hooks its drag input.
 * It then calls add_collection_set once for each set from CollectionSetManager, and each call
 * clones that set's prize arrangement into a list item and adds a panel, a title, trade and locked
 * buttons, a tier readout, a trade-in icon and per-prize count texts. Handlers registered on each
 * set and prize keep those visuals current afterwards. update, which the owner must call itself
 * because Unity only calls Update, toggles the back button, arrows, puzzle count and which trade
 * button shows. Coroutines animate scrolling, arrow blinking and button pulsing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Display prizes based on user's Collection Set progress
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class PrizesScreen : MonoBehaviour
{
	/// <summary>
	/// Scroll position (0..1) at which the first collection set is in view. show_collection_set
	/// adds m_delta_collection_scroll_position per set index, so index 2 gives 0.246922 +
	/// 2*0.12096979 = 0.48886158.
	/// </summary>
	float m_first_collection_visible_scroll_position = 0.246922f;
	float m_delta_collection_scroll_position = 0.12096979f;
	/// <summary>
	/// Cleared while show_first_collection_and_show_tool_tips runs. It gates drag-to-main in
	/// on_input and the back button and arrows in update.
	/// </summary>
	bool m_can_go_back_to_main = true;
	/// <summary>
	/// Viewport heights per second. on_input multiplies it by Time.deltaTime, so with a 0.02 s
	/// frame an upward drag must exceed 0.04 of the viewport in that frame.
	/// </summary>
	const float DRAG_SPEED_THRESHOLD_FOR_SWITCHING = 2f;
	const float SET_BACKGROUND_WIDTH = 1.3f;
	const float SET_BACKGROUND_HEIGHT = 4.3f;
	/// <summary>
	/// Only show_puzzle clears this and only setCanJump sets it again; canJump reports it.
	/// </summary>
	bool m_CanJump = true; //indicates if player can jump to prize screen by dragging
	
	[SerializeField]
	Camera m_gui_camera;
    [SerializeField]
    TextMesh m_prize_count_text_prefab;
	[SerializeField]
	float m_prize_item_y_spacing = 0.18f;
	/// <summary>
	/// Local offsets and rotation for the extras placed inside each collection set's list item.
	/// </summary>
	static readonly Vector3 TITLE_LOCAL_POSITION = new Vector3( -0.135f, -0.5f, 0 );
	static readonly Vector3 TRADE_BTN_LOCAL_POSITION = new Vector3( -0.09285319f, 0.4816481f, -0.001f );
	static readonly Vector3 TRADE_IN_ICON_LOCAL_POSITION = new Vector3( 0.098f, 0.4816481f, 0.0f );
	static readonly Vector3 TIER_COUNT_LOCAL_POSITION = new Vector3( -0.11f, 0.11f, 0 );
    /// <summary>
    /// Position of the first prize's count text; each later prize moves up by
    /// m_prize_item_y_spacing on y.
    /// </summary>
    static readonly Vector3 PRIZE_COUNT_BASE_OFFSET = new Vector3(0.149f, -0.439f, 0f);
    /// <summary>
    /// Components (0, 0, sin 45°, cos 45°) make a 90 degree turn about z, shared by every title,
    /// button, icon and count text placed in an item.
    /// </summary>
    static readonly Quaternion TEXT_LOCAL_ROTATION = new Quaternion( 0, 0, 0.7071068f, 0.7071067f );
    [SerializeField]
    TextMesh m_tier_count_text_prefab;
    /// <summary>
    /// Found in init under the scroll list; update writes the puzzle completion count into it.
    /// </summary>
    TextMesh m_times_puzzle_completed_text_mesh;
	
	// UI Panel References
    [SerializeField]
    UIPanel m_main_panel;
    [SerializeField]
    SpriteRoot m_collection_set_panel_sprite;
    [SerializeField]
    UIBtnChangePanel m_trade_button_prefab;
    [SerializeField]
    UIBtnChangePanel m_trade_button_locked_prefab;
    [SerializeField]
    UIPanelManager m_sell_collection_confirmation_panel_mgr;
    [SerializeField]
    UIPanel m_sell_collection_confirmation_panel;
    [SerializeField]
    UIButton m_sell_collection_confirm_btn;
    [SerializeField]
    TextMesh m_sell_collection_confirm_text;
    [SerializeField]
    SpriteRoot m_unfilled_tier_marker_prefab;
    [SerializeField]
    SpriteRoot m_filled_tier_marker_prefab;
    [SerializeField]
    SpriteRoot m_max_tier_text_prefab;
	[SerializeField]
	GameObject m_puzzle_title = null;
	[SerializeField]
	float m_puzzle_title_stay_time;
	[SerializeField]
	GameObject[] m_arrows = null;
	[SerializeField]
	int m_num_blink_times;
	[SerializeField]
	float m_arrow_blink_time;
	[SerializeField]
	float m_arrow_blink_fade_time;
	[SerializeField]
	float m_arrow_blink_period;
	[SerializeField]
	float m_arrow_wait_to_return;
	[SerializeField]
	float m_back_button_appears_scroll_position;
	[SerializeField]
	GameObject m_back_button = null;
	
	private PuzzleManager m_puzzle_manager = null;
	private GameUIManager m_game_ui_manager = null;
	private UIPanel m_panel;
	private UIScrollList m_scroll_list;	
    /// <summary>
    /// These per-set arrays are sized to the set count in init and filled by add_collection_set at
    /// set_idx, so the slot order matches the CollectionSetManager order.
    /// </summary>
    private UIBtnChangePanel[] m_trade_in_collection_buttons;
	private UIBtnChangePanel[] m_trade_in_collection_locked_buttons;
	private TextMesh[] m_trade_in_bonus_values;
	/// <summary>
	/// Filled in parallel by add_collection_set, so the nth rotation is the starting local rotation
	/// of the nth transform.
	/// </summary>
	private LinkedList<Transform> m_item_transforms;
	private LinkedList<Quaternion> m_item_initial_rotations;
	private bool m_pulsating_current_trade_button = false;
	/// <summary>
	/// Each trade button's scale right after instantiation; the pulse coroutine scales between this
	/// and c_pulse_max_size times it.
	/// </summary>
	private Vector3[] m_pulsating_base_scale;
	const float c_pulse_max_size = 1.1f;
	[SerializeField]
	private float[] m_scroll_locations;
	/// <summary>
	/// Set by set_show_collection_set. It serves as the scroll target index and as an index into
	/// the per-set arrays when pulsing, so pulsing needs a valid set index.
	/// </summary>
	private int m_index_of_collection_set_to_show;
	
	/// <summary>
	/// Must run before update, on_input or any show/pulse method, because those read the references
	/// and arrays set here. A missing reference only logs, and execution carries on.
	/// </summary>
	public void init( GameUIManager guipm, PuzzleManager puzzle_manager )
	{
		// check to make sure hooked up properly
		if ( m_gui_camera == null ) Debug.LogError( "GUI camera not set up yet" );
		m_game_ui_manager = guipm;
		if ( m_game_ui_manager == null ) Debug.LogError("Panel Manager does not exist!" );
		m_panel = GetComponent<UIPanel>();
		if ( m_panel == null ) Debug.LogError( "Panel is not set up in PrizesScreen yet!" );
		m_scroll_list = GetComponentInChildren<UIScrollList>();
		if ( m_scroll_list == null ) Debug.LogError( "Scroll list is not set up in a child of " + gameObject.name + " yet!" );
		if ( m_main_panel == null ) Debug.LogError( "Main panel reference not hooked up in prizes screen!" );
		if ( m_collection_set_panel_sprite == null ) Debug.LogError( "Collection set panel sprite reference not hooked up in prizes screen!" );
		if ( m_sell_collection_confirmation_panel_mgr == null ) Debug.LogWarning( "Sell collection panel manager not hooked up in prizes screen" );
		if ( m_sell_collection_confirmation_panel == null ) Debug.LogWarning( "Sell collection panel not hooked up in prizes screen" );
		
		m_puzzle_manager = puzzle_manager;
		m_scroll_list.gameObject.SetActiveRecursively( true ); // hack for off-screen text, must do because num pieces data is in text mesh
		// Searches grandchildren of the scroll list for a name containing "puzzle". break leaves
		// only the inner loop, so if several items match, the last item scanned wins.
		foreach ( Transform t in m_scroll_list.transform )
		{
			foreach ( Transform t2 in t )
			{
				if ( t2.name.ToLower().Contains( "puzzle" ) )
				{
					m_times_puzzle_completed_text_mesh = t2.gameObject.GetComponentInChildren<TextMesh>();
					break;
				}
			}
		}
        // The list goes back to inactive once the lookup is done.
        m_scroll_list.gameObject.SetActiveRecursively( false );
        // Drags over the list reach on_input, which can switch back to the main panel.
        m_scroll_list.AddInputDelegate( on_input );
		
        m_item_transforms = new LinkedList<Transform>();
        m_item_initial_rotations = new LinkedList<Quaternion>();
        
        // One list item per set, built in array order so that i becomes set_idx for the per-set
        // arrays.
        CollectionSet[] sets = CollectionSetManager.get_instance().get_collection_sets();
        m_trade_in_collection_buttons = new UIBtnChangePanel[sets.Length];
        m_pulsating_base_scale = new Vector3[sets.Length];
        m_trade_in_collection_locked_buttons = new UIBtnChangePanel[sets.Length];
        m_trade_in_bonus_values = new TextMesh[sets.Length];
        for ( int i = 0; i < sets.Length; i++ )
        {
            add_collection_set( sets[i], i );
        }
		
		// Returning to the main panel ends any trade-button pulse by clearing its flag.
		m_game_ui_manager.register_panel_change_delegate( stop_pulsating_current_trade_button, GameUIManager.PanelChange.PANEL_MAIN );
	}
	
	/// <summary>
	/// Polled refresh. Nearly everything is re-derived on each call, so calling it more often only
	/// costs time.
	/// </summary>
	public void update()
	{
		if ( m_back_button )
		{
			// The back button shows only when going back is allowed and the list has scrolled to
			// at least m_back_button_appears_scroll_position.
			m_back_button.SetActiveRecursively( m_can_go_back_to_main && m_scroll_list.ScrollPosition >= m_back_button_appears_scroll_position );
		}
		if ( m_arrows != null )
		{
			foreach ( GameObject go in m_arrows )
			{
				go.SetActiveRecursively( m_can_go_back_to_main );
			}	
		}
		if ( m_puzzle_manager && m_times_puzzle_completed_text_mesh )
		{
			// A count of zero or less shows blank text instead of "0".
			if ( m_puzzle_manager.get_times_puzzle_completed()  <= 0 )
			{
				m_times_puzzle_completed_text_mesh.text = string.Empty;
			}
			else
			{
			    m_times_puzzle_completed_text_mesh.text = m_puzzle_manager.get_times_puzzle_completed().ToString();
			}
		}
		
        CollectionSetManager manager = CollectionSetManager.get_instance();
		if ( manager != null )
		{
	        CollectionSet[] sets = manager.get_collection_sets();
	        if ( sets != null )
	        {
	            // Bounded by both lengths, so sets beyond the arrays built in init get no refresh.
	            for ( int i = 0; i < sets.Length && i < m_trade_in_collection_buttons.Length; i++ )
	            {
	                UIBtnChangePanel trade_in_button = m_trade_in_collection_buttons[i];
					UIBtnChangePanel trade_in_button_locked = m_trade_in_collection_locked_buttons[i];
	                TextMesh bonus_value = m_trade_in_bonus_values[i];
					if ( bonus_value )
					{
						if ( sets[i].get_associated_bonus() )
						{
							// Reads the bonus text from the set's current trade-in level on every
							// call, so it follows level changes even if the icon's TextMesh was
							// swapped.
							bonus_value.text = sets[i].get_associated_bonus().get_trade_in_text( sets[i].current_trade_in_level() );
						}
					}
	                if ( trade_in_button && trade_in_button_locked )
	                {
	                    // A set with tier above 0 shows the tradable button; otherwise it shows
	                    // the locked one. Nothing changes unless both buttons exist.
	                    if ( sets[i].current_tier() > 0 )
	                    {
	                        trade_in_button.gameObject.active = true;
							trade_in_button_locked.gameObject.active = false;
	                    }
	                    else
	                    {
	                        trade_in_button.gameObject.active = false;
							trade_in_button_locked.gameObject.active = true;
	                    }
	                }
	            }
	        }
		}
	}
	
	/// <summary>
	/// Hides the trade confirmation panel; on_input calls it before bringing in the main panel.
	/// </summary>
	public void on_dismiss()
	{
		m_sell_collection_confirmation_panel_mgr.Dismiss();
	}

	/// <summary>
	/// Only DRAG events matter here; other pointer events pass through untouched.
	/// </summary>
	public void on_input( ref POINTER_INFO ptr )
	{
		switch( ptr.evt )
		{
			case POINTER_INFO.INPUT_EVENT.DRAG:
			{
				if ( m_can_go_back_to_main )
				{
	                // see if user has been scrolling up
					Vector3 delta = ( m_gui_camera.ScreenToViewportPoint( ptr.inputDelta ) -
	                                  m_gui_camera.ScreenToViewportPoint( Vector3.zero ) );
	                if ( delta.y > DRAG_SPEED_THRESHOLD_FOR_SWITCHING*Time.deltaTime )
	                {
						on_dismiss();
	                    m_game_ui_manager.BringIn( m_main_panel );
	                }
				}
				break;
			}
		}
	}

    /// <summary>
    /// Builds one list item for a set. It also registers trade-in level, rank and prize-count
    /// handlers that close over this item's objects, so later changes update the same visuals.
    /// </summary>
    public void add_collection_set( CollectionSet collection_set, int set_idx )
    {
        // one UI item will have a reference to both
        GameObject uilic_game_obj = new GameObject( "CollectionSetUI" + collection_set.get_identifier() );
        UIListItemContainer uilic = uilic_game_obj.AddComponent<UIListItemContainer>();
        // The item joins the list first; children are laid out by SetList and UpdateCollider only
        // after all are added.
        m_scroll_list.AddItem( uilic );

        // make children
        Transform copy_of_collection_set_transform = collection_set.get_prize_screen_arrangement_copy();
        // Captured before MakeChild so it can be written back once the clone is parented.
        Vector3 original_scale = copy_of_collection_set_transform.localScale;
        uilic.MakeChild( copy_of_collection_set_transform.gameObject );
        copy_of_collection_set_transform.localScale = original_scale; // scale is set to 0 for setting active recursively/invisible
        copy_of_collection_set_transform.localRotation = Quaternion.identity;
        copy_of_collection_set_transform.localPosition = Vector3.zero;
        foreach ( Transform prize_transform in copy_of_collection_set_transform )
        {
            // Each direct child of the arrangement is recorded with its rotation in the same
            // order.
            m_item_transforms.AddLast( prize_transform );
            m_item_initial_rotations.AddLast( prize_transform.localRotation );
        }

        // add prize count displays and attach them to the prize models
        int prize_idx = 0;
        // Enumerating the set yields its prizes; prize_idx picks each count text's vertical slot.
        foreach ( Prize prize in collection_set )
        {
            add_prize_into_collection_set( prize, collection_set, uilic, prize_idx );
            prize_idx++;
        }

        // add panel for collection set
        SpriteRoot panel = Instantiate( m_collection_set_panel_sprite ) as SpriteRoot;
        uilic.MakeChild( panel.gameObject );
        panel.transform.localRotation = Quaternion.identity;
        panel.transform.localPosition = Vector3.zero;
        panel.gameObject.layer = 8; // HACK
        // With the rank texture disabled, panel children whose names contain "level" are
        // destroyed.
        if ( !collection_set.m_enable_rank_texture )
        {
            foreach ( Transform t in panel.gameObject.transform )
            {
                if ( t.name.ToLower().Contains( "level" ) )
                {
                    GameObject.Destroy( t.gameObject );
                }
            }
        }

        // collection set title
        SpriteBase title = collection_set.get_title_sprite_copy();
        uilic.MakeChild( title.gameObject );
        title.transform.localRotation = TEXT_LOCAL_ROTATION;
        title.transform.localPosition = TITLE_LOCAL_POSITION;
        title.gameObject.layer = 8; // HACK

        // trade-in collection button
        UIBtnChangePanel trade_in_button = Instantiate( m_trade_button_prefab ) as UIBtnChangePanel;
        trade_in_button.changeType = UIBtnChangePanel.ChangeType.SHOW;
        trade_in_button.panelManager = m_sell_collection_confirmation_panel_mgr;
        trade_in_button.panel = m_sell_collection_confirmation_panel.name;
        trade_in_button.AddInputDelegate( ( ref POINTER_INFO ptr ) =>
        {
            switch( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.DRAG:
                    m_scroll_list.OnInput( ptr );
                    break;
                case POINTER_INFO.INPUT_EVENT.TAP:
                    {
		                // The level is range-checked with MathHelper.within against the
		                // description count before that description is read; otherwise only a
		                // warning is logged.
		                if ( MathHelper.within( collection_set.current_trade_in_level(), 0, collection_set.get_associated_bonus().get_custom_description().Length ) )
						{
							m_sell_collection_confirm_text.text = "Trade in " + collection_set.get_display_name() + "\n" + collection_set.get_associated_bonus().get_custom_description( collection_set.current_trade_in_level() ) + "?";
						}
						else
						{
							Debug.LogWarning( "could not set text " + collection_set.current_trade_in_level() + "/" + collection_set.get_associated_bonus().get_custom_description().Length );
						}
						// SetInputDelegate rather than AddInputDelegate, so each tap installs this
						// set's trade_in_tier handler on the shared confirm button for the set
						// last tapped.
						m_sell_collection_confirm_btn.SetInputDelegate( ( ref POINTER_INFO ptr2 ) => 
						{
							switch( ptr2.evt )
							{
								case POINTER_INFO.INPUT_EVENT.TAP:
								{								
									collection_set.trade_in_tier();
								}
								break;
							}
						} );
					}
                    break;
            }
        } );
        uilic.MakeChild( trade_in_button.gameObject );
        trade_in_button.transform.localRotation = TEXT_LOCAL_ROTATION;
        trade_in_button.transform.localPosition = TRADE_BTN_LOCAL_POSITION;
        trade_in_button.gameObject.layer = 8; // HACK

		// Opens the same confirmation panel as the trade button, but its tap writes a "Can't trade
		// in" message and hides the confirm button.
		UIBtnChangePanel trade_in_button_locked = Instantiate( m_trade_button_locked_prefab ) as UIBtnChangePanel;
		trade_in_button_locked.changeType = UIBtnChangePanel.ChangeType.SHOW;
		trade_in_button_locked.panelManager = m_sell_collection_confirmation_panel_mgr;
		trade_in_button_locked.panel = m_sell_collection_confirmation_panel.name;
		trade_in_button_locked.AddInputDelegate( ( ref POINTER_INFO ptr ) =>
        {
            switch( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.DRAG:
                    m_scroll_list.OnInput( ptr );
                    break;
                case POINTER_INFO.INPUT_EVENT.TAP:
                {
		            if ( MathHelper.within( collection_set.current_trade_in_level(), 0, collection_set.get_associated_bonus().get_custom_description().Length ) )
					{
						m_sell_collection_confirm_text.text = "Can't trade in " + collection_set.get_display_name() + "\n" + collection_set.get_associated_bonus().get_custom_description()[ collection_set.current_trade_in_level() ] + ".";
					}
					else
					{
						Debug.LogWarning( "could not set text " + collection_set.current_trade_in_level() + "/" + collection_set.get_associated_bonus().get_custom_description().Length );
					}
					m_sell_collection_confirm_btn.gameObject.SetActiveRecursively( false );
				}
	            break; 
            }
        } );
        uilic.MakeChild( trade_in_button_locked.gameObject );
        trade_in_button_locked.transform.localRotation = TEXT_LOCAL_ROTATION;
        trade_in_button_locked.transform.localPosition = TRADE_BTN_LOCAL_POSITION;
        trade_in_button_locked.gameObject.layer = 8; // HACK

        // Stored at set_idx so update can switch between the tradable and locked button for this
        // set.
        m_trade_in_collection_buttons[set_idx] = trade_in_button;
		m_trade_in_collection_locked_buttons[set_idx] = trade_in_button_locked;
        m_pulsating_base_scale[set_idx] = trade_in_button.gameObject.transform.localScale;

        // add tier readouts and trade-in icon, display best tier value
        int current_level = collection_set.current_trade_in_level();
		// The highest level index, one less than the level count. With a count of 4 this is 3:
		// level 1 reads "1/3" and level 3 shows the max-tier sprite.
		int max_trade_in_level = ( collection_set.get_max_trade_in_level() - 1 );
		TextMesh level_display = Array.Find( panel.GetComponentsInChildren<TextMesh>(), delegate( TextMesh element) { return element.name.ToLower().Contains( "leveltext" ); } );
		// With one level or none, the readout is left as it is.
		if ( max_trade_in_level > 0 )
		{
			if ( current_level >= max_trade_in_level )
			{
		     	SpriteBase max_level_text = Instantiate( m_max_tier_text_prefab ) as SpriteBase;
		        uilic.MakeChild( max_level_text.gameObject );
		        max_level_text.transform.localRotation = TEXT_LOCAL_ROTATION;
		        max_level_text.transform.localPosition = TIER_COUNT_LOCAL_POSITION;
		        // At max tier, the panel's ForceDeactivate child is marked stay_disabled and
		        // switched off. This line needs such a component on the panel.
		        ForceDeactivate fda = panel.GetComponentInChildren<ForceDeactivate>();
		        fda.stay_disabled = true;
		        fda.gameObject.active = false;
				if ( level_display )
				{
                	level_display.text = string.Empty;
				}
			}
		    else if ( level_display )
		    {
		        level_display.text = current_level + "/" + max_trade_in_level;
		    }
		}
		// Icon for the current level. Its TextMesh is kept in m_trade_in_bonus_values so update
		// can refresh the bonus text.
		SpriteBase trade_in_icon = collection_set.get_trade_in_icon_copy( current_level );
		if ( trade_in_icon )
		{
	        uilic.MakeChild( trade_in_icon.gameObject );
	        trade_in_icon.transform.localRotation = TEXT_LOCAL_ROTATION;
	        trade_in_icon.transform.localPosition = TRADE_IN_ICON_LOCAL_POSITION;
	        trade_in_icon.gameObject.layer = 8; //HACK
			TextMesh bonus_value = trade_in_icon.GetComponentInChildren<TextMesh>();
			if ( bonus_value )
			{
				m_trade_in_bonus_values[ set_idx ] = bonus_value;
				BonusItem trade_in_bonus = collection_set.get_associated_bonus();
				if ( trade_in_bonus )
				{
					bonus_value.text = trade_in_bonus.get_trade_in_text( collection_set.current_trade_in_level() );
				}
			}
		}
		else
		{
			Debug.LogWarning( "could not find trade-in icon for " + collection_set );
		}
		
        // add delegate for when trade in level changes
        collection_set.register_trade_in_level_changed_handler( delegate( int new_level )
        {
			SoundManager sm = SoundManager.get_instance();
			if ( sm )
			{
				sm.play_sound( SoundItem.SoundEnum.SOUND_TRADE_IN_COLLECTION, false );	
			}
			if ( collection_set.get_max_trade_in_level() > 1 )
			{
		        if ( ( new_level + 1 ) >= collection_set.get_max_trade_in_level() )
		        {
		            ForceDeactivate fda = panel.GetComponentInChildren<ForceDeactivate>();
		            fda.stay_disabled = true;
		            fda.gameObject.active = false;
					if ( level_display )
					{
						level_display.text = string.Empty;
					}
		            SpriteBase max_level_text = Instantiate( m_max_tier_text_prefab ) as SpriteBase;
		            uilic.MakeChild( max_level_text.gameObject );
		            max_level_text.transform.localRotation = TEXT_LOCAL_ROTATION;
		            max_level_text.transform.localPosition = TIER_COUNT_LOCAL_POSITION;
					GameUIManager gui_mgr = GameUIManager.get_instance();
					if ( gui_mgr )
					{
						gui_mgr.pulsate_text( max_level_text.transform, m_pulsate_tier_text_data_set );
					}
		        }
		        else
		        {
					GameUIManager gui_mgr = GameUIManager.get_instance();
					if ( level_display && gui_mgr ) // this could be null when in final tier
					{
	                	gui_mgr.pulsate_text( level_display.transform, m_pulsate_tier_text_data_set );
		           	 	level_display.text = new_level + "/" + max_trade_in_level;
					}
				}
            }
			// The icon is replaced only when a different object comes back. The old one is removed
			// and destroyed, and the captured trade_in_icon is reassigned so the next change
			// compares against the newest icon.
			SpriteBase new_trade_in_icon = collection_set.get_trade_in_icon_copy( new_level );
			if ( new_trade_in_icon && new_trade_in_icon != trade_in_icon )
			{
				uilic.RemoveChild( trade_in_icon.gameObject );
				GameObject.Destroy( trade_in_icon.gameObject );
				trade_in_icon = new_trade_in_icon;
				if ( trade_in_icon )
				{
        			uilic.MakeChild( trade_in_icon.gameObject );
			        trade_in_icon.transform.localRotation = TEXT_LOCAL_ROTATION;
			        trade_in_icon.transform.localPosition = TRADE_IN_ICON_LOCAL_POSITION;
			        trade_in_icon.gameObject.layer = 8; //HACK
					// The new icon's TextMesh replaces the stored slot, so update writes bonus
					// text into the visible icon.
					m_trade_in_bonus_values[ set_idx ] = trade_in_icon.GetComponentInChildren<TextMesh>();
				}
			}
        } );
		
        // set rank texture
        TextMesh rank_display = Array.Find( panel.GetComponentsInChildren<TextMesh>(), delegate( TextMesh element) { return element.name.ToLower().Contains( "rank" ); } );
        if ( rank_display )
        {
            rank_display.text = collection_set.get_trade_in_rank_display_string();
        }
        collection_set.register_trade_in_rank_changed_handler( delegate( int new_rank_index, int new_rank_level, int new_rank_max )
        {
            if ( rank_display )
            { 
                rank_display.text = collection_set.get_trade_in_rank_display_string();
            }
        } );

        // align items and update collider so it can be clicked and dragged
        uilic.SetList( m_scroll_list );
        uilic.UpdateCollider();
    }

    /// <summary>
    /// Count text for one prize, e.g. prize_idx 2 with spacing 0.18 lands at (0.149, -0.439 + 0.36
    /// = -0.079). Three collected copies read "x3".
    /// </summary>
    private void add_prize_into_collection_set( Prize prize, CollectionSet collection_set, UIListItemContainer uilic, int prize_idx )
    {
        // create text mesh for showing number of copies of prize
        TextMesh prize_count_text = Instantiate( m_prize_count_text_prefab ) as TextMesh;
        prize_count_text.text = ( "x" + prize.get_num_collected() );
        // have delegate handler for setting prize number
        prize.register_num_collected_changed_handler( delegate( int new_count )
        {
            prize_count_text.text = ( "x" + new_count );
        } );
        // parent text mesh to uilic
        uilic.MakeChild( prize_count_text.gameObject );
        prize_count_text.transform.localRotation = TEXT_LOCAL_ROTATION;
        prize_count_text.transform.localPosition = ( PRIZE_COUNT_BASE_OFFSET + prize_idx*new Vector3( 0, m_prize_item_y_spacing, 0 ) );
        prize_count_text.gameObject.layer = 8; // HACK
    }
    
	/// <summary>
	/// Brings the panel in if needed and jumps instantly to the top of the list. It also disables
	/// drag jumping until setCanJump restores it.
	/// </summary>
	public void show_puzzle()
	{
		if ( m_game_ui_manager.CurrentPanel != m_panel )
		{
			m_game_ui_manager.BringIn( m_panel );
		}
		m_CanJump = false;
		m_scroll_list.ScrollListTo( 0.0f );
	}
	
	/// <summary>
	/// Blocks drag-to-main while it scrolls to the first set over 1 second. It then shows a help
	/// tip and re-allows going back after 0.15 s. If a lerped scroll is already running, that call
	/// exits at once and the tip appears without scrolling.
	/// </summary>
	public IEnumerator show_first_collection_and_show_tool_tips()
	{
		if ( m_game_ui_manager.CurrentPanel != m_panel )
		{
			m_game_ui_manager.BringIn( m_panel );
		}
		m_can_go_back_to_main = false;
		yield return StartCoroutine( scroll_to_position_lerped( 1.0f, m_first_collection_visible_scroll_position ) );
        // show message telling collection set to spend tokens to naviate to it
        GameUIManager gui_mgr = GameUIManager.get_instance();
		if ( gui_mgr )
		{
			gui_mgr.display_help_message( HelpTipItem.HelpItemTypes.NAVIGATE_PRIZE_SCREEN, 0.1f );
		}
		yield return new WaitForSeconds( 0.15f );
  		m_can_go_back_to_main = true;
	}
	
	public void show_how_to_get_to_this_screen_tool_tip()
	{
		// Unity cannot start a coroutine on an inactive GameObject, so the object is activated
		// first.
		gameObject.active = true;
		StartCoroutine( show_how_to_get_to_this_screen_tool_tip_coroutine() );
	}
	
	/// <summary>
	/// Waits for the main panel to become active before showing the tip; without a GameUIManager it
	/// does nothing.
	/// </summary>
	public IEnumerator show_how_to_get_to_this_screen_tool_tip_coroutine()
	{
        GameUIManager gui_mgr = GameUIManager.get_instance();
		if ( gui_mgr != null )
		{
			yield return StartCoroutine( gui_mgr.wait_until_main_panel_is_active() );
			gui_mgr.display_help_message( HelpTipItem.HelpItemTypes.HOW_TO_GET_TO_PRIZE_SCREEN );
		}
	}
	
	public void set_show_collection_set( int set_idx )
	{
		m_index_of_collection_set_to_show = set_idx;
	}
	
	/// <summary>
	/// The scroll happens at once; the tip follows after m_show_tip_wait_time seconds.
	/// </summary>
	public void show_collection_set_and_then_show_tip()
	{
		show_collection_set();
       	 StartCoroutine( wait_and_show_tip_coroutine() );
	}

	public void show_collection_set()
	{
		if ( m_game_ui_manager.CurrentPanel != m_panel )
		{
			m_game_ui_manager.BringIn( m_panel );
		}
		// Scrolls instantly, with Mathf.Clamp01 keeping large set indices at the end of the list.
		m_scroll_list.ScrollListTo( ( Mathf.Clamp01( m_first_collection_visible_scroll_position + ( m_index_of_collection_set_to_show *  m_delta_collection_scroll_position ) ) ) );
	}
	
	float m_show_tip_wait_time = 1.0f;
	IEnumerator wait_and_show_tip_coroutine()
	{
		yield return new WaitForSeconds( m_show_tip_wait_time );
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if ( gui_mgr )
		{
			gui_mgr.display_help_message( HelpTipItem.HelpItemTypes.SPEND_FIRST_PRIZE_LINE_TIP );
		}
		else
		{
			Debug.LogWarning( "tried to display help for spending a prize line but could not get GameUIManager reference" );
		}
	}

	public bool is_active_screen()
	{
		return ( m_game_ui_manager.CurrentPanel == m_panel );
	}	
	
	public void on_bring_in()
	{
		on_bring_in( false );
	}
	
	// once this screen is brought in, this handles drawing arrows etc.
	public void on_bring_in( bool start_with_no_visuals )
	{
		// The confirmation panel is dismissed without transition before the screen shows.
		m_sell_collection_confirmation_panel_mgr.DismissImmediate();
		UIPanelManager.SetLayerRecursively( m_sell_collection_confirmation_panel.gameObject, 9 );
		gameObject.active = true;
		StartCoroutine( do_temporary_visuals_coroutine( start_with_no_visuals ) );
	}
	
	/// <summary>
	/// Runs while this panel stays current and times itself with realtimeSinceStartup, so time
	/// scale does not affect it. Each m_arrow_wait_to_return cycle begins with m_num_blink_times
	/// blinks. For example, with period 1, blink time 0.6 and fade 0.2, arrows fade in over 0–0.2
	/// s, hold from 0.2 to 0.4 s, fade out from 0.4 to 0.6 s and hide until the next period.
	/// </summary>
	IEnumerator do_temporary_visuals_coroutine( bool start_with_no_visuals )
	{
		float begin_time_stamp = Time.realtimeSinceStartup;
		float total_time_for_all_blinks = ( m_num_blink_times*m_arrow_blink_period );
		float time_since_began = 0f;
		float blinks_phase = 0f;
		float blink_phase = 0;	
		if ( start_with_no_visuals )
		{
			// Backdating the start by the whole blink window puts the first cycle past its blinks
			// (when the cycle is longer than that window) and brings the title's hide time closer.
			begin_time_stamp -= total_time_for_all_blinks;
		}
		
		m_puzzle_title.active = true;
		foreach ( GameObject go in m_arrows )
		{
      		if ( go == null ) { Debug.LogWarning( "unassigned arrow reference" ); continue; }
			go.SetActiveRecursively( true );
		}
		while ( is_active_screen() )
		{
			yield return new WaitForEndOfFrame();
			time_since_began = ( Time.realtimeSinceStartup - begin_time_stamp );
			blinks_phase = ( time_since_began % m_arrow_wait_to_return );
			if ( time_since_began > m_puzzle_title_stay_time )
			{
				m_puzzle_title.active = false;
			}

			blink_phase = ( blinks_phase % m_arrow_blink_period );
			
			if ( blinks_phase < total_time_for_all_blinks && blink_phase < m_arrow_blink_time )
			{
				foreach ( GameObject go in m_arrows )
				{
					go.SetActiveRecursively( true );
				}
				if ( blink_phase < m_arrow_blink_fade_time )
				{
					// The fade-in alpha climbs from 0 to 0.5.
					Color alpha = new Color( 0.5f, 0.5f, 0.5f, ( ( blink_phase / m_arrow_blink_fade_time ) * 0.5f ) );
					foreach ( GameObject go in m_arrows )
					{
						go.renderer.material.color = alpha;
					}
				}
				else if ( blink_phase >= ( m_arrow_blink_time - m_arrow_blink_fade_time ) )
				{
					Color alpha = new Color( 0.5f, 0.5f, 0.5f, ( ( ( m_arrow_blink_time - blink_phase ) / m_arrow_blink_fade_time ) * 0.5f ) );
					foreach ( GameObject go in m_arrows )
					{
						go.renderer.material.color = alpha;
					}
				}
				else
				{
					foreach ( GameObject go in m_arrows )
					{
						// Color.gray has alpha 1, so the hold phase is more opaque than the 0.5
						// peak of the ramps.
						go.renderer.material.color = Color.gray;
					}
				}
			}
			else
			{
				foreach ( GameObject go in m_arrows )
				{
					go.SetActiveRecursively( false );
				}
			}
			
		}
	}
	
	private bool m_scroll_to_position_lerped_locked = false;
	/// <summary>
	/// Moves ScrollPosition from where it is now to scroll_to_pos over amount_of_time seconds of
	/// scaled Time.time, then sets the exact target. Scrolling 0 to 0.25 over 1 s is at 0.125 after
	/// 0.5 s. The lock flag makes a second call exit at once while one is running.
	/// </summary>
	IEnumerator scroll_to_position_lerped( float amount_of_time, float scroll_to_pos )
	{
		if ( m_scroll_to_position_lerped_locked )
		{
			Debug.LogWarning( "attempting to call locked coroutine scroll_to_position_lerped" );
			yield break;
		}
		m_scroll_to_position_lerped_locked = true;
		float start_pos = m_scroll_list.ScrollPosition;
		float end_timestamp = Time.time + amount_of_time;
		float t;
		while ( Time.time < end_timestamp )
		{
			t = 1.0f - Mathf.Clamp01( ( end_timestamp - Time.time ) / amount_of_time );
			m_scroll_list.ScrollPosition = Mathf.Lerp( start_pos, scroll_to_pos, t );
			yield return new WaitForEndOfFrame();
		}
		m_scroll_to_position_lerped_locked = false;
		m_scroll_list.ScrollPosition = scroll_to_pos;
	}
	
	// Leaving the screen stops a running scroll before it unlocks, so the lock is freed here.
	void OnDisable()
	{
		m_scroll_to_position_lerped_locked = false;
	}
	
	public UIPanel get_prizes_panel()
	{
		return m_panel;
	}
	
	/// <summary>
	/// Picks the stop after the last location at or below the current position. Locations [0, 0.3,
	/// 0.6] at 0.35 give 0.6, and at 0.7 the last entry is skipped, so 0.6 stays. Below every
	/// location the target stays 0.
	/// </summary>
	public void move_list_down()
	{
		float new_pos = 0;
		for ( int i = 0; i < m_scroll_locations.Length; i++ )
		{
			if ( m_scroll_list.ScrollPosition >= m_scroll_locations[i] )
			{
				if ( i >= ( m_scroll_locations.Length - 1 ) )
				{
					continue;
				}
				new_pos = m_scroll_locations[i+1];
			}
		}
		StartCoroutine( scroll_to_position_lerped( 0.5f, new_pos ) );
	}

	public bool canJump()
	{
		return m_CanJump;
	}
	
	public void setCanJump( bool tact )
	{
		m_CanJump = tact;
	}
	
	/// <summary>
	/// Started by name, so StopCoroutine with the same string can end it as well as clearing the
	/// flag.
	/// </summary>
	public void pulstate_current_trade_button()
	{
		m_pulsating_current_trade_button = true;
		StartCoroutine( "pulsate_current_trade_button_coroutine" );
	}
	public void stop_pulsating_current_trade_button()
	{
		m_pulsating_current_trade_button = false;
	}
	/// <summary>
	/// Each half-pulse steps t by fixedDeltaTime / 0.4; a 0.02 step means 20 fixed updates per
	/// half. After the flag clears, the current swing finishes and the base scale is restored.
	/// </summary>
	IEnumerator pulsate_current_trade_button_coroutine()
	{
		if ( m_pulsating_current_trade_button )
		{
			float m_scale_over_time_duration = 0.4f;
			GameObject p_btn = m_trade_in_collection_buttons[ m_index_of_collection_set_to_show ].gameObject;
			p_btn.transform.localScale = m_pulsating_base_scale[ m_index_of_collection_set_to_show ];
			while ( m_pulsating_current_trade_button )
			{
		     	for ( float t = 0; t < 1.0f; t += Time.fixedDeltaTime / m_scale_over_time_duration )
				{
					yield return new WaitForFixedUpdate();
	            	p_btn.transform.localScale = Vector3.Lerp( m_pulsating_base_scale[ m_index_of_collection_set_to_show ], m_pulsating_base_scale[ m_index_of_collection_set_to_show ]*c_pulse_max_size, t );
				}
		     	for ( float t = 0; t < 1.0f; t += Time.fixedDeltaTime / m_scale_over_time_duration )
				{
					yield return new WaitForFixedUpdate();
	            	p_btn.transform.localScale = Vector3.Lerp( m_pulsating_base_scale[ m_index_of_collection_set_to_show ]*c_pulse_max_size, m_pulsating_base_scale[ m_index_of_collection_set_to_show ], t );
				}
			}
			p_btn.transform.localScale = m_pulsating_base_scale[ m_index_of_collection_set_to_show ];
		}
	}
	
	/// <summary>
	/// One shared settings object passed to pulsate_text for every tier readout and max-tier
	/// sprite.
	/// </summary>
	private GameUIManager.PulsatingTextCoroutineDataSet m_pulsate_tier_text_data_set = new GameUIManager.PulsatingTextCoroutineDataSet();
}
