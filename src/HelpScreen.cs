using UnityEngine;

/// <summary>
/// The help panel: a scroll list of help pages with up and down arrows, each shown only while the
/// list can still scroll that way. Sits on the help panel's object.
/// </summary>
public class HelpScreen : MonoBehaviour
{
	// Scroll positions within this distance of an end count as that end.
	private const float c_scroll_end_margin = 0.01f;
	
	[SerializeField] private UIScrollList m_scroll_list = null;
	[SerializeField] private GameObject m_up_arrow = null;
	[SerializeField] private GameObject m_down_arrow = null;
	
	public void init()
	{
		if (!m_scroll_list)
		{
			Debug.LogWarning("HelpScreen: m_scroll_list not setup!");
		}
	}
	
	public void update()
	{
		// Runs every frame, but the arrows are only touched while the panel is showing, so they
		// are not switched on inside a hidden panel.
		if (gameObject.active)
		{
			checkArrowHide();
		}
	}
	
	/// <summary>
	/// Runs when the help panel comes in, whose bring-in has just switched every arrow on: the up
	/// arrow stays only away from the top, the down arrow only away from the bottom.
	/// </summary>
	public void checkArrowHide()
	{
		if (!m_scroll_list)
		{
			return;
		}
		float scroll_position = m_scroll_list.ScrollPosition;
		set_arrow_active(m_up_arrow, scroll_position > c_scroll_end_margin);
		set_arrow_active(m_down_arrow, scroll_position < 1.0f - c_scroll_end_margin);
	}
	
	private void set_arrow_active(GameObject arrow, bool active)
	{
		if (arrow && arrow.active != active)
		{
			arrow.SetActiveRecursively(active);
		}
	}
}
