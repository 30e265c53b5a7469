using UnityEngine;
using System.Collections;

/// <summary>
/// One on-screen countdown. It either counts its own lifetime down each frame, or reads the
/// remaining time from a delegate every frame.
/// </summary>
public class TimerItem : MonoBehaviour 
{
	[SerializeField]
	private TextMesh m_name_text_mesh = null;
	[SerializeField]
	private TextMesh m_timer_text_mesh = null;

	private float m_lifetime = 0.0f;

	// pass a floating point to tell time
	// pass a delegate to have a callback
	private TimerSystem.GetTimeDelegate m_get_time_delegate = null;

	private Vector3 m_target = Vector3.zero; // for moving
	private bool m_move_timer_coroutine_running = false;
	private float m_timer_lerp_time = 0.75f; // how long it takes to move up/down if the plates are changed
	
	public void init_float(float lifetime, string title)
	{
		if (m_name_text_mesh)
		{
			this.name = title;
			m_name_text_mesh.text = title;
		}

		m_lifetime = lifetime;

		if (m_timer_text_mesh)
		{	
			// Rounded to whole seconds and shown as mm:ss, e.g. 125.6 rounds to 126 and shows
			// "02:06". Minutes go past 59 without rolling into hours.
			int time_as_int = Mathf.RoundToInt(m_lifetime);
			int minutes = time_as_int / 60;
			int seconds = time_as_int % 60;
			m_timer_text_mesh.text = string.Empty + minutes.ToString("00")+":"+seconds.ToString("00");
		}
	}

	public void init_delegate(TimerSystem.GetTimeDelegate time_delegate, string title)
	{
		if (m_name_text_mesh)
		{
			this.name = title;
			m_name_text_mesh.text = title;
		}

		m_get_time_delegate = time_delegate;

		if (time_delegate != null)
		{
			// Seeds the display with the delegate's current value so the first frame isn't
			// "00:00".
			m_lifetime = time_delegate();
		}
		else
			Debug.LogError("Passed null GetTimeDelegate to timer");

		if (m_timer_text_mesh)
		{	
			int time_as_int = Mathf.RoundToInt(m_lifetime);
			int minutes = time_as_int / 60;
			int seconds = time_as_int % 60;
			m_timer_text_mesh.text = string.Empty + minutes.ToString("00")+":"+seconds.ToString("00");
		}
	}

	
	// returns false if it's done
	public bool update()
	{
		// Float timers take the in-game delta when a GameClawz instance exists, so they follow
		// game time rather than wall-clock time.
		if (m_get_time_delegate == null)
		{
			GameClawz gc = GameBase.get_instance() as GameClawz;

			if (gc)
				m_lifetime -= gc.get_in_game_delta_time();
			else
				m_lifetime -= Time.deltaTime;
		}
		else
			m_lifetime = m_get_time_delegate();

		if (m_timer_text_mesh)
		{
			int time_as_int = Mathf.RoundToInt(m_lifetime);
			int minutes = time_as_int / 60;
			int seconds = time_as_int % 60;
			m_timer_text_mesh.text = string.Empty + minutes.ToString("00")+":"+seconds.ToString("00");
		}

		// Zero or below counts as expired, so a timer made with 0 lifetime is removed on its first
		// update.
		if (m_lifetime <= 0.0f)
		{
			return false;
		}
		return true;
	}

	public void add_time(float time)
	{
		m_lifetime += time;
	}


	public void move_timer(Vector3 diff)
	{
		StartCoroutine(move_timer_coroutine(diff));
	}

	System.Collections.IEnumerator move_timer_coroutine(Vector3 diff)
	{
		// A second move while one is running only pushes the shared target further. The running
		// lerp picks up the new end, so stacked slides add up instead of fighting.
		if (m_move_timer_coroutine_running)
		{
			// already running, extend the ending point (multiple items might want to move)
			m_target = m_target + diff;
			yield break;
		}
		m_move_timer_coroutine_running = true;

		// over the duration, lerp from current loc to new loc
		Vector3 start = transform.localPosition;
		m_target = start + diff;
		float t = 0.0f;
		// t starts at 0 and stops once it reaches 1; the last Lerp can land a little short of
		// m_target, so the timer is set on it after the loop.
		while(t < 1.0f)
		{
			yield return new WaitForFixedUpdate();
			transform.localPosition = Vector3.Lerp(start, m_target, t);
			t += Time.fixedDeltaTime / m_timer_lerp_time;
		}
		transform.localPosition = m_target;
		m_move_timer_coroutine_running = false;
	}
	
}
