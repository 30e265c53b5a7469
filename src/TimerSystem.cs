using UnityEngine;
using System.Collections.Generic;

public class TimerSystem : MonoBehaviour 
{
	// hook up a prefab for items here. Needs a 'TimerItem' script on it :)
	[SerializeField]
	private TimerItem m_timer_prefab = null;

	// where do these guys start / how to line them up?
	[SerializeField]
	private Transform m_timer_position = null;
	private float m_current_position = 0.0f;
	[SerializeField]
	private float m_delta_y = -0.035f;

	private List<TimerItem> m_timer_items = new List<TimerItem>();

	public void init()
	{
		if (!m_timer_prefab)
		{
			Debug.LogWarning("Need to hook up timer prefab to TimerSystem");
		}
	}

	public void update()
	{
		// Removal is deferred to a second pass because m_timer_items can't be changed while it is
		// being iterated.
		List<TimerItem> destroy_items = new List<TimerItem>();
		int num_destroyed = 0;

		foreach(TimerItem timer in m_timer_items)
		{
			if (!timer.update())
			{
				destroy_items.Add(timer);
				num_destroyed++;
			}
			else if (num_destroyed > 0)
			{
				// move actual position down
				timer.move_timer(Vector3.down * num_destroyed * m_delta_y);
			}
		}

		foreach(TimerItem timer in destroy_items)
		{
			m_timer_items.Remove(timer);
			Destroy(timer.gameObject);

			// put timer back up to take up all the space
			m_current_position -= m_delta_y;
		}
	}

	public TimerItem add_timer(float timer_time, string title)
	{
		// first check to see if a timer of that name is already active and just add to it
		foreach(TimerItem ti in m_timer_items)
		{
			// Titles act as keys. A float timer with an existing title just gets timer_time added
			// to it, and no new row is made.
			if (ti.name == title)
			{
				ti.add_time(timer_time);
				return ti;
			}
		}

		// create a new one!
		if (m_timer_prefab)
		{
			TimerItem new_item = Instantiate(m_timer_prefab);
			new_item.transform.parent = m_timer_position;
			new_item.transform.localPosition = Vector3.up * m_current_position;
			new_item.transform.localRotation = Quaternion.identity;
			new_item.transform.localScale = Vector3.one;
			new_item.init_float(timer_time, title);

			m_timer_items.Add(new_item);

			// adjust the position down so the next is in the right spot
			m_current_position += m_delta_y;

			return new_item;
		}

		return null; // no prefab set!
	}

	public delegate float GetTimeDelegate();
	public TimerItem add_timer(GetTimeDelegate time_delegate, string title)
	{
		// first check to see if a timer of that name is already active and just add to it
		foreach(TimerItem ti in m_timer_items)
		{
			// A delegate timer with an existing title is returned as is, and the new delegate is
			// ignored.
			if (ti.name == title)
			{
				return ti;
			}
		}
		
		// create a new one!
		if (m_timer_prefab)
		{
			TimerItem new_item = Instantiate(m_timer_prefab);
			new_item.transform.parent = m_timer_position;
			new_item.transform.localPosition = Vector3.up * m_current_position;
			new_item.transform.localRotation = Quaternion.identity;
			new_item.transform.localScale = Vector3.one;
			new_item.init_delegate(time_delegate, title);
			
			m_timer_items.Add(new_item);
			
			// adjust the position down so the next is in the right spot
			m_current_position += m_delta_y;
			
			return new_item;
		}
		
		return null; // no prefab set!
	}
}
