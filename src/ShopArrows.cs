using UnityEngine;
using System.Collections;

public class ShopArrows : MonoBehaviour
{
	// the icons that make up the arrows
	[SerializeField] private GameObject[] m_arrows;
	
	// movement locations should be set to create different ways people view value 1 etc..
	[SerializeField] private float[] m_scroll_locations;
	
	[SerializeField] private int m_num_blink_times;
	
	// the time that the arrows blink for is the time it takes for them to fade
	// from invisible to visible, and vice versa, plus the time at which they
	// are visible
	[SerializeField] private float m_arrow_blink_time;
	// Time to fade the arrows in and out
	[SerializeField] private float m_arrow_blink_fade_time;
	// time to wait before starting the fade cycle again
	[SerializeField] private float m_arrow_blink_period;
	// time to wait before returning the arrows to the current shop value
	[SerializeField] private float m_arrow_wait_to_return;
	
	// Scroll list needs to be set perfectly, this should be on the level select screen
	[SerializeField] private UIScrollList m_scroll_list;
	
	private float begin_time_stamp;
	private float time_since_began;
	private float blinks_phase;
	private float blink_phase;
	private bool m_scroll_to_position_lerped_locked = false;
	
	// Use this for initialization
	void Start()
	{
		if (!m_scroll_list)
		{
			Debug.LogWarning("ShopArrows: m_scroll_list not setup!");
		}
		begin_time_stamp = Time.realtimeSinceStartup;
		
	}
	
	// Update is called once per frame
	void Update()
	{
		// timer to count how long it's been since we've been active
		// this also acts as our counter to know where we are in our 
		// blinking phases and waiting phases
		time_since_began = Time.realtimeSinceStartup - begin_time_stamp;
		
		// how many seconds since our last blink cycle, seconds equals phase
		blinks_phase = time_since_began % m_arrow_wait_to_return;
		
		// how many seconds since our last fade in / out, seconds equals phase
		blink_phase = blinks_phase % m_arrow_blink_period;
		
		// enable our arrows
		foreach (GameObject arrow in m_arrows)
		{
			arrow.SetActiveRecursively(true);
		}
		
		// Each period fades alpha from 0 to 0.5, holds gray, then fades back out ending at
		// m_arrow_blink_time.
		if (blink_phase < m_arrow_blink_fade_time)		// fade in first
		{
			Color disp = new Color(0.5f, 0.5f, 0.5f, blink_phase / m_arrow_blink_fade_time * 0.5f);
			
			foreach (GameObject arrow in m_arrows)
			{
				arrow.renderer.material.color = disp;
			}
		}
		else if (blink_phase >= (m_arrow_blink_time - m_arrow_blink_fade_time)) // then out
		{
			Color disp = new Color(0.5f, 0.5f, 0.5f, ((m_arrow_blink_time - blink_phase) / m_arrow_blink_fade_time) * 0.5f);
			
			foreach (GameObject arrow in m_arrows)
			{
				arrow.renderer.material.color = disp;
			}
		}
		else // in the middle flat at max brightness
		{
			foreach (GameObject arrow in m_arrows)
			{
				arrow.renderer.material.color = Color.gray;
			}
		}
	}
	
	// Deactivating the shop stops a running scroll before it unlocks, so the lock is freed here.
	void OnDisable()
	{
		m_scroll_to_position_lerped_locked = false;
	}
	
	//IENumerator to move towards a goal over a certain interval
	private IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos)
    {
		// A second call while a scroll is running only logs and does nothing.
		if (m_scroll_to_position_lerped_locked)
		{
			Debug.LogWarning("attempting to call locked coroutine scroll_to_position_lerped");
		}
        else
        {
			// Lock the function while it is running
            m_scroll_to_position_lerped_locked = true;
			float start_pos = m_scroll_list.ScrollPosition;

			float end_timestamp = Time.time + amount_of_time;
			while (Time.time < end_timestamp)
			{
				// t goes 0 to 1 over amount_of_time of game time; with a time scale of zero the
				// scroll never finishes.
				float t = 1.0f - Mathf.Clamp01((end_timestamp - Time.time) / amount_of_time);
				m_scroll_list.ScrollPosition = Mathf.Lerp(start_pos, scroll_to_pos, t);
				yield return new WaitForEndOfFrame();
			}
	                
			// The final position is set after the loop so the list lands exactly on the target
			// despite frame timing.
			m_scroll_to_position_lerped_locked = false;
			m_scroll_list.ScrollPosition = scroll_to_pos;
        }
    }
	
	// Move the list down to the next Value
	public void move_list_down()
	{
		// find our current value
		float new_position = 0;
		// Picks the stop after the last location at or below the current position; past the last
		// stop, or below the first, it goes to 0.
		for (int i = 0; i < m_scroll_locations.Length; i++)
		{
			if (m_scroll_list.ScrollPosition >= m_scroll_locations[i] && i < (m_scroll_locations.Length - 1))
			{
				new_position = m_scroll_locations[i+1];
			}
		}
		StartCoroutine(scroll_to_position_lerped(0.5f, new_position));
	}
	
	// Move the list up to the previous Value
	public void move_list_up()
	{
		// find our current value
		float new_position = m_scroll_locations[m_scroll_locations.Length - 1];
		// Picks the stop before the lowest location at or above the current position; if none
		// matches it goes to the last stop.
		for (int i = (m_scroll_locations.Length - 1); i > 0; i--)
		{
			if (m_scroll_list.ScrollPosition <= m_scroll_locations[i] && i > 0)
			{
				new_position = m_scroll_locations[i-1];
			}
		}
		StartCoroutine(scroll_to_position_lerped(0.5f, new_position));
	}
}
