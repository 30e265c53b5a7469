// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip, data only (no sound).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_length = 1f;

		// Unity's length is read-only; the stand-in lets a scene builder give a placeholder clip its length.
		public float length { get { return m_length; } set { m_length = value; } }
	}

	// isPlaying: from Play until Stop, or until the clip's length has passed unless loop is set.
	public class AudioSource : Behaviour
	{
		internal AudioClip m_clip;
		internal bool m_loop;
		[System.NonSerialized] bool m_playing;
		[System.NonSerialized] double m_start;

		public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
		public bool loop { get { return m_loop; } set { m_loop = value; } }

		public bool isPlaying
		{
			get { return m_playing && m_clip && (m_loop || Time.s_time - m_start < m_clip.length); }
		}

		public void Play() { m_playing = true; m_start = Time.s_time; }
		public void Stop() { m_playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
