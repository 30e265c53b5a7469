using UnityEngine;

/// <summary>
/// Marks a help tip panel with the kind of tip it shows; HelpTipManager brings it in as a pop-up.
/// Sits on the tip's panel object.
/// </summary>
public class HelpTipItem : MonoBehaviour
{
	public enum HelpItemTypes
	{
		CLOSE_TO_BASKET,
		HELP_SCREEN,
		HOW_TO_GET_TO_PRIZE_SCREEN,
		NAVIGATE_PRIZE_SCREEN,
		NOT_SPEND_FIRST_PRIZELINE,
		NOT_USE_POWERS,
		NO_INTERNET_CONNECTION,
		PUZZLE_BOARD_LOCKED,
		SPEND_FIRST_PRIZE_LINE_TIP,
		TOO_MANY_PRIZES,
	};
	
	[SerializeField] private HelpItemTypes m_help_item_type = HelpItemTypes.CLOSE_TO_BASKET;
	
	public HelpItemTypes get_help_item_type()
	{
		return m_help_item_type;
	}
	
	public UIPanelBase get_panel()
	{
		return gameObject.GetComponent<UIPanelBase>();
	}
}
