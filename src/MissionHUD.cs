using UnityEngine;

/// <summary>
/// In-game strip showing the current mission's short description, its progress text and a
/// progress bar that fills toward the mission's progress.
/// </summary>
public class MissionHUD : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_description_text = null;
	[SerializeField]
	private TextMesh m_progress_text = null;
	[SerializeField]
	private UIProgressBar m_progress_bar = null;
	/// <summary>
	/// Bar units per second, so 0.5 takes two seconds to fill an empty bar.
	/// </summary>
	[SerializeField]
	private float m_bar_fill_speed = 0.5f;

	private float m_bar_value = 0f;
	private GameUIManager.PulsatingTextCoroutineDataSet m_pulsate_description_data_set = new GameUIManager.PulsatingTextCoroutineDataSet();

	public void init()
	{
		init_bar();
	}

	protected void init_bar()
	{
		if (m_description_text == null) Debug.LogWarning("Mission description text not hooked up to MissionHUD");
		if (m_progress_bar == null) Debug.LogWarning("Mission progress bar not hooked up to MissionHUD");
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

	/// <summary>
	/// should_animate is true for a mission that has just interrupted another; its description then
	/// pulses to draw the eye.
	/// </summary>
	public void set_text(string short_description, string progress_text, bool should_animate)
	{
		if (m_description_text)
		{
			m_description_text.text = short_description;
			if (should_animate)
			{
				GameUIManager gui_mgr = GameUIManager.get_instance();
				if (gui_mgr)
				{
					gui_mgr.pulsate_text(m_description_text.transform, m_pulsate_description_data_set);
				}
			}
		}
		if (m_progress_text)
		{
			m_progress_text.text = progress_text;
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
