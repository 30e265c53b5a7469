using UnityEngine;

/// <summary>
/// The main HUD's hideable sub-menu, a bar of buttons the player opens and closes over the main
/// panel, and the tutorial arrows that point at its buttons. Opening and closing are reported to
/// GameUIManager as a sub panel, so the claw keeps running while the menu is open.
/// </summary>
public class MainSubHUDManager : MonoBehaviour
{
	public enum Arrows
	{
		NONE,
		Help,
	};
	
	// The sub-menu's panel; its name must contain "Hideable".
	[SerializeField] private UIPanel m_hideable_panel = null;
	// One arrow object per Arrows value, indexed by the value; the NONE slot stays empty.
	[SerializeField] private GameObject[] m_arrows = null;
	
	private GameUIManager m_game_ui_manager = null;
	private bool m_menu_showing = false;
	private Arrows m_current_arrow = Arrows.NONE;
	
	public void init(GameUIManager game_ui_manager)
	{
		m_game_ui_manager = game_ui_manager;
		if (!m_hideable_panel)
		{
			Debug.LogWarning("MainSubHUDManager: hideable panel not connected");
		}
		m_current_arrow = Arrows.NONE;
		hide_hud_immediate();
	}
	
	/// <summary>
	/// Opens the sub-menu and points the arrow at the given button (none for NONE).
	/// </summary>
	public void showMenu(Arrows arrow)
	{
		show_hud();
		m_current_arrow = arrow;
		refresh_arrows();
	}
	
	public void showMenuAndToolTips(Arrows arrow, HelpTipItem.HelpItemTypes help_item_type)
	{
		showMenu(arrow);
		if (m_game_ui_manager)
		{
			m_game_ui_manager.display_help_message(help_item_type);
		}
	}
	
	/// <summary>
	/// True while an arrow points at a button; the mission complete screen waits for it to go.
	/// </summary>
	public bool isShowingArrow()
	{
		return m_current_arrow != Arrows.NONE;
	}
	
	/// <summary>
	/// Runs every time a main panel comes in, so an arrow followed or closed is cleared on return.
	/// </summary>
	public void hideArrows()
	{
		if (m_current_arrow != Arrows.NONE)
		{
			// The mission that asked for the arrow pulses its own object alongside it.
			MissionManager mission_manager = MissionManager.get_instance();
			if (mission_manager)
			{
				mission_manager.notShowingTutorial();
			}
		}
		m_current_arrow = Arrows.NONE;
		refresh_arrows();
	}
	
	/// <summary>
	/// Closes the sub-menu at once when another panel takes over. GameUIManager is not told: it is
	/// already handling that panel change.
	/// </summary>
	public void hide_hud_immediate()
	{
		m_menu_showing = false;
		if (m_hideable_panel)
		{
			m_hideable_panel.gameObject.SetActiveRecursively(false);
		}
		hideArrows();
	}
	
	// Button target of the HUD's menu button: opens or closes the sub-menu.
	public void toggle_menu()
	{
		if (m_menu_showing)
		{
			hide_hud();
		}
		else
		{
			show_hud();
		}
	}
	
	private void show_hud()
	{
		if (m_menu_showing)
		{
			return;
		}
		m_menu_showing = true;
		if (m_hideable_panel)
		{
			m_hideable_panel.gameObject.SetActiveRecursively(true);
			// Showing the panel switches on every arrow below it.
			refresh_arrows();
			if (m_game_ui_manager)
			{
				m_game_ui_manager.switched_to_sub_panel(m_hideable_panel);
			}
		}
	}
	
	private void hide_hud()
	{
		m_menu_showing = false;
		if (m_hideable_panel)
		{
			m_hideable_panel.gameObject.SetActiveRecursively(false);
		}
		// The closed sub panel runs the main panel's handlers again, which clears the arrows.
		if (m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(null);
		}
	}
	
	private void refresh_arrows()
	{
		if (m_arrows == null)
		{
			return;
		}
		for (int i = 0; i < m_arrows.Length; ++i)
		{
			if (m_arrows[i])
			{
				m_arrows[i].SetActiveRecursively(i == (int)m_current_arrow && m_current_arrow != Arrows.NONE);
			}
		}
	}
}
