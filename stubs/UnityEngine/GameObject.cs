// Stand-in for the Unity engine (UnityEngine): GameObject (per-object active state, components, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal bool m_active = true;
		internal bool m_persistent;
		internal bool m_prefab;   // set on a prefab's root (Host.MakePrefab)
		internal int m_layer;
		internal string m_tag = "Untagged";
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			m_name = name;
			m_transform = (Transform)add_component(typeof(Transform));
			Engine.s_objects.Add(this);
		}

		internal bool in_prefab
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent) if (t.m_go.m_prefab) return true;
				return false;
			}
		}

		internal void check()
		{
			if (m_destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
		}

		public GameObject gameObject { get { check(); return this; } }
		public Transform transform { get { check(); return m_transform; } }
		/// <summary>
		/// Any int is stored as the layer here. Unity accepts only layers 0 to 31 and logs an error
		/// for any other value.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		/// <summary>
		/// Any string is kept as the tag here. Unity's tag setter throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }

		// Unity 3: the flag is per object; it does not change the children.
		public bool active
		{
			get { return m_active; }
			set
			{
				check();
				if (m_active == value) return;
				m_active = value;
				foreach (Component c in m_components.ToArray())
				{
					if (!value && c is MonoBehaviour mb) Engine.stop_coroutines(mb);
					if (c is Behaviour b) b.refresh();
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			if (active != state)
				return; // an OnEnable switched it off again: its children stay as that left them
			foreach (Transform child in m_transform.m_children.ToArray())
				if (child.m_go) child.m_go.SetActiveRecursively(state);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		internal Component add_component(Type type, bool add_required = true)
		{
			if (add_required)
				foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (GetComponent(req.m_Type0) == null) add_component(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) Engine.s_behaviours.Add(mb);
			if (c is Collider col) Physics.s_colliders.Add(col);
			if (c is Behaviour b) b.refresh();
			return c;
		}

		public T AddComponent<T>() where T : Component { check(); return (T)add_component(typeof(T)); }

		public Component GetComponent(Type type)
		{
			check();
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		// Depth-first pre-order, self first, children in sibling order; inactive objects' own
		// components are skipped unless includeInactive (their children are still visited, Unity 3).
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			check();
			List<T> list = new List<T>();
			collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void collect<T>(GameObject go, bool include_inactive, List<T> list) where T : Component
		{
			if (go.m_active || include_inactive)
				foreach (Component c in go.m_components)
					if (c is T t && !c.m_destroyed) list.Add(t);
			foreach (Transform child in go.m_transform.m_children)
				collect(child.m_go, include_inactive, list);
		}

		// A name with '/' is a path: the object named by its last part, under parents named by the parts before it (a
		// leading '/' starts at a root).
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.s_objects)
				if (go.m_active && !go.m_destroyed && !go.in_prefab && go.on_path(path)) return go;
			return null;
		}

		bool on_path(string[] path)
		{
			Transform t = m_transform;
			for (int i = path.Length - 1; i >= 0; --i, t = t.m_parent)
			{
				if (i == 0 && path.Length > 1 && path[0].Length == 0)
					return t == null;
				if (t == null || t.m_go.m_name != path[i])
					return false;
			}
			return true;
		}

		public void SendMessage(string methodName) { send_message(methodName, null, false); }
		public void SendMessage(string methodName, object value) { send_message(methodName, value, true); }

		internal void send_message(string method_name, object value, bool has_value)
		{
			check();
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed) continue;
				var m = Engine.find_method(c.GetType(), method_name, -1);
				if (m == null) continue;
				received = true;
				var ps = m.GetParameters();
				object arg = has_value ? value : null;
				if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg) && arg is IConvertible)
					arg = Convert.ChangeType(arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				object[] args = ps.Length == 0 ? null : new object[] { arg };
				Engine.invoke(m, c, args);
			}
			if (!received) Debug.LogError("SendMessage " + method_name + " has no receiver!");
		}
	}
}
