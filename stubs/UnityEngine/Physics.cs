// Stand-in for the Unity engine (UnityEngine): plain physics (Rigidbody, axis-aligned box colliders, gravity, resting, trigger/collision messages, Raycast).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

	public class Rigidbody : Component
	{
		internal bool m_kinematic;
		internal bool m_use_gravity = true;
		internal Vector3 m_velocity;
		internal float m_drag;
		internal float m_angular_drag = 0.05f;
		internal float m_mass = 1f;

		public bool isKinematic { get { return m_kinematic; } set { m_kinematic = value; } }
		public bool useGravity { get { return m_use_gravity; } set { m_use_gravity = value; } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public float drag { get { return m_drag; } set { m_drag = value; } }
		public float angularDrag { get { return m_angular_drag; } set { m_angular_drag = value; } }

		/// <summary>
		/// Bodies never sleep in this stub, so there is nothing to wake; Unity wakes a sleeping
		/// body here.
		/// </summary>
		public void WakeUp() { }

		// Pushes the body away from the explosion point (moved down by upwardsModifier), falling off
		// linearly to zero at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			if (m_kinematic) return;
			Vector3 center = transform.position;
			Vector3 dir = center - (explosionPosition - Vector3.up * upwardsModifier);
			float distance = dir.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 n = distance > 1e-5f ? dir / distance : Vector3.up;
			float dv = explosionForce * falloff;
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) dv /= m_mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) dv *= Time.fixedDeltaTime;
			// Only the velocity changes; Unity applies the force at a point of the body, so it can
			// also set it spinning.
			m_velocity += n * dv;
		}
	}

	// Every collider is an axis-aligned box in world space.
	public class Collider : Component
	{
		internal bool m_enabled = true;
		internal bool m_is_trigger;
		internal readonly int m_id = ++s_next_id;
		static int s_next_id;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get { return m_is_trigger; } set { m_is_trigger = value; } }
		public virtual Bounds bounds { get { return box(Vector3.zero, Vector3.one); } }

		internal Bounds box(Vector3 center, Vector3 size)
		{
			Transform t = m_go.m_transform;
			Vector3 s = Vector3.Scale(size, t.lossyScale);
			// Rotation moves the centre but never turns the box, so a rotated collider keeps its
			// unrotated size; Unity's bounds enclose the rotated box.
			return new Bounds(t.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
		}

		// The Rigidbody on this object or the nearest ancestor.
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = m_go.m_transform; t != null; t = t.m_parent)
					foreach (Component c in t.m_go.m_components)
						if (c is Rigidbody rb && !c.m_destroyed) return rb;
				return null;
			}
		}

		internal bool in_play { get { return m_enabled && !m_destroyed && !m_go.m_destroyed && m_go.m_active && !m_go.in_prefab; } }
	}

	public class BoxCollider : Collider
	{
		internal Vector3 m_center = Vector3.zero;
		internal Vector3 m_size = Vector3.one;

		public Vector3 size { get { return m_size; } set { m_size = value; } }
		public override Bounds bounds { get { return box(m_center, m_size); } }
	}

	public class CharacterJoint : Component
	{
		internal Rigidbody m_connected_body;

		public Rigidbody connectedBody { get { return m_connected_body; } set { m_connected_body = value; } }
	}

	public class Collision
	{
		readonly Collider m_collider;

		internal Collision(Collider other) { m_collider = other; }
		public Collider collider { get { return m_collider; } }
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		internal Vector3 m_point;

		public Collider collider { get { return m_collider; } }
		public Vector3 point { get { return m_point; } }
	}

	public static class Physics
	{
		internal static readonly List<Collider> s_colliders = new List<Collider>();
		static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
		static Dictionary<(int, int), (Collider, Collider, bool)> s_contacts = new Dictionary<(int, int), (Collider, Collider, bool)>();
		const float CONTACT_SKIN = 0.001f;

		public static Vector3 gravity { get { return s_gravity; } set { s_gravity = value; } }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in s_colliders)
			{
				if (!c.in_play || ((1 << c.m_go.m_layer) & layerMask) == 0) continue;
				float t;
				if (!ray_box(ray, c.bounds, out t) || t > distance || t >= best) continue;
				best = t;
				hitInfo.m_collider = c;
				hitInfo.m_point = ray.GetPoint(t);
			}
			return hitInfo.m_collider != null;
		}

		// Slab test; a box that contains the ray's origin is not hit (as Unity).
		static bool ray_box(Ray ray, Bounds b, out float hit)
		{
			Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) { hit = 0f; return false; }
					continue;
				}
				double t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			hit = (float)tmin;
			return tmax >= tmin && tmin >= 0;
		}

		internal static void reset()
		{
			s_colliders.Clear();
			s_contacts.Clear();
			s_gravity = new Vector3(0f, -9.81f, 0f);
		}

		static bool overlap(Bounds a, Bounds b, float skin)
		{
			Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
			return a0.x < b1.x + skin && b0.x < a1.x + skin && a0.y < b1.y + skin && b0.y < a1.y + skin && a0.z < b1.z + skin && b0.z < a1.z + skin;
		}

		// One fixed step: dynamic bodies fall and rest on solid colliders that have no Rigidbody (or are
		// pushed out sideways); then the begun and ended overlaps send OnTriggerEnter/OnCollisionEnter
		// and OnTriggerExit. There are no joints: a body that a joint held in Unity needs useGravity off.
		internal static void step()
		{
			float dt = Time.fixedDeltaTime;
			List<Collider> live = new List<Collider>();
			Dictionary<Collider, Rigidbody> owner = new Dictionary<Collider, Rigidbody>(ReferenceEqualityComparer.Instance);
			Dictionary<Rigidbody, List<Collider>> bodies = new Dictionary<Rigidbody, List<Collider>>(ReferenceEqualityComparer.Instance);
			List<Bounds> solids = new List<Bounds>();
			foreach (Collider c in s_colliders)
			{
				if (!c.in_play) continue;
				live.Add(c);
				Rigidbody rb = c.attachedRigidbody;
				owner[c] = rb;
				if (rb == null) { if (!c.m_is_trigger) solids.Add(c.bounds); continue; }
				if (!bodies.TryGetValue(rb, out List<Collider> own)) bodies[rb] = own = new List<Collider>();
				if (!c.m_is_trigger) own.Add(c);
			}
			foreach (var kv in bodies)
			{
				Rigidbody rb = kv.Key;
				if (rb.m_kinematic || !rb.m_go.m_active) continue;
				if (rb.m_use_gravity) rb.m_velocity += s_gravity * dt;
				if (rb.m_drag > 0f) rb.m_velocity *= Math.Max(0f, 1f - rb.m_drag * dt);
				Transform t = rb.m_go.m_transform;
				List<Bounds> before = kv.Value.ConvertAll(c => c.bounds);
				t.position = t.position + rb.m_velocity * dt;
				foreach (Bounds s in solids)
				{
					for (int i = 0; i < kv.Value.Count; i++)
					{
						Bounds b = kv.Value[i].bounds;
						if (!overlap(b, s, 0f)) continue;
						if (before[i].min.y >= s.max.y - 0.01f && rb.m_velocity.y <= 0f)
						{
							t.position = t.position + new Vector3(0f, s.max.y - b.min.y, 0f);
							rb.m_velocity = Vector3.zero;
						}
						else
						{
							float px = Math.Min(b.max.x - s.min.x, s.max.x - b.min.x);
							float pz = Math.Min(b.max.z - s.min.z, s.max.z - b.min.z);
							if (px <= pz)
							{
								t.position = t.position + new Vector3(b.center.x < s.center.x ? -px : px, 0f, 0f);
								rb.m_velocity.x = 0f;
							}
							else
							{
								t.position = t.position + new Vector3(0f, 0f, b.center.z < s.center.z ? -pz : pz);
								rb.m_velocity.z = 0f;
							}
						}
					}
				}
			}

			var now = new Dictionary<(int, int), (Collider, Collider, bool)>();
			var bounds = new Dictionary<Collider, Bounds>(ReferenceEqualityComparer.Instance);
			foreach (Collider c in live) bounds[c] = c.bounds;
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = owner[a], rbb = owner[b];
					// Any pair with at least one Rigidbody counts, so a kinematic body touching a
					// collider without one gets OnCollisionEnter here; Unity sends collision
					// messages only when a non-kinematic body is involved, though trigger messages
					// still go.
					if ((ra == null && rbb == null) || ra == (object)rbb) continue;
					if (!overlap(bounds[a], bounds[b], CONTACT_SKIN)) continue;
					var key = a.m_id < b.m_id ? (a.m_id, b.m_id) : (b.m_id, a.m_id);
					now[key] = (a, b, a.m_is_trigger || b.m_is_trigger);
				}
			var old = s_contacts;
			s_contacts = now;
			foreach (var kv in now)
			{
				if (old.ContainsKey(kv.Key)) continue;
				var (a, b, trigger) = kv.Value;
				if (trigger) { notify(a, "OnTriggerEnter", b); notify(b, "OnTriggerEnter", a); }
				else { notify(a, "OnCollisionEnter", new Collision(b)); notify(b, "OnCollisionEnter", new Collision(a)); }
			}
			foreach (var kv in old)
			{
				if (now.ContainsKey(kv.Key)) continue;
				var (a, b, trigger) = kv.Value;
				// Ended solid contacts send nothing and no Stay message is ever sent, while Unity
				// also sends OnCollisionExit and the Stay messages.
				if (!trigger || !a.in_play || !b.in_play) continue;
				notify(a, "OnTriggerExit", b);
				notify(b, "OnTriggerExit", a);
			}
		}

		// To the collider's object, and to its Rigidbody's object when that is another one.
		static void notify(Collider target, string message, object arg)
		{
			if (!target.in_play) return;
			GameObject go = target.m_go;
			Rigidbody rb = target.attachedRigidbody;
			send_all(go, message, arg);
			if (rb != null && rb.m_go != go) send_all(rb.m_go, message, arg);
		}

		static void send_all(GameObject go, string message, object arg)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) Engine.send(mb, message, arg);
		}
	}
}
