/*
 * Shows one in-house ad button at a time among the ForceDeactivate children and swaps to the next
 * one every m_ad_cycle_time seconds. If the ads-disabled purchase flag is 1, the object destroys
 * itself instead. Each button's stay_disabled flag keeps hidden ones off even if something
 * re-activates the hierarchy.
 */
using UnityEngine;

public class InternalAdSystem : MonoBehaviour 
{
    [SerializeField] private float m_ad_cycle_time = 60.0f;
    
    private ForceDeactivate[] m_internal_ad_buttons;
    private int m_current_ad = 0;

    private static bool s_allow_display = true;

    private void Start()
    {
        if (1 == PlayerPrefs.GetInt("ADS_DISABLED_PURCHASED"))
        {
            Destroy(this.gameObject);
            return;                        
        }
        else 
        {            
            
            // The hierarchy is switched on first so GetComponentsInChildren can find buttons that
            // start inactive; then everything is switched off and only the root is turned back on.
            gameObject.SetActiveRecursively(true);
            m_internal_ad_buttons = gameObject.GetComponentsInChildren<ForceDeactivate>();
            gameObject.SetActiveRecursively(false);
            gameObject.active = true;
            foreach (ForceDeactivate ad_button in m_internal_ad_buttons)
            { ad_button.stay_disabled = true; }

            m_current_ad = UnityEngine.Random.Range(0, m_internal_ad_buttons.Length);
            m_internal_ad_buttons[m_current_ad].stay_disabled = false;
            m_internal_ad_buttons[m_current_ad].transform.gameObject.active = true;

            InvokeRepeating("cycle_internal_ad", m_ad_cycle_time, m_ad_cycle_time);           
        }
    }

	private void cycle_internal_ad()
	{
        m_internal_ad_buttons[m_current_ad].stay_disabled = true;
        m_internal_ad_buttons[m_current_ad++].transform.gameObject.active = false;
        if (m_current_ad >= m_internal_ad_buttons.Length) { m_current_ad = 0; }
        m_internal_ad_buttons[m_current_ad].stay_disabled = false;
        if (true == s_allow_display)
        { m_internal_ad_buttons[m_current_ad].transform.gameObject.active = true; }
	}

    public static void set_allow_display(bool allow_display)
    { s_allow_display = allow_display; }
}
