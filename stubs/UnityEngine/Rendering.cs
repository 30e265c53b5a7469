// Stand-in for the Unity engine (UnityEngine): drawing components that only hold their data (Renderer, Material, Mesh, TextMesh, LineRenderer, ParticleEmitter, Animation) and Camera.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_enabled = true;
		internal Material m_shared_material;
		[System.NonSerialized] Material m_material;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		// A per-renderer copy, made on first use (Unity's behaviour).
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = m_shared_material != null ? new Material(m_shared_material) : new Material();
					m_shared_material = m_material;
				}
				return m_material;
			}
			set { m_material = value; m_shared_material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		internal Color m_color = Color.white;
		internal int m_render_queue = 2000;

		public Material() { m_name = "Default-Material"; }
		public Material(Material source) { m_name = source.m_name + " (Instance)"; m_color = source.m_color; m_render_queue = source.m_render_queue; }

		public Color color { get { return m_color; } set { m_color = value; } }
		public int renderQueue { get { return m_render_queue; } set { m_render_queue = value; } }
	}

	public class MeshFilter : Component
	{
		internal Mesh m_mesh;

		/// <summary>
		/// Unity's getter hands back a copy of the shared mesh, made on first access; this one
		/// returns the stored mesh itself and makes an empty one only when none is set.
		/// </summary>
		public Mesh mesh { get { return m_mesh ??= new Mesh(); } }
	}

	public class Mesh : Object
	{
		public Mesh() { m_name = ""; }

		/// <summary>
		/// Unity's mesh array getters return a new copy on each call, so edits to it do nothing
		/// until it is assigned back; here the stored array itself is returned and edits show at
		/// once.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class TextMesh : Component
	{
		internal string m_text = "";

		public string text { get { return m_text; } set { m_text = value; } }
	}

	public class LineRenderer : Renderer
	{
		internal List<Vector3> m_positions = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			while (m_positions.Count < count) m_positions.Add(Vector3.zero);
			if (m_positions.Count > count) m_positions.RemoveRange(count, m_positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
	}

	public class ParticleEmitter : Component
	{
		internal bool m_emit = true;
		internal float m_min_emission = 10f;
		internal float m_max_emission = 10f;

		public bool emit { get { return m_emit; } set { m_emit = value; } }
		public float minEmission { get { return m_min_emission; } set { m_min_emission = value; } }
		public float maxEmission { get { return m_max_emission; } set { m_max_emission = value; } }
	}

	public class AnimationClip : Object
	{
		internal float m_length = 1f;

		// Unity's length is read-only; the stand-in lets a scene builder give a placeholder clip its length.
		public float length { get { return m_length; } set { m_length = value; } }
	}

	// normalizedTime follows game time from Play (elapsed / length, held at 1 once the clip ends).
	public sealed class AnimationState
	{
		internal readonly AnimationClip m_clip;
		internal readonly string m_name;
		internal bool m_playing;
		internal double m_start;

		internal AnimationState(string name, AnimationClip clip) { m_name = name; m_clip = clip; }

		public float normalizedTime
		{
			get
			{
				float length = m_clip ? m_clip.length : 0f;
				return !m_playing ? 0f : length <= 0f ? 1f : Mathf.Min((float)(Time.s_time - m_start) / length, 1f);
			}
		}
	}

	public class Animation : Behaviour
	{
		internal List<AnimationClip> m_clips = new List<AnimationClip>();
		internal List<string> m_clip_names = new List<string>();
		[System.NonSerialized] Dictionary<string, AnimationState> m_states;

		public void AddClip(AnimationClip clip, string newName)
		{
			m_clips.Add(clip);
			m_clip_names.Add(newName);
			m_states = null;
		}

		public int GetClipCount() { return m_clips.Count; }

		Dictionary<string, AnimationState> states
		{
			get
			{
				if (m_states == null)
				{
					m_states = new Dictionary<string, AnimationState>();
					for (int i = 0; i < m_clips.Count; i++) m_states[m_clip_names[i]] = new AnimationState(m_clip_names[i], m_clips[i]);
				}
				return m_states;
			}
		}

		public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState s) ? s : null; } }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in states.Values) o.m_playing = false;
			s.m_playing = true;
			s.m_start = Time.s_time;
			return true;
		}

		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.m_playing = false; }
	}

	// A plain pinhole camera over the whole screen: perspective (fieldOfView, vertical, degrees) or,
	// when orthographic, a view 2*orthographicSize world units high. Screen x/y map to the camera's
	// right/up axes around its forward axis; a screen point's z is its distance along forward.
	public class Camera : Behaviour
	{
		internal bool m_orthographic;
		internal float m_orthographic_size = 5f;
		internal float m_field_of_view = 60f;
		internal float m_near = 0.3f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.s_objects)
				{
					if (!go || !go.m_active || go.in_prefab || go.m_tag != "MainCamera") continue;
					foreach (Component c in go.m_components)
						if (c is Camera cam && !c.m_destroyed && cam.m_enabled) return cam;
				}
				return null;
			}
		}

		public float nearClipPlane { get { return m_near; } set { m_near = value; } }
		public int pixelHeight { get { return Screen.height; } }
		float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / pixelHeight, position.z);
		}

		float half_height(float distance)
		{
			return m_orthographic ? m_orthographic_size : distance * (float)System.Math.Tan(m_field_of_view * System.Math.PI / 360.0);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float h = half_height(position.z);
			float nx = position.x / Screen.width * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
			return t.position + t.forward * position.z + (t.rotation * Vector3.right) * (nx * h * aspect) + t.up * (ny * h);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_near));
			return new Ray(near, m_orthographic ? transform.forward : near - transform.position);
		}
	}
}
