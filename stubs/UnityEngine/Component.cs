// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (messages, coroutines, Invoke), yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;

		internal void check()
		{
			if (m_destroyed || m_go == null || m_go.m_destroyed)
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}

		public override string name
		{
			get { return m_go != null ? m_go.m_name : m_name; }
			set { if (m_go != null) m_go.m_name = value; else m_name = value; }
		}

		public GameObject gameObject { get { check(); return m_go; } }
		public Transform transform { get { check(); return m_go.m_transform; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value) { gameObject.send_message(methodName, value, true); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_awake;
		internal bool m_on;       // OnEnable sent and not yet OnDisable
		internal bool m_started;

		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; refresh(); }
		}

		internal bool live { get { return !m_destroyed && m_go != null && !m_go.m_destroyed && !m_go.in_prefab; } }

		// Brings the Awake/OnEnable/OnDisable state in line with the flags; tolerates handlers that
		// change the flags again (each step re-reads them).
		internal void refresh()
		{
			// While a scene is being built, nothing is sent here. Awake and OnEnable wait for
			// Engine.start_scene after the build. In Unity, by contrast, AddComponent on an active
			// object sends them at once.
			if (Engine.s_building) return;
			if (!m_awake && live && m_go.m_active)
			{
				m_awake = true;
				Engine.send(this, "Awake");
			}
			bool want = m_awake && live && m_go.m_active && m_enabled;
			if (want == m_on) return;
			m_on = want;
			Engine.send(this, want ? "OnEnable" : "OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!live || !m_go.m_active)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return new Coroutine(this, routine) { m_done = true };
			}
			Coroutine c = new Coroutine(this, routine);
			Engine.s_coroutines.Add(c);
			c.step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.find_method(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void StopAllCoroutines() { Engine.stop_coroutines(this); }

		public void Invoke(string methodName, float time) { Engine.add_invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.add_invoke(this, methodName, time, repeatRate); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal double m_wait_until;
		internal int m_wait_frame;
		internal List<Coroutine> m_waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

		// Runs the routine up to its next yield and records what it waits for.
		internal void step()
		{
			if (m_done) return;
			if (!m_owner.live || !m_owner.m_go.m_active) { finish(); return; }
			bool more;
			try { more = m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { finish(); return; }
			m_wait = m_routine.Current;
			m_wait_frame = Time.s_frame;
			if (m_wait is WaitForSeconds w) m_wait_until = Time.s_time + w.m_seconds;
			else if (m_wait is Coroutine inner)
			{
				if (inner.m_done) { step(); return; }
				(inner.m_waiters ??= new List<Coroutine>()).Add(this);
			}
		}

		internal void finish()
		{
			if (m_done) return;
			m_done = true;
			if (m_waiters == null) return;
			List<Coroutine> waiters = m_waiters;
			m_waiters = null;
			foreach (Coroutine c in waiters) if (!c.m_done && c.m_wait == this) c.step();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
