using UnityEngine;

/// <summary>
/// The options pop-up: sound and music switches kept by SoundManager, and the close button that
/// hands control back to the main panel.
/// </summary>
public class OptionsScreen : MonoBehaviour
{
	// Toggle state 1 is "On", 0 "Off", as for the puzzle pieces toggle.
	[SerializeField] private UIStateToggleBtn m_sound_toggle = null;
	[SerializeField] private UIStateToggleBtn m_music_toggle = null;
	
	/// <summary>
	/// Runs every time the options open (GameUIManager.init_options_screen), so it only refreshes.
	/// </summary>
	public void init()
	{
		refresh_toggles();
	}
	
	// Button target of the sound switch.
	public void toggle_sound()
	{
		SoundManager sound_manager = SoundManager.get_instance();
		if (sound_manager)
		{
			sound_manager.toggle_sound();
			sound_manager.save_instance_date();
		}
		refresh_toggles();
	}
	
	// Button target of the music switch.
	public void toggle_music()
	{
		SoundManager sound_manager = SoundManager.get_instance();
		if (sound_manager)
		{
			sound_manager.toggle_music();
			sound_manager.save_instance_date();
		}
		refresh_toggles();
	}
	
	/// <summary>
	/// Button target of the close button. Nothing else clears the options flag, and opening the
	/// options cleared the main-panel flag, which stays clear while the main panel stays current; so
	/// both are set back here, after the pop-up is gone.
	/// </summary>
	public void close_options()
	{
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (!game_ui_manager)
		{
			return;
		}
		PopUpPanelManager pop_up_panel_manager = game_ui_manager.get_pop_up_panel_manager();
		if (pop_up_panel_manager)
		{
			pop_up_panel_manager.Dismiss();
		}
		game_ui_manager.set_options_panel_active(false);
		game_ui_manager.set_consider_main_panel_active(true);
	}
	
	private void refresh_toggles()
	{
		SoundManager sound_manager = SoundManager.get_instance();
		if (!sound_manager)
		{
			return;
		}
		if (m_sound_toggle)
		{
			m_sound_toggle.SetToggleState(sound_manager.is_sound_on() ? 1 : 0);
		}
		if (m_music_toggle)
		{
			m_music_toggle.SetToggleState(sound_manager.is_music_on() ? 1 : 0);
		}
	}
}
