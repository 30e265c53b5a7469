/*
 * Shows a timed help text box next to its button. init finds the components and must succeed
 * before showHelp does anything; showHelp fills, places and shows the box and starts a timer that
 * hides it after m_time_to_live seconds, and hideHelp hides it early.
 */
using UnityEngine;
using System.Collections;

public class ShopHelp : MonoBehaviour
{	
	[SerializeField] private string m_help_text = string.Empty;
	[SerializeField] private GameObject m_text_box;
	[SerializeField] private float m_time_to_live = 2f;
	[SerializeField] private Vector3 m_offset = new Vector3(0f, 0.075f, 0f);
	
	private UIButton m_assButton;
	private TextMesh m_textMesh;
	private ForceDeactivate m_forceDeactivate;
	
	private bool m_canShow;
	private bool m_showing;
	
	public void init()
	{
		m_assButton = gameObject.GetComponent<UIButton>();
		
		if (!m_assButton || !m_text_box)
		{
			Debug.Log("Incomplete declaration of ShopHelp");
			return;
		}
		
		m_textMesh = m_text_box.GetComponent<TextMesh>();
		m_forceDeactivate = m_text_box.GetComponent<ForceDeactivate>();
		if (!m_textMesh || !m_forceDeactivate)
		{
			Debug.Log("Incomplete declaration of Help Textbox");
			return;
		}
		
		m_forceDeactivate.stay_disabled = true;
		m_forceDeactivate.gameObject.active = false;
		// Stays false when any component is missing, so showHelp then does nothing.
		m_canShow = true;
	}
	
	public void showHelp()
	{
		if (m_canShow)
		{
			// fill in our help text
			m_textMesh.text = m_help_text;
			
			// find where we appear, and give us a little offset
			m_text_box.transform.localPosition = gameObject.transform.localPosition;
			m_text_box.transform.position = gameObject.transform.position;
			// The offset is added in the box's local space after its world position has been
			// matched to this object.
			m_text_box.transform.localPosition = m_text_box.transform.localPosition + m_offset;
			
			m_forceDeactivate.stay_disabled = false;
			m_forceDeactivate.gameObject.active = true;
			// A timer still running from an earlier show would hide this one early.
			StopAllCoroutines();
			StartCoroutine(waitToDie());
		}
	}
	
	public void hideHelp()
	{
		if (m_showing)
		{
			StopAllCoroutines();
			m_showing = false;
			m_forceDeactivate.stay_disabled = true;
			m_forceDeactivate.gameObject.active = false;
		}
	}
	
	IEnumerator waitToDie()
	{
		// Set before the first yield, so it is already true when showHelp returns and hideHelp can
		// act at once.
		m_showing = true;
		yield return new WaitForSeconds(m_time_to_live);
		m_showing = false;
		m_forceDeactivate.stay_disabled = true;
		m_forceDeactivate.gameObject.active = false;
	}
	
	public UIButton get_shop_help_button()
	{
		return m_assButton;
	}
}
