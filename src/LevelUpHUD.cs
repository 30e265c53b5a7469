using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Player level and xp bar. Player.gain_xp sends, in one frame, the fill before any level up and
/// then one fill per level gained; they are queued and played in order, one bar fill at a time.
/// </summary>
public class LevelUpHUD : MonoBehaviour
{
	[SerializeField]
	private UIProgressBar m_xp_bar = null;
	[SerializeField]
	private TextMesh m_level_text = null;
	/// <summary>
	/// Bar units per second, so 2 fills an empty bar in half a second.
	/// </summary>
	[SerializeField]
	private float m_bar_fill_speed = 2f;

	private struct BarFill
	{
		public float m_ratio;
		public int m_level;

		public BarFill(float ratio, int level)
		{
			m_ratio = ratio;
			m_level = level;
		}
	}

	private LevelManager m_level_manager = null;
	private Queue<BarFill> m_queued_fills = new Queue<BarFill>();
	private float m_bar_value = 0f;
	private int m_displayed_level = 1;

	/// <summary>
	/// Shows the ratio and level at once, without animation.
	/// </summary>
	public void init(float xp_ratio, int current_level, LevelManager level_manager)
	{
		m_level_manager = level_manager;
		m_queued_fills.Clear();
		m_bar_value = Mathf.Clamp01(xp_ratio);
		m_displayed_level = current_level;
		refresh();
	}

	/// <summary>
	/// Queues one fill; Update plays the queue while the HUD is active. A ratio of 1 or more fills
	/// the bar and then shows the next level (no further than the level cap).
	/// </summary>
	public void update_progress_bar_yielding(float new_ratio, LevelManager level_mgr, int current_level)
	{
		if (level_mgr)
		{
			m_level_manager = level_mgr;
		}
		m_queued_fills.Enqueue(new BarFill(new_ratio, current_level));
	}

	private void Update()
	{
		if (m_queued_fills.Count == 0)
		{
			return;
		}

		BarFill fill = m_queued_fills.Peek();
		if (fill.m_level != m_displayed_level)
		{
			// A level this HUD has not shown yet: start it from an empty bar.
			m_displayed_level = fill.m_level;
			m_bar_value = 0f;
		}

		float target = Mathf.Min(fill.m_ratio, 1f);
		m_bar_value = Mathf.Min(m_bar_value + m_bar_fill_speed * Time.deltaTime, target);
		if (m_bar_value >= target)
		{
			m_queued_fills.Dequeue();
			if (fill.m_ratio >= 1f)
			{
				level_up(fill.m_level);
			}
		}
		refresh();
	}

	/// <summary>
	/// Shows the level after from_level. At the cap the bar stays full, as Player reports it.
	/// </summary>
	private void level_up(int from_level)
	{
		int next_level = from_level + 1;
		if (m_level_manager && next_level >= m_level_manager.get_level_cap())
		{
			m_displayed_level = m_level_manager.get_level_cap();
			m_bar_value = 1f;
		}
		else
		{
			m_displayed_level = next_level;
			m_bar_value = 0f;
		}
	}

	private void refresh()
	{
		if (m_xp_bar)
		{
			m_xp_bar.Value = m_bar_value;
		}
		if (m_level_text)
		{
			m_level_text.text = string.Empty + m_displayed_level;
		}
	}
}
