// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy and local/world pose).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_local_pos = Vector3.zero;
		internal Quaternion m_local_rot = Quaternion.identity;
		internal Vector3 m_local_scale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_local_pos; } set { m_local_pos = value; } }
		public Quaternion localRotation { get { return m_local_rot; } set { m_local_rot = value; } }
		public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_local_pos : m_parent.TransformPoint(m_local_pos); }
			set { m_local_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_local_rot : m_parent.rotation * m_local_rot; }
			set { m_local_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		/// <summary>
		/// Only getters here; Unity's Transform also lets up and forward be set, which turns the
		/// transform to face the given direction.
		/// </summary>
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 in_parent = m_local_pos + m_local_rot * Vector3.Scale(m_local_scale, p);
			return m_parent == null ? in_parent : m_parent.TransformPoint(in_parent);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 in_parent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_local_rot) * (in_parent - m_local_pos);
			return new Vector3(div(v.x, m_local_scale.x), div(v.y, m_local_scale.y), div(v.z, m_local_scale.z));
		}

		static float div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Setting the parent keeps the world pose (Unity's behaviour).
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				check();
				if (value == m_parent) return;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_local_scale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
		}

		public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { m_local_rot = m_local_rot * Quaternion.Euler(xAngle, yAngle, zAngle); }

		public int GetChildCount() { return m_children.Count; }
		public Transform GetChild(int index) { return m_children[index]; }

		// Enumerates a snapshot, so the loop body may re-parent the children.
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
