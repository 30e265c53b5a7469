using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one pop-up at a time over the current main panel (help tips, options, mission screens).
/// No pop-up showing means CurrentPanel is null. Each pop-up opening and closing is reported to
/// GameUIManager as a sub panel change, which pauses and resumes the claw.
/// </summary>
public class PopUpPanelManager : UIPanelManager
{
	private GameUIManager m_game_ui_manager = null;
	
	public void init(GameUIManager game_ui_manager)
	{
		m_game_ui_manager = game_ui_manager;
	}
	
	//override to catch pop-ups opening and closing
	public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		if (m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(panel);
		}
	}
	
	public override void Dismiss()
	{
		// Dismissing with nothing up is not a change.
		bool was_showing = (CurrentPanel != null);
		base.Dismiss();
		if (was_showing && m_game_ui_manager)
		{
			// A null sub panel tells GameUIManager the pop-up closed.
			m_game_ui_manager.switched_to_sub_panel(null);
		}
	}
	
	public IEnumerator wait_until_pop_up_is_dismissed()
	{
		while (CurrentPanel != null)
		{
			yield return new WaitForEndOfFrame();
		}
	}
}
