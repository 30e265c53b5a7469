/*
 * Holds the tuning values for one claw and tracks the single item it grips. attach_object asks
 * PrizeClawManager to register an item and passes it the grab accuracy. play_drop_prize hands the
 * item back to physics and plays the opening animation. init must run before either recalculate
 * method, because it allocates the wait arrays those methods fill. Each recalculate method
 * converts cumulative fall-check timings into waits for each segment.
 */
using UnityEngine;
using System.Collections;

public class PrizeClaw : MonoBehaviour
{
	[SerializeField]
	private float m_move_speed = 0.15f;
	[SerializeField]
	private float m_return_speed = 0.25f;

	[SerializeField]
	private float m_drop_distance = 0.75f;
	[SerializeField]
	private float m_drop_rate = 1f;
	[SerializeField]
	private float m_raise_rate = 0.75f;
	[SerializeField]
	private float m_instability_factor = 0.5f;
	[SerializeField]
	private Transform m_grab_position;
	/// <summary>
	/// Cumulative positions along the rise, as fractions of the rise distance;
	/// recalculate_rising_fall_check_waits turns each gap between entries into a wait time.
	/// </summary>
	[SerializeField]
	private float[] m_rising_fall_check_timings;
	[SerializeField]
	private float[] m_returning_fall_check_timings;
	[SerializeField]
	private float m_accuracy_factor = 1.5f;
	
	private ItemBase m_held_object;
	private bool m_dropped_item;

	/// <summary>
	/// Sized in init to match the timing arrays and then refilled in place; they stay null if init
	/// ran with no PrizeClawManager present.
	/// </summary>
	private float[] m_rising_fall_check_waits;
	private float[] m_returning_fall_check_waits;

	private float m_time_to_open_after_drop = 0.5f;

	public void init()
	{
		// Keeps the inspector value between 0.05 and 1, so a setting of 0 becomes 0.05.
		m_instability_factor = Mathf.Clamp(m_instability_factor, 0.05f, 1.0f);

		PrizeClawManager prize_manager = PrizeClawManager.get_instance();
		if(prize_manager)
		{
			if(m_rising_fall_check_timings != null)
			{
				m_rising_fall_check_waits = new float[m_rising_fall_check_timings.Length];
			}

			if(m_returning_fall_check_timings != null)
			{
				m_returning_fall_check_waits = new float[m_returning_fall_check_timings.Length];
			}
		}
	}
	public void play_animation(string anim_name)
	{
		// Clips play only when more than one is present; done_waiting_for_animation treats that
		// same case as already finished, so callers don't wait forever.
		if(animation && 
			animation.GetClipCount() > 1)
		{
			animation.Play(anim_name);
		}
	}
	public void play_drop_prize(bool collection_drop)
	{
		if(m_held_object)
		{
			Spawner spawner = Spawner.get_instance();
			if(spawner)
			{
				m_held_object.gameObject.transform.parent = spawner.transform;
			}
			// Clearing kinematic and zeroing velocity lets the item fall straight down instead of
			// keeping the claw's motion.
			m_held_object.gameObject.rigidbody.isKinematic = false;
			m_held_object.gameObject.rigidbody.velocity = Vector3.zero;
			m_held_object.set_can_be_redeemed(true);
			// The reference is cleared only after 0.75 seconds, so is_holding_something stays true
			// in that window while get_did_dropped_prize already reports the drop.
			StartCoroutine(reset_held_object(0.75f));

			m_dropped_item = true;
		}
		if(collection_drop)
		{
			play_animation("open");
		}
		else
		{
			// A drop that isn't a collection drop shuts the claw, waits m_time_to_open_after_drop
			// (0.5 s by default), then opens it fully.
			StartCoroutine(wait_to_open_fully());
		}
	}

	private IEnumerator wait_to_open_fully()
	{
		play_animation("shut");
		yield return new WaitForSeconds(m_time_to_open_after_drop);
		play_animation("open_full");
	}
	
	public bool is_holding_something()
	{
		return m_held_object != null;
	}
	
	public void set_held_item(ItemBase item)
	{
		m_held_object = item;
	}

	public void attach_object(ItemBase item)
	{
		if(!m_held_object)
		{
			PrizeClawManager prize_manager = PrizeClawManager.get_instance();
			if(prize_manager)
			{
				// If the manager refuses the item, nothing is attached; with no manager present,
				// the item is attached without registration or an accuracy report.
				if( prize_manager.register_held_item(item, true) )
				{
					item.set_can_be_redeemed(false);
					// Only the horizontal offset counts: y is zeroed, so an offset of (0.3, 1,
					// 0.4) gives a squared distance of 0.25, sent along with the collider's
					// half-width on x.
					Vector3 dist = m_grab_position.position - item.transform.position;
					dist.y = 0.0f;
					float width = 0.0f;
					if(item.collider)
					{
						width = item.collider.bounds.extents.x;
					}
					prize_manager.set_grab_accuracy(dist.sqrMagnitude, width);
				}
				else
				{
					return;
				}
			}
			m_dropped_item = false;
			m_held_object = item;
			item.rigidbody.isKinematic = true;
		}
	}

	public bool done_waiting_for_animation(string animation_string)
	{
		if(!animation || animation.GetClipCount() < 2)
		{
			return true;
		}

		// normalizedTime reaches 1 when the clip ends; the clip is then stopped so the next check
		// starts fresh.
		float norm_time = (animation[animation_string].normalizedTime);
		if(norm_time >= 1.0f)
		{
			animation.Stop(animation_string);
			return true;
		}
		return false;
	}

	private IEnumerator reset_held_object(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(m_held_object)
		{
			m_held_object.reset_scale();
		}
		m_held_object = null;

	}

	public Transform get_grab_position()
	{
		return m_grab_position;
	}

	public float get_move_speed()
	{
		return m_move_speed;
	}

	public float get_return_speed()
	{
		return m_return_speed;
	}

	public float get_drop_distance()
	{
		return m_drop_distance;
	}
	
	public float get_drop_rate()
	{
		return m_drop_rate;
	}
	
	public float get_raise_rate()
	{
		return m_raise_rate;
	}

	public int get_number_of_rising_fall_checks()
	{
		return m_rising_fall_check_timings.Length;
	}

	public int get_number_of_returning_fall_checks()
	{
		return m_returning_fall_check_timings.Length;
	}

	public float get_instability_factor()
	{
		return m_instability_factor;
	}

	public float get_accuracy_factor()
	{
		return m_accuracy_factor;
	}

	public float[] get_rising_fall_check_waits()
	{
		return m_rising_fall_check_waits;
	}

	public float[] get_returning_fall_check_waits()
	{
		return m_returning_fall_check_waits;
	}

	public bool get_did_dropped_prize()
	{
		return m_dropped_item;
	}

	public void recalculate_rising_fall_check_waits()
	{
		PrizeClawManager prize_manager = PrizeClawManager.get_instance();
		if(prize_manager)
		{
			if(m_rising_fall_check_timings != null)
			{
				for(int i = 0; i < m_rising_fall_check_timings.Length; ++i)
				{
					// The first entry is measured from the start and later ones from the previous
					// entry; timings [0.25, 0.5, 1] with rise distance 2 and raise rate 0.75 give
					// waits of about 0.67, 0.67 and 1.33.
					float dist = prize_manager.get_rise_distance() * ((i == 0) ? m_rising_fall_check_timings[i] : 
																	  m_rising_fall_check_timings[i] 
																	  - m_rising_fall_check_timings[i - 1]);
					m_rising_fall_check_waits[i] = dist / m_raise_rate;
				}
			}
		}
		
	}

	public void recalculate_return_fall_check_waits()
	{
		PrizeClawManager prize_manager = PrizeClawManager.get_instance();
		if(prize_manager)
		{
			if(m_returning_fall_check_timings != null)
			{
				// Return waits follow the same pattern, using the length of the return vector and
				// m_return_speed.
				float return_dist = prize_manager.get_return_target_vector().magnitude;
				for(int i = 0; i < m_returning_fall_check_timings.Length; ++i)
				{
					float dist = return_dist * ((i == 0) ? m_returning_fall_check_timings[i] : 
												m_returning_fall_check_timings[i] - 
												m_returning_fall_check_timings[i - 1]);
					m_returning_fall_check_waits[i] = dist / m_return_speed;
				}
			}
		}
	}

	public ItemBase get_held_item()
	{
		return m_held_object;
	}
	
	public void lower_object(float amount, bool reset)
	{
		if(m_held_object)
		{
			m_held_object.lower_object(Vector3.zero, amount, reset);
		}
	}
}
