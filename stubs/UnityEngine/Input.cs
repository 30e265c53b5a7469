// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode, fed by the host.
namespace UnityEngine
{
	public enum TouchPhase { Began, Stationary, Ended }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		Vector2 m_position;
		Vector2 m_delta;
		TouchPhase m_phase;
		int m_finger_id;

		public Touch(Vector2 position, TouchPhase phase) { m_position = position; m_phase = phase; m_delta = default(Vector2); m_finger_id = 0; }

		public Vector2 position { get { return m_position; } }
		public Vector2 deltaPosition { get { return m_delta; } set { m_delta = value; } }
		public TouchPhase phase { get { return m_phase; } }
		public int fingerId { get { return m_finger_id; } internal set { m_finger_id = value; } }
	}

	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mouse_position;
		static KeyCode s_key_down = KeyCode.None;

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static Vector3 mousePosition { get { return s_mouse_position; } }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == s_key_down; }

		// Host: the touches of the coming frames until changed (fingerId = index); mousePosition follows the first touch.
		public static void SetTouches(params Touch[] touches)
		{
			s_touches = (Touch[])(touches ?? new Touch[0]).Clone();
			for (int i = 0; i < s_touches.Length; i++) s_touches[i].fingerId = i;
			if (s_touches.Length > 0) s_mouse_position = s_touches[0].position;
		}

		// Host: GetKeyDown(key) is true during the next frame only.
		public static void PressKey(KeyCode key) { s_key_down = key; }

		internal static void end_frame() { s_key_down = KeyCode.None; }

		internal static void reset()
		{
			s_touches = new Touch[0];
			s_mouse_position = Vector3.zero;
			s_key_down = KeyCode.None;
		}
	}
}
