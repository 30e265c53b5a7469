using UnityEngine;

/// <summary>
/// Pop-up panel with the current mission's full description, progress text, progress bar and
/// reward. It sits on the panel's own GameObject, whose name should contain "Mission" so that
/// GameUIManager reports PANEL_SUB_MISSION_MENU when it comes in.
/// </summary>
public class MissionInfoScreen : MonoBehaviour
{
	/// <summary>
	/// Manager that shows the panel, normally the PopUpPanelManager.
	/// </summary>
	[SerializeField]
	private UIPanelManager m_panel_manager = null;
	[SerializeField]
	private TextMesh m_description_text = null;
	[SerializeField]
	private TextMesh m_progress_text = null;
	[SerializeField]
	private TextMesh m_reward_text = null;
	[SerializeField]
	private UIProgressBar m_progress_bar = null;
	/// <summary>
	/// Bar units per second.
	/// </summary>
	[SerializeField]
	private float m_bar_fill_speed = 0.5f;

	private UIPanel m_panel = null;
	private float m_bar_value = 0f;

	public void init()
	{
		m_panel = GetComponent<UIPanel>();
		if (m_panel == null) Debug.LogError("Panel is not set up in MissionInfoScreen yet!");
		if (m_panel_manager == null) Debug.LogWarning("Panel manager not hooked up in mission info screen");
		reset_bar(0f);
	}

	/// <summary>
	/// Called every frame: moves the bar toward the current mission's progress, clamped to 0..1.
	/// </summary>
	public void update()
	{
		MissionManager mission_manager = MissionManager.get_instance();
		if (mission_manager)
		{
			Mission mission = mission_manager.get_current_mission();
			if (mission)
			{
				float step = m_bar_fill_speed * Time.deltaTime;
				m_bar_value = Mathf.Clamp(Mathf.Clamp01(mission.get_progress()), m_bar_value - step, m_bar_value + step);
				apply_bar();
			}
		}
	}

	public void set_text(string description, string progress_text)
	{
		if (m_description_text)
		{
			m_description_text.text = description;
		}
		if (m_progress_text)
		{
			m_progress_text.text = progress_text;
		}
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

	/// <summary>
	/// Snaps the bar to bar_value, e.g. 0 for a new mission or the saved progress on a resume.
	/// </summary>
	public void reset_bar(float bar_value)
	{
		m_bar_value = Mathf.Clamp01(bar_value);
		apply_bar();
	}

	private void apply_bar()
	{
		if (m_progress_bar)
		{
			m_progress_bar.Value = m_bar_value;
		}
	}
}
