using UnityEngine;

/// <summary>
/// Pop-up panel shown when a mission is finished: the reward and the next mission. Its OK button
/// reaches on_ok_pressed by the button's methodToInvoke; that calls the registered handlers
/// (MissionManager starts the next mission and pays the reward) and closes the panel.
/// </summary>
public class MissionCompleteScreen : MonoBehaviour
{
	// Represents a Callback for when the player presses OK.
	public delegate void OkPressedHandler();

	/// <summary>
	/// Manager that shows the panel, normally the PopUpPanelManager.
	/// </summary>
	[SerializeField]
	private UIPanelManager m_panel_manager = null;
	[SerializeField]
	private TextMesh m_reward_text = null;
	[SerializeField]
	private TextMesh m_next_mission_text = null;

	private UIPanel m_panel = null;

	// Event data:
	private event OkPressedHandler m_ok_pressed = null;

	/// <summary>
	/// Leaves the registered handlers alone: MissionManager.init may register before this runs.
	/// </summary>
	public void init()
	{
		m_panel = GetComponent<UIPanel>();
		if (m_panel == null) Debug.LogError("Panel is not set up in MissionCompleteScreen yet!");
		if (m_panel_manager == null) Debug.LogWarning("Panel manager not hooked up in mission complete screen");
	}

	public void register_ok_pressed_handler(OkPressedHandler cb)
	{
		m_ok_pressed += cb;
	}

	/// <summary>
	/// next_mission may be null; the next-mission text is then left empty.
	/// </summary>
	public void bring_in(int reward, Mission next_mission)
	{
		if (m_reward_text)
		{
			m_reward_text.text = string.Empty + reward;
		}
		if (m_next_mission_text)
		{
			m_next_mission_text.text = (next_mission != null) ? next_mission.get_short_description() : string.Empty;
		}
		if (m_panel_manager && m_panel)
		{
			m_panel_manager.BringIn(m_panel);
		}
		else
		{
			Debug.LogWarning("Mission complete screen cannot be brought in: panel or panel manager missing");
		}
	}

	/// <summary>
	/// Target of the OK button. It closes the panel even when the handler ignores the press (a
	/// save may already have consumed the completion).
	/// </summary>
	private void on_ok_pressed()
	{
		if (m_ok_pressed != null)
		{
			m_ok_pressed();
		}
		if (m_panel_manager && m_panel && m_panel_manager.CurrentPanel == m_panel)
		{
			m_panel_manager.Dismiss();
		}
	}
}
