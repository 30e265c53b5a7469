/*
 * Scales this object's transform up and down around a base scale for a while, driven by a
 * coroutine started from Start or EnablePulsating. The coroutines share one data set that counts
 * how many are running, so only the first animates while later calls just push the end time
 * further out. DisablePulsating ends the loop by zeroing that end time, after which the base scale
 * is put back; stop_pulsate_now also freezes the scale where it is.
 */
using UnityEngine;
using System.Collections;

public class PulsateBehavior : MonoBehaviour
{
	private bool m_stop_pulsate_now = false;
	
	[SerializeField] private float m_pulsating_amplitude = 0.2f;
	[SerializeField] private float m_pulsating_frequency = 0.7f;	
	[SerializeField] private float m_pulsating_duration = 4000000.5f;
	[SerializeField] private bool m_pulsate_on_start = true;
	/// <summary>
	/// Zero means use the scale the object has in Start; any other value replaces it as the base.
	/// </summary>
	[SerializeField] private Vector3 m_override_base_scale = Vector3.zero;
	public GameUIManager.PulsatingTextCoroutineDataSet m_pulsate_data_set = new GameUIManager.PulsatingTextCoroutineDataSet();
	
	// Use this for initialization
	void Start()
	{
		if (m_override_base_scale == Vector3.zero)
		{
			m_pulsate_data_set.m_pulsating_base_scale = gameObject.transform.localScale;
		}
		else
		{
			m_pulsate_data_set.m_pulsating_base_scale = m_override_base_scale;
		}
		if (m_pulsate_on_start)
		{
			EnablePulsating(m_pulsating_duration, m_pulsating_frequency, m_pulsating_amplitude);
		}
	}
	
	public delegate bool GetIsPulsatingDelegate();	
	
    // Pulsate text coroutine that continually scales text up and down
    private IEnumerator pulsate_text_coroutine(Transform pulsatee, GameUIManager.PulsatingTextCoroutineDataSet data_set_to_use, 
												bool use_time, GetIsPulsatingDelegate is_pulsing)
    {
        // Several coroutines may share one data set; only the first one animates, later ones just
        // extend the end time (from now, once DisablePulsating has zeroed it) and exit.
        data_set_to_use.m_pulsating_coroutines_active++;
        if (data_set_to_use.m_pulsating_coroutines_active == 1)
        {
            data_set_to_use.m_pulse_start = Time.realtimeSinceStartup;
            data_set_to_use.m_pulse_end = Time.realtimeSinceStartup + m_pulsating_duration;
            while ((use_time && Time.realtimeSinceStartup < data_set_to_use.m_pulse_end) || (!use_time && is_pulsing != null && is_pulsing())) 						   
            {
                yield return new WaitForEndOfFrame();
                // PingPong runs from 0 to 0.5 and back, so the factor goes from 1 to 1 +
                // amplitude; with 0.2 and 0.7 the scale swings between 1.0 and 1.2 times base, one
                // full swing every 1/0.7, about 1.43 s. The fields are read every frame, so
                // EnablePulsating with new values changes a running pulse at once.
                float ping_pong_value = 1 + 2*m_pulsating_amplitude * Mathf.PingPong((Time.realtimeSinceStartup - data_set_to_use.m_pulse_start) * m_pulsating_frequency, 0.5f);
				if (!m_stop_pulsate_now)
				{
					pulsatee.localScale = ping_pong_value * data_set_to_use.m_pulsating_base_scale;					
				}
            }
        }
        else 
        {
            // For example, end 10, now 8 and duration 4 give 14; after DisablePulsating the end is
            // 0, so the same call gives 12.
            data_set_to_use.m_pulse_end = Mathf.Max(data_set_to_use.m_pulse_end, Time.realtimeSinceStartup) + m_pulsating_duration;
        }
        // Only the animating coroutine restores the base scale, and not after stop_pulsate_now,
        // which leaves the last pulsed scale in place.
        if (data_set_to_use.m_pulsating_coroutines_active == 1 && !m_stop_pulsate_now)
        {
            pulsatee.localScale = data_set_to_use.m_pulsating_base_scale;
        }
        data_set_to_use.m_pulsating_coroutines_active--;
    }
	
	public void DisablePulsating()
	{
		m_pulsate_data_set.m_pulse_end = 0;
	}

	public void stop_pulsate_now()
	{
		DisablePulsating();		
		m_stop_pulsate_now = true;
	}
	
	public void EnablePulsating(float duration, float frequency, float amplitude)
	{
		m_stop_pulsate_now = false;
		m_pulsating_duration = duration;
		m_pulsating_amplitude = amplitude;
		m_pulsating_frequency = frequency;
            
		StartCoroutine(pulsate_text_coroutine(gameObject.transform, m_pulsate_data_set, 
											  true, null));		
	}
	
	public void EnablePulsating()
	{
		m_stop_pulsate_now = false;
		StartCoroutine(pulsate_text_coroutine(gameObject.transform, m_pulsate_data_set, 
											  true, null));						
	}
}
