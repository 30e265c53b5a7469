using UnityEngine;

/// <summary>
/// The bomb power's bomb. It starts at the claw's grab point, falls straight down to the target
/// given to init and there blasts the spawned items apart. BonusManager destroys it on the frame
/// did_explode first returns true.
/// </summary>
public class BonusBomb : MonoBehaviour
{
	[SerializeField] private float m_fall_speed = 1.5f;
	[SerializeField] private float m_explosion_force = 100.0f;
	[SerializeField] private float m_explosion_radius = 1.0f;
	[SerializeField] private float m_upwards_modifier = 0.5f;

	private Vector3 m_target_position;
	private bool m_exploded = false;

	public void init(Vector3 position)
	{
		m_target_position = position;
		m_exploded = false;
	}

	public void update()
	{
		if (m_exploded)
		{
			return;
		}

		// The target lies straight below the start, so only the height changes.
		Vector3 position = transform.position;
		position.y -= m_fall_speed * Time.deltaTime;

		if (position.y <= m_target_position.y)
		{
			transform.position = m_target_position;
			explode();
		}
		else
		{
			transform.position = position;
		}
	}

	public bool did_explode()
	{
		return m_exploded;
	}

	private void explode()
	{
		m_exploded = true;

		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			// Items hit also stop colliding with the claw.
			spawner.cause_explosion_to_spawned_objects(m_explosion_force, transform.position, m_explosion_radius, m_upwards_modifier);
		}
	}
}
