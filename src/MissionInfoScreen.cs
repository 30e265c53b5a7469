using UnityEngine;

/// <summary>
/// Pop-up panel with the current mission's full description, progress text, progress bar and
/// reward; the texts and the bar work as the HUD's do. It sits on the panel's own GameObject, whose
/// name should contain "Mission" so that GameUIManager reports PANEL_SUB_MISSION_MENU when it comes in.
/// </summary>
public class MissionInfoScreen : MissionHUD
{
	/// <summary>
	/// Manager that shows the panel, normally the PopUpPanelManager.
	/// </summary>
	[SerializeField]
	private UIPanelManager m_panel_manager = null;
	[SerializeField]
	private TextMesh m_reward_text = null;

	private UIPanel m_panel = null;

	public new void init()
	{
		m_panel = GetComponent<UIPanel>();
		if (m_panel == null) Debug.LogError("Panel is not set up in MissionInfoScreen yet!");
		if (m_panel_manager == null) Debug.LogWarning("Panel manager not hooked up in mission info screen");
		init_bar();
	}

	public void set_text(string description, string progress_text)
	{
		set_text(description, progress_text, false);
	}

	/// <summary>
	/// Shows the reward in coins.
	/// </summary>
	public void set_reward(int reward)
	{
		if (m_reward_text)
		{
			m_reward_text.text = string.Empty + reward;
		}
	}

	public void bring_in()
	{
		if (m_panel_manager && m_panel)
		{
			m_panel_manager.BringIn(m_panel);
		}
		else
		{
			Debug.LogWarning("Mission info screen cannot be brought in: panel or panel manager missing");
		}
	}
}
