using UnityEngine;

/// <summary>
/// The laser sight power's line: from the claw's grab point straight down to the first thing the
/// claw would land on. init must run before update or set_laser_enabled, since both use the
/// renderer it fetches.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class Laser : MonoBehaviour
{
	[SerializeField] private float m_max_distance = 5.0f;
	// the Default layer, as the tap raycasts use
	[SerializeField] private int m_layer_mask = 1;

	private LineRenderer m_line_renderer;
	private bool m_laser_enabled = false;

	// the laser starts off; buying the power turns it on
	public void init()
	{
		m_line_renderer = GetComponent<LineRenderer>();
		m_line_renderer.SetVertexCount(2);
		set_laser_enabled(false);
	}

	public void set_laser_enabled(bool enabled)
	{
		m_laser_enabled = enabled;
		m_line_renderer.enabled = enabled;
	}

	// Called every frame, also while off.
	public void update()
	{
		if (!m_laser_enabled)
		{
			return;
		}

		PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
		if (!prize_claw_manager)
		{
			return;
		}

		Vector3 start = prize_claw_manager.get_grab_position();
		// Without a hit the line ends at its full length.
		Vector3 end = start + Vector3.down * m_max_distance;

		RaycastHit hit;
		if (Physics.Raycast(new Ray(start, Vector3.down), out hit, m_max_distance, m_layer_mask))
		{
			end = hit.point;
		}

		m_line_renderer.SetPosition(0, start);
		m_line_renderer.SetPosition(1, end);
	}
}
