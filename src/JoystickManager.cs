using UnityEngine;

/// <summary>
/// The on-screen joystick: turns touches inside its square into the claw's move direction, and
/// holds the grab counter and the display of the time to the next free grab.
/// </summary>
public class JoystickManager : MonoBehaviour
{
	[SerializeField] private TextMesh m_consumable_counter = null;
	[SerializeField] private UIProgressBar m_consumable_timer_bar = null;
	/// <summary>
	/// Centre of the joystick square in viewport units (0..1 across the screen).
	/// </summary>
	[SerializeField] private Vector2 m_stick_center = new Vector2(0.3f, 0.15f);
	/// <summary>
	/// Half the square's size in viewport units; a touch this far from the centre is full
	/// deflection.
	/// </summary>
	[SerializeField] private float m_stick_half_width = 0.2f;
	[SerializeField] private float m_stick_half_height = 0.125f;

	private static JoystickManager s_instance = null;

	public void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one JoystickManager in scene");
		}
	}

	public static JoystickManager get_instance()
	{
		return s_instance;
	}

	public TextMesh get_current_consumable_counter()
	{
		return m_consumable_counter;
	}

	/// <summary>
	/// ratio runs from 0 to 1 over one regeneration period.
	/// </summary>
	public void set_current_consumable_timer(float ratio)
	{
		if(m_consumable_timer_bar)
		{
			m_consumable_timer_bar.Value = Mathf.Clamp01(ratio);
		}
	}

	/// <summary>
	/// The stick's deflection, -1..1 on each axis (x moves the claw along world x, y along world
	/// z), from the first touch inside the square; zero when nothing touches it.
	/// </summary>
	public Vector2 get_direction()
	{
		bool touched = false;
		for(int i = 0; i < InputHelper.get_touch_count(); ++i)
		{
			Vector2 direction = InputHelper.get_touch_viewport_local_square_position(i, m_stick_center,
				m_stick_half_width, m_stick_half_height, ref touched);
			if(touched)
			{
				return direction;
			}
		}
		return new Vector2(0.0f, 0.0f);
	}

	/// <summary>
	/// The screen position, in pixels, of a touch that deflects the stick by deflection (-1..1 on
	/// each axis); the inverse of get_direction.
	/// </summary>
	public Vector2 get_screen_position(Vector2 deflection)
	{
		return new Vector2((m_stick_center.x + deflection.x * m_stick_half_width) * Screen.width,
			(m_stick_center.y + deflection.y * m_stick_half_height) * Screen.height);
	}
}
