using UnityEngine;

/// <summary>
/// Small wrapper script for settings UI depth
/// </summary>
public class UISettings : MonoBehaviour 
{
	[SerializeField]
	DepthManager.DepthValues m_ui_depth = DepthManager.DepthValues.DEPTH_UI;

	/// <summary>
	/// Applies the chosen render-queue depth once, at start.
	/// </summary>
	void Start()
	{
		if (gameObject)
		{
			DepthManager.setup_render_queue(gameObject, m_ui_depth);
		}
	}
}
