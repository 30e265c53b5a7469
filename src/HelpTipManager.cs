using UnityEngine;

/// <summary>
/// Shows help tips as pop-ups. The tips are the HelpTipItem panels below this object; each is
/// shown every time it is asked for, since the callers decide themselves which tips show once.
/// </summary>
public class HelpTipManager : MonoBehaviour
{
	private HelpTipItem[] m_help_tip_items = null;
	
	public void init()
	{
		// The tip panels are inactive until shown, so inactive ones are included.
		m_help_tip_items = gameObject.GetComponentsInChildren<HelpTipItem>(true);
	}
	
	/// <summary>
	/// The tip becomes the pop-up manager's current panel, so later tips and messages wait until
	/// it is dismissed.
	/// </summary>
	public void bring_in_help_tip(HelpTipItem.HelpItemTypes help_item_type, PopUpPanelManager pop_up_panel_manager)
	{
		if (m_help_tip_items != null)
		{
			foreach (HelpTipItem item in m_help_tip_items)
			{
				if (item.get_help_item_type() == help_item_type && item.get_panel())
				{
					pop_up_panel_manager.BringIn(item.get_panel());
					return;
				}
			}
		}
		Debug.LogWarning("HelpTipManager: no help tip for " + help_item_type);
	}
}
