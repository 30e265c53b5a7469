using UnityEngine;
using System.Collections;

/// <summary>
/// Handle loading any of the scenes
/// </summary>
public class MainMenu : MonoBehaviour
{
	private const int m_number_of_scenes = 2;
	private const int m_buffer_hours = 12;
	
    [SerializeField]
    private bool UNLOCK_SCENE_TWO_CHEAT = false;

	[SerializeField]
	private string m_loading_scene;

	[SerializeField]
	private string m_scene_one;
	[SerializeField]
	private string m_scene_two;

	[SerializeField]
	private int m_total_puzzle_pieces_M1 = 18;
	[SerializeField]
	private TextMesh m_total_puzzle_pieces_M1_text;
    [SerializeField]
	private TextMesh m_total_puzzle_pieces_M1_XMAS_text;

	[SerializeField]
	private UIProgressBar m_progress_bar_halloween;
	[SerializeField]
    private TextMesh m_progress_bar_halloween_text;
    [SerializeField]
	private UIProgressBar m_progress_bar_christmas;
	[SerializeField]
    private TextMesh m_progress_bar_christmas_text;
	[SerializeField]
	private TextMesh m_level_text_mesh_one;

	[SerializeField]
	private int m_total_puzzle_pieces_M2 = 18;
	[SerializeField]
	private TextMesh m_total_puzzle_pieces_M2_text;
	[SerializeField]
	private UIProgressBar m_progress_bar_two;
	[SerializeField]
	private TextMesh m_progress_bar_harvest_text;
	[SerializeField]
	private TextMesh m_level_text_mesh_two;

	[SerializeField]
	private GameObject m_machine_two_button = null;
	[SerializeField]
	private GameObject m_machine_two_lock_button = null;

	private bool m_scene_two_unlocked = true;

	[SerializeField]
	private UIPanelManager m_panel_manager;
	[SerializeField]
	private WelcomeScreen m_welcome_screen;

	[SerializeField]
	private DailyBonusManager m_daily_bonus_manager;

	[SerializeField]
	private GameObject m_tapjoy_prefab;
	[SerializeField]
	private GameObject m_flurry_prefab;
	[SerializeField]
	private GameObject m_iab_prefab;
	[SerializeField]
	private GameObject m_crosspromo_prefab;

	[SerializeField]
	private string m_unlockable_machine_app_id = string.Empty;
	
	[SerializeField]
	private GameObject m_animated_obj_to_play_randomly = null;
	
	[SerializeField]
	private GameObject m_animated_obj_to_play_randomly_2 = null;
	[SerializeField]
	private float maxRandomTimeRangeForAnimation = 3.0f;

	[SerializeField]
	private GameObject scene01UiContentsParent = null;
	[SerializeField]
    private GameObject scene02UiContentsParent = null;
	[SerializeField]
	private GameObject scene01Icon = null;
	[SerializeField]
	private GameObject scene02Icon = null;
	[SerializeField]
    private Vector3 m_selected_icon_scale;
    
    private GameObject m_admob = null;
    
    private float m_time_to_pulse = 2.0f;
    
    public void UpdateLockedImages()
	{
		// The unlocked button is only toggled while the machine two panel is showing, which stops
		// SetActiveRecursively from bringing it back inside the hidden panel. The lock button is
		// always toggled, and the two are set to opposite states.
		if ((m_machine_two_button) && scene02UiContentsParent.active)
            m_machine_two_button.SetActiveRecursively(m_scene_two_unlocked);
        
        if (m_machine_two_lock_button)
            m_machine_two_lock_button.SetActiveRecursively(!m_scene_two_unlocked);
	}

	// Use this for initialization
	public void Start() 
	{		
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;
		
		// get saved data for if machine two is unlocked or not
		int worth = PlayerPrefs.GetInt("machine_two_unlocked", 0);
		
		
		// convert to a bool
		// this is so if we save more kinds of saved data, we don't have to create an abundance of bools
		m_scene_two_unlocked = (worth == 1);

		// check to see if the player has collected enough full levels to unlock the second machine
		if ((m_scene_two_unlocked == false) && (PlayerPrefs.GetInt("scene0::level", 1) >= 50))
		{
			// yippee!
			PlayerPrefs.SetInt("machine_two_unlocked", 1);
			// The unlock is saved before the flag is set, so later launches skip the level-50
			// check.
			m_scene_two_unlocked = true;
		}
        
        // This inspector flag unlocks the machine for the current session only and never writes to
        // PlayerPrefs.
        if (UNLOCK_SCENE_TWO_CHEAT)
        {
            Debug.LogWarning("UNLOCKED SCENE TWO CHEAT ENABLED!!!");
            m_scene_two_unlocked = true;
        }
		
		// daily log-on bonus: only on a later day of a streak
		int days_in_a_row;
		if (process_logon_update(out days_in_a_row))
		{
			m_daily_bonus_manager.init(days_in_a_row);
			m_daily_bonus_manager.give_daily_bonus(m_scene_two_unlocked);
		}
		
		// welcome screen initialization
		// Just passes a bool as to whether it is the first time someone is seeing it, so it should be shortly visible than normal
		if (m_welcome_screen)
		{
			// The flag passed in is true once the saved unlock value is nonzero. It is read before
			// the level check above saves 1, so a player who unlocks by level during this launch
			// is still treated as a first viewing.
			m_welcome_screen.init(!(worth == 0));
		}
		
		// intro screen is just the same as welcome screen if it isn't their first time
		int coming_from_machine = PlayerPrefs.GetInt("Main::coming_from_machine", 0);
		// A zero here means the menu was not entered from a machine scene, so the welcome panel
		// slides in. The key is cleared right after so that only one return from a machine skips
		// the welcome.
		if (coming_from_machine == 0)
		{
			if (m_panel_manager)
				m_panel_manager.BringIn("Welcome Screen");
		}
		
		PlayerPrefs.SetInt("Main::coming_from_machine", 0);
		
		set_up_progress_bars();
		scene01Icon.transform.localScale = m_selected_icon_scale;
		
		m_admob = GameObject.Find(GameUIManager.ADS_OBJECT_NAME);
		if(m_admob)
		{
			m_admob.SendMessage("hide_banner", true);
		}
		
		
		GameObject go = GameObject.Find("TapjoyAndroidManager");
		if(!go)
		{
			go = (GameObject)(Instantiate(m_tapjoy_prefab));
		}
		
		GameObject go2 = GameObject.Find("Flurry(Clone)");
		if(!go2)
		{
			go2 = (GameObject)(Instantiate(m_flurry_prefab));
		}
		
		GameObject go3 = GameObject.Find("IABAndroidManager");
		if(!go3)
		{
			go3 = (GameObject)(Instantiate(m_iab_prefab));
		}
		
		
		GameObject go4 = GameObject.Find("CrossPromoManager");
		if(!go4)
		{
			go4 = (GameObject)(Instantiate(m_crosspromo_prefab));
		}
		
		scene01Icon.transform.localScale = m_selected_icon_scale;
		
		StartCoroutine(play_animation_at_random_time(m_animated_obj_to_play_randomly, maxRandomTimeRangeForAnimation));
		StartCoroutine(play_animation_at_random_time(m_animated_obj_to_play_randomly_2, maxRandomTimeRangeForAnimation));
		
		scene01Icon.transform.localScale = m_selected_icon_scale;
	}

	public void create_banner_sendmessage()
	{
		if(m_admob)
		{
			m_admob.SendMessage("create_banner");
		}
	}

	public void hide_banner_sendmessage()
	{
		if(m_admob)
		{
			m_admob.SendMessage("hide_banner", true);
		}
	}

	public void set_up_progress_bars()
	{
		// update the text tot eh level text mesh
		if (m_level_text_mesh_one)
		{
			// get the level # and update the level text
			int new_level = PlayerPrefs.GetInt("scene0::level", 1);
			m_level_text_mesh_one.text = "" + new_level;
		}
		
		if (m_level_text_mesh_two)
		{
			// get the level # and update the level text
			int level = PlayerPrefs.GetInt("scene1::level", 0);
			m_level_text_mesh_two.text = "" + level;
		}

		// update the text for the puzzle piece totals
		if (m_total_puzzle_pieces_M1_text && m_total_puzzle_pieces_M2_text)
		{
			m_total_puzzle_pieces_M1_text.text = m_total_puzzle_pieces_M1.ToString();
            if (m_total_puzzle_pieces_M1_XMAS_text)
                m_total_puzzle_pieces_M1_XMAS_text.text = m_total_puzzle_pieces_M1.ToString();
			m_total_puzzle_pieces_M2_text.text = m_total_puzzle_pieces_M2.ToString();
		}
		else
		{
			Debug.LogError(this + ": m_total_puzzle_pieces_M1_text or m_total_puzzle_pieces_M2_text not hooked up");
		}

		if (m_progress_bar_halloween)
		{
            if (m_total_puzzle_pieces_M1 > 0)
            {
                int pieces = PlayerPrefs.GetInt("scene_0::puzzle_pieces_collected", 0);
          		// A value of 0 pieces gives 0 and 9 of 18 gives 0.5. The result is not clamped, so
          		// a count above the total pushes it past 1. The check for a positive total above
          		// prevents division by zero.
          		m_progress_bar_halloween.Value = ((float)pieces) / ((float)m_total_puzzle_pieces_M1);
          
    			// update the text for the machine one progress bar
    			if (m_progress_bar_halloween_text)
    			{
    				m_progress_bar_halloween_text.text = pieces + "/" + m_total_puzzle_pieces_M1;
    			}
    			else
    			{
    				Debug.LogWarning("Progress bar text not set for " + m_progress_bar_halloween.gameObject);
                }
            }
		}
		
		if (m_progress_bar_christmas)
		{
            if (m_total_puzzle_pieces_M1 > 0)
            {
                // The Christmas bar reads a separate key but shares machine one's total piece
                // count.
                int pieces = PlayerPrefs.GetInt("scene_0::puzzle_pieces_collected1", 0);
            	m_progress_bar_christmas.Value = ((float)pieces) / ((float)m_total_puzzle_pieces_M1);
          
    			// update the text for the machine one progress bar
    			if (m_progress_bar_christmas_text)
    			{
    				m_progress_bar_christmas_text.text = pieces + "/" + m_total_puzzle_pieces_M1;
    			}
    			else
    			{
    				Debug.LogWarning("Progress bar text not set for " + m_progress_bar_christmas.gameObject);
                }
            }
		}

		if (m_progress_bar_two)
		{
            if (m_total_puzzle_pieces_M2 > 0)
            {
    			// update value of the machine two progress bar
    			int pieces = PlayerPrefs.GetInt("scene_1::puzzle_pieces_collected", 0);
                m_progress_bar_two.Value = ((float)pieces) / ((float)m_total_puzzle_pieces_M2);
              
    			// update the text for the machine two progress bar
    			if (m_progress_bar_harvest_text)
    			{
    				m_progress_bar_harvest_text.text = pieces + "/" + m_total_puzzle_pieces_M2;
    			}
    			else
    			{
    				Debug.LogWarning("Progress bar text not set for " + m_progress_bar_two.gameObject);
                }
            }
		}
	}

	// called from the button
	public void load_scene_one()
	{
		if(m_admob)
		{
			m_admob.SendMessage("hide_banner", false);
		}
		
		set_scene_to_load(m_scene_one);
		load_loading_screen();
	}

	// called from the button
	public void load_scene_two()
	{
		// is the scene unlocked?
		if (m_scene_two_unlocked)
		{
			if(m_admob)
			{
				m_admob.SendMessage("hide_banner", false);
			}
			
			set_scene_to_load(m_scene_two);
			load_loading_screen();
		}
		else
		{
			// prompt the user, purchase required
			if (m_panel_manager)
				m_panel_manager.BringIn("LockedMessage");
		}
	}

	// called from the button
	public void buy_coins()
	{
		Debug.Log("Buy coins here");
	}
	
	public void try_purchase_second_machine()
	{
		IABAndroidManager instance = IABAndroidManager.instance;
		
		// When billing is unavailable nothing happens and no panel is shown.
		if(instance.is_billing_available())
		{
			IABAndroid.purchaseProduct(m_unlockable_machine_app_id);
		}
	}
	
	/// <summary>
	/// Only the second machine and remove-ads ids do anything. Any other id is ignored. The id must
	/// not be null.
	/// </summary>
	public void purchase_complete(string item_id)
	{
		if (item_id.Equals(ShopScreen.s_second_machine))
		{
			// unlock machine #2
			unlock_machine();
		}
		else if (item_id.Equals(ShopScreen.s_remove_ads))
		{
			PlayerPrefs.SetInt("ADS_DISABLED_PURCHASED", 1);
		}
	}
	
	public void purchase_failed()
	{
		if (m_panel_manager)
			m_panel_manager.Dismiss();
	}
	
	public void unlock_machine()
	{
		PlayerPrefs.SetInt("machine_two_unlocked", 1);
		m_scene_two_unlocked = true;
		
		// hide lock image, bring back previous button
		UpdateLockedImages();
		
		if (m_panel_manager)
			m_panel_manager.Dismiss();
	}

	void set_scene_to_load(string scene)
	{
		if(m_admob)
		{
			m_admob.SendMessage("hide_banner", true);
		}
		
		// The loading scene reads this key to find which scene to load next, so it has to be
		// written before the loading scene starts.
		PlayerPrefs.SetString("LoadingScreen::SceneToLoad", scene);
	}

	void load_loading_screen()
	{
		Application.LoadLevelAsync(m_loading_scene);
	}
	
	
	public bool process_logon_update(out int days_in_a_row)
	{
		// This handles calculating the daily log on bonus. This is app specific.

		// calculate the time until midnight tomorrow
		TimeHelper.TimeStruct ts = new TimeHelper.TimeStruct();
		TimeHelper.TimeStruct ts_midnight = TimeHelper.get_midnight_tomorrow();
		// The out parameter has to be set on every return path, so it starts at 0 and keeps that
		// value whenever the method returns false.
		days_in_a_row = 0;
		
		// check to see how much time has passed since and player last played the game and the next midnight
		ts.top_half = PlayerPrefs.GetInt("midnight_top", 0);
		ts.bottom_half = PlayerPrefs.GetInt("midnight_bot", 0);

		// if these are 0 this is the players first time
		if (ts.bottom_half == 0 && ts.top_half == 0)
		{
			// save the next expected midnight in the player prefs
			PlayerPrefs.SetInt("midnight_top", ts_midnight.top_half);
			PlayerPrefs.SetInt("midnight_bot", ts_midnight.bottom_half);

			// init the days in a row to 0
			PlayerPrefs.SetInt("days_in_a_row", 0);
			
			return false;
		}
		else  // not the players first time
		{	
			// convert loaded value to seconds
			int elapsed_seconds = TimeHelper.get_time_difference_in_seconds(ts);
			
			// A streak continues only when the stored midnight is at most 36 hours behind now.
			// Example: stored midnight 00:00, next launch 20:00 the same day gives 72000 seconds,
			// well under 129600, so the count goes up by one. A negative difference means that
			// midnight has not arrived yet, and the call returns false without saving anything.
			if (elapsed_seconds >= 0 && elapsed_seconds <= MathHelper.hours_to_seconds(24 + 12))
			{
				// increment days in a row and save the days in a row
				days_in_a_row = PlayerPrefs.GetInt("days_in_a_row", 0) + 1;

				// not more than 36 hours, give the daily bonus and save the new time
				PlayerPrefs.SetInt("midnight_top", ts_midnight.top_half);
				PlayerPrefs.SetInt("midnight_bot", ts_midnight.bottom_half);
				PlayerPrefs.SetInt("days_in_a_row", days_in_a_row);

				return true;
			}
			else 
			{
				// did they play more than 12 hours late?
				if (elapsed_seconds > MathHelper.hours_to_seconds(12))
				{
					// 12 hours, reset the days in a row count
					PlayerPrefs.SetInt("midnight_top", ts_midnight.top_half);
					PlayerPrefs.SetInt("midnight_bot", ts_midnight.bottom_half);
					PlayerPrefs.SetInt("days_in_a_row", 0);
				}
						
				return false;
			}
		}	
	}
	
	// pulse play button
	private IEnumerator pulse_play_button(GameObject button)
	{
		// Each grow or shrink pass takes about m_time_to_pulse seconds. With 2 seconds the step is
		// fixedDeltaTime/2, for example 0.01 per fixed step at 0.02, which is about 100 steps.
		float inverse_multiplayer = 1.0f / m_time_to_pulse;
		Vector3 start_scale = button.transform.localScale;
		Vector3 end_scale = start_scale * 1.25f;

		// keep pulsing as long as this object exists
		while (gameObject)
		{
			// grow over time
			for (float t = 0.0f; t < 1.0f; t += Time.fixedDeltaTime * inverse_multiplayer)
			{
				// lerp makes it look a bit more consistent
				button.transform.localScale = Vector3.Lerp(start_scale, end_scale, t);

				yield return new WaitForFixedUpdate();
			}

			// shrink over time
			for (float t = 0.0f; t < 1.0f; t += Time.fixedDeltaTime * inverse_multiplayer)
			{
				// lerp makes it look a bit more consistent
				button.transform.localScale = Vector3.Lerp(end_scale, start_scale, t);

				yield return new WaitForFixedUpdate();
			}
		}
	}
	
	public void quit_game()
	{
		Application.Quit();
	}
	
	public void ask_to_quit()
	{
		if (m_panel_manager)
		{
			// The same back action toggles the quit prompt: it dismisses the prompt when it is
			// already the current panel and shows it otherwise.
			if (m_panel_manager.CurrentPanel && m_panel_manager.CurrentPanel.ToString().Contains("QuitGameMessage"))
			{
				m_panel_manager.Dismiss();
			}
			else
			{
				m_panel_manager.BringIn("QuitGameMessage");
			}
		}
		else
		{
			Debug.Log("Could not find panel manager.");
		}
	}
	
	// this plays an animation every X seconds (randomly selected between 0 and the "maxRandomTimeRange")
	IEnumerator play_animation_at_random_time(GameObject go, float maxRandomTimeRange)
	{
		// A range of zero or below would make Random.Range return only 0 and play the animation
		// every frame, so such a value falls back to 3 seconds.
		if (maxRandomTimeRange <= 0.0f)
		{
			Debug.Log("maxRandomTimeRange is <= 0.0f. Setting to 3.0f");
			maxRandomTimeRange = 3.0f;  
		}
		
		PackedSprite ps = null;
		if (go)
		{
			ps = go.GetComponent<PackedSprite>();
			
		}	
		
		// The loop ends when the target object is destroyed. If the object has no PackedSprite it
		// still loops but never plays anything. An animation already running is not restarted.
		while (go)
		{
			// wait 
			yield return new WaitForSeconds(Random.Range(0.0f, maxRandomTimeRange));
		
			// play the animation
			if (ps && ps.IsAnimating() == false)
			{
				ps.PlayAnim(0);
			}
		}  
	}
	
	private void switch_ui_contents_to_scene01()
	{
		// Returning early when the scene's UI is already active stops the icons from being swapped
		// a second time, which would put them back in their old places.
		if (scene01UiContentsParent.active)
			return;
		
		// activate/deactivate the right things
		scene01UiContentsParent.SetActiveRecursively(true);
		scene02UiContentsParent.SetActiveRecursively(false);
		
		PulsateBehavior sc2_pulse_behavior = scene02Icon.GetComponent<PulsateBehavior>();
		
		PulsateBehavior sc1_pulse_behavior = scene01Icon.GetComponent<PulsateBehavior>();
		
		if (sc1_pulse_behavior && sc2_pulse_behavior)
		{
			sc1_pulse_behavior.stop_pulsate_now();
			sc2_pulse_behavior.EnablePulsating();
		}
		
		// this is the quick easy automatic version. could be fancy if wanted.
		SwapTransforms(ref scene01Icon, ref scene02Icon); 
		
		set_up_progress_bars();
	}
	
	private void switch_ui_contents_to_scene02()
	{
		if (scene02UiContentsParent.active)
			return;
		
		// activate/deactivate the right things
		scene01UiContentsParent.SetActiveRecursively(false);
		scene02UiContentsParent.SetActiveRecursively(true);
		
		PulsateBehavior sc2_pulse_behavior = scene02Icon.GetComponent<PulsateBehavior>();
		
		PulsateBehavior sc1_pulse_behavior = scene01Icon.GetComponent<PulsateBehavior>();
		
		if (sc1_pulse_behavior && sc2_pulse_behavior)
		{
			sc2_pulse_behavior.stop_pulsate_now();
			sc1_pulse_behavior.EnablePulsating();
		}
		
		// this is the quick easy automatic version. could be fancy if wanted.
		SwapTransforms(ref scene02Icon, ref scene01Icon);
		
		// This keeps the machine two button and lock matching the unlock state now that its panel
		// is visible.
		UpdateLockedImages();
		
		set_up_progress_bars();
	}
	
	private void SwapTransforms(ref GameObject o1, ref GameObject o2)
	{
		Quaternion temp_local_rotation = new Quaternion();
		Vector3 temp_local_position = new Vector3();
		
		Vector3 temp_local_scale = new Vector3();
		
		// store o1 data
		temp_local_rotation = o1.transform.localRotation;
		temp_local_position = o1.transform.localPosition;
		
		PulsateBehavior pb = o1.GetComponent<PulsateBehavior>();
		if (pb)
		{
			temp_local_scale = pb.m_pulsate_data_set.m_pulsating_base_scale;
		}
		
		
		// swap o1 data for o2 data
		o1.transform.localPosition = o2.transform.localPosition;
		o1.transform.localRotation = o2.transform.localRotation;
		o1.transform.localScale = m_selected_icon_scale;
		
		// finish swapping by storing saved o1 data in o2
		o2.transform.localPosition = temp_local_position;
		o2.transform.localRotation = temp_local_rotation;
		
		// The scale comes from the pulse data rather than transform.localScale, since a pulsing
		// icon's current scale is partway through its animation.
		o2.transform.localScale = temp_local_scale;
	}
}
