/*
 * Fills a welcome screen with grab counts and regeneration rates. init first sums, over one or two
 * scene indices, the value returned by GameBase.regen_consumables and each scene's stored maximum,
 * then writes the maximum, a "current/max" text and a progress bar fill. It then reads the offline
 * and online regeneration rates from PlayerPrefs and writes them as text.
 */
using UnityEngine;

public class WelcomeScreen : MonoBehaviour 
{

	[SerializeField]
	private string m_consumable_name;
	[SerializeField]
	private UIProgressBar m_consumable_progress_bar = null;

	[SerializeField]
	private TextMesh m_text_consumable_max_display = null;
	[SerializeField]
	private TextMesh m_text_consumable_regen_display = null;
	[SerializeField]
	private TextMesh m_text_consumable_regen_rate_offline_display = null;
    [SerializeField]
    private TextMesh m_text_consumable_regen_rate_online_display = null;

	/// <summary>
	/// Default used for any scene with no stored maximum in PlayerPrefs.
	/// </summary>
	[SerializeField]
	private int m_max_consumables = 20;

	public void init(bool second_machine_unlocked)
	{
		calculate_and_display_comsumables_regen(second_machine_unlocked);
		calculate_and_display_consumables_regen_rate();
	}

	void calculate_and_display_comsumables_regen(bool second_machine_unlocked)
	{
		int total_max_grabs = 0;
		int total_consumables = 0;

		// Covers scene indices 0 and 1 when the second machine is unlocked, otherwise only index
		// 0.
		for (int i = 0; i < (second_machine_unlocked ? 2 : 1); ++i)
		{
			total_consumables += GameBase.regen_consumables(null, i);
			total_max_grabs += PlayerPrefs.GetInt("scene" + i + "::max_consumables", m_max_consumables);
		}

		if (m_text_consumable_max_display)
		{
			m_text_consumable_max_display.text = string.Empty + total_max_grabs;
		}
		if (m_text_consumable_regen_display)
		{
			m_text_consumable_regen_display.text = string.Empty + total_consumables + "/" + total_max_grabs;
		}

		if (m_consumable_progress_bar)
		{
			// Clamped so the bar never exceeds full: 25 consumables against a maximum of 20 gives
			// 1.0, and a maximum of 0 skips the division.
			if (total_max_grabs > 0)
				m_consumable_progress_bar.Value = (float)Mathf.Min(total_consumables, total_max_grabs) / (float)total_max_grabs;
			else
				m_consumable_progress_bar.Value = 1.0f;
		}
	}

	void calculate_and_display_consumables_regen_rate()
	{
        // Fixed at 0, so only the first scene's rates are shown.
        int index = 0;
        float offline_rate = PlayerPrefs.GetFloat("scene_" + index + "::offline_regen", GameBase.get_default_offline_time_per_consumable());
		float online_rate = PlayerPrefs.GetFloat("scene_" + index + "::online_regen", GameBase.get_default_online_time_per_consumable());

		m_text_consumable_regen_rate_offline_display.text = "Offline: 1 grab every " + offline_rate + " "
			+ GameBase.get_offline_time_unit() + "s";

        m_text_consumable_regen_rate_online_display.text = "Online: 1 grab every " + online_rate + " "
			+ GameBase.get_online_time_unit() + "s";	
	}

	string get_offline_time_unit()
	{
		// Gives the GameBase.TimeUnits member name for the offline unit.
		return System.Enum.GetName(typeof(GameBase.TimeUnits), GameBase.get_offline_time_unit());
	}
	
}
