/*
 * Static helpers over Unity's touch input: thin wrappers read a touch by index, viewport helpers
 * map it into camera or square-local space, and pre_update tracks touch start times to raise a
 * double-tap callback. Other code must call pre_update once per frame for double taps to be
 * detected; post_update does nothing. Registered callbacks and tap times are static and shared by
 * every caller.
 */
using UnityEngine;

public class InputHelper : MonoBehaviour 
{
	public delegate void TouchCallback(int touch);
	
	private const float DOUBLE_TAP_TIME_LIMIT = 0.5f;
	
	private const float LOCAL_TOUCH_SKIN_FACTOR = 1.3f;
	
	/// <summary>
	/// -9000 keeps the first release from counting as a double tap, since Time.time minus it is far
	/// above the limit.
	/// </summary>
	static float m_last_touch_began_time = -9000.0f;
	static float m_touch_began_time = -9000.0f;
	static event TouchCallback m_double_tap_event;
    
	
	public static void pre_update()
    {
        int touch_count = get_touch_count();
			// A touch ending counts as a double tap when it comes within 0.5 s of the start of the
			// touch before the latest one. Taps beginning at 1.0 s and 1.3 s, with the second
			// ending at 1.4 s, give 1.4 - 1.0 = 0.4, so the callback fires with index i.
			for(int i = 0; i < touch_count; i++)
			{
				TouchPhase touch_phase = get_touch_phase(i);
				if (touch_phase == TouchPhase.Began)
				{
					m_last_touch_began_time = m_touch_began_time;
					m_touch_began_time = Time.time;										
				}
				else if (touch_phase == TouchPhase.Ended &&					
					(Time.time - m_last_touch_began_time < DOUBLE_TAP_TIME_LIMIT))
				{					
					if(m_double_tap_event != null)
						m_double_tap_event(i);						
				}
			}
    }

    public static void post_update()
    {
    }
    
    // methods that must be static since they rely on static methods:
    
	public static int get_touch_count()
    {
        return Input.touchCount;
    }
	
	public static Vector2 get_touch_delta_position(int index)
	{
		return Input.GetTouch(index).deltaPosition;
	}
	
	public static TouchPhase get_touch_phase(int index)
    {
        return Input.GetTouch(index).phase;
    }
	
	public static Vector2 get_touch_position(int index)
	{
		return Input.GetTouch(index).position;
	}

	public static Ray get_screen_point_to_ray()
	{
		return Camera.main.ScreenPointToRay(Input.mousePosition);
	}
	
	public static void register_double_tap_callback(TouchCallback cb) 
	{
		m_double_tap_event += cb;
	}
	
	public static void reset_double_tap()
	{
		m_last_touch_began_time = -9000.0f;
		m_touch_began_time = -9000.0f;
	}
	
	public static Vector2 get_touch_viewport_position(int index)
	{
		if(index >= get_touch_count())
		{
			Debug.LogError("InputHelper.get_touch_viewport_position passed out of bounds index (" + 
				index + "/" + get_touch_count() + ")");
		}
		
		Vector2 screen_pos = get_touch_position(index);
		Vector2 relative_pos = Camera.main.ScreenToViewportPoint(screen_pos);
		
		return relative_pos;
	}
	
	public static Vector2 get_touch_viewport_local_square_position(int index, Vector2 center,
		float halfwidth, float halfheight, ref bool touched)
	{
		if(index >= get_touch_count())
		{
			Debug.LogError("InputHelper.get_touch_viewport_local_square_position passed out of bounds index (" + 
				index + "/" + get_touch_count() + ")");
		}
		
		Vector2 touch_viewport_position = get_touch_viewport_position(index);		
		Vector2 relative_pos = touch_viewport_position - center;
		// Dividing by the half sizes maps the square's edges to -1 and 1; with center x 0.5 and
		// halfwidth 0.1, a touch at 0.62 gives 1.2.
		relative_pos.x /= halfwidth;
		relative_pos.y /= halfheight;
		
		// touched allows 30% beyond the edges and ignores touches that have ended, so 1.2 counts
		// as touched but is clamped to 1 in the returned position.
		touched = (get_touch_phase(index) != TouchPhase.Ended
			&& relative_pos.x >= -LOCAL_TOUCH_SKIN_FACTOR
			&& relative_pos.x <= LOCAL_TOUCH_SKIN_FACTOR
			&& relative_pos.y >= -LOCAL_TOUCH_SKIN_FACTOR
			&& relative_pos.y <= LOCAL_TOUCH_SKIN_FACTOR);
		
		Vector2 local_square_position = new Vector2(
			Mathf.Clamp(relative_pos.x, -1.0f, 1.0f),
			Mathf.Clamp(relative_pos.y, -1.0f, 1.0f));
		
		return local_square_position;
	}
}
