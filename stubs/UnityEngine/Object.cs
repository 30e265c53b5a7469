// Stand-in for the Unity engine (UnityEngine): Object (fake-null, names, Instantiate, Destroy), attributes, exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;
		internal bool m_destroy_pending;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && !this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool a_alive = a, b_alive = b;
			if (!a_alive || !b_alive) return a_alive == b_alive;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.instantiate(original, new Pose { pos = position, rot = rotation });
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.instantiate(original, null); }

		public static void Destroy(Object obj) { Engine.destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			// Unity honours this only for a root GameObject or a component on one, and otherwise
			// logs a warning and does nothing; this stub flags the object whether or not it has a
			// parent.
			if (target is Component c) target = c.m_go;
			if (target is GameObject go) go.m_persistent = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (!go || !go.m_active || go.in_prefab) continue;
				if (go is T t) found.Add(t);
				foreach (Component c in go.m_components) if (c is T tc && c) found.Add(tc);
			}
			return found.ToArray();
		}
	}

	internal struct Pose { public Vector3 pos; public Quaternion rot; }

	// Instantiate: deep copy of a GameObject hierarchy with Unity's serialized-field rules
	// (public or [SerializeField] fields; engine components copy all their data fields);
	// references into the copied hierarchy are remapped to the copies.
	internal static class Cloner
	{
		internal static Object instantiate(Object original, Pose? pose)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original as Component)?.m_go;
			if (root == null)
			{
				// An asset (Material, AudioClip, ...): shallow member copy.
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				copy_fields(original, copy, map0);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			Vector3 world_pos = root.m_transform.position;
			Quaternion world_rot = root.m_transform.rotation;
			Vector3 world_scale = root.m_transform.lossyScale;
			bool was_building = Engine.s_building;
			Engine.s_building = true;
			GameObject clone_root;
			try { clone_root = clone_go(root, null, map, pairs); }
			finally { Engine.s_building = was_building; }
			foreach (var p in pairs) copy_fields(p.Key, p.Value, map);
			clone_root.m_name = root.m_name + "(Clone)";
			Transform t = clone_root.m_transform;
			t.m_local_pos = pose.HasValue ? pose.Value.pos : world_pos;
			t.m_local_rot = pose.HasValue ? pose.Value.rot : world_rot;
			t.m_local_scale = world_scale;
			if (!Engine.s_building)
				foreach (var p in pairs) if (p.Value is Behaviour b) b.refresh();
			return (Object)map[original];
		}

		static GameObject clone_go(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.m_name);
			go.m_active = src.m_active;
			go.m_layer = src.m_layer;
			go.m_tag = src.m_tag;
			map[src] = go;
			Transform t = go.m_transform;
			map[src.m_transform] = t;
			t.m_local_pos = src.m_transform.m_local_pos;
			t.m_local_rot = src.m_transform.m_local_rot;
			t.m_local_scale = src.m_transform.m_local_scale;
			if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = go.add_component(c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.m_transform.m_children.ToArray())
				clone_go(child.m_go, t, map, pairs);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] fields_of(Type type)
		{
			if (s_fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
				}
			}
			return s_fields[type] = list.ToArray();
		}

		static readonly object SKIP = new object();

		static void copy_fields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in fields_of(src.GetType()))
			{
				object v = copy_value(f.GetValue(src), map);
				if (v != SKIP) f.SetValue(dst, v);
			}
		}

		static object copy_value(object v, Dictionary<object, object> map)
		{
			// A null array, List or [Serializable]-class field stays null in the clone; Unity's
			// serializer does not keep null for these and gives an empty collection or a default
			// instance instead.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = copy_value(a.GetValue(i), map);
					if (e != SKIP) na.SetValue(e, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) { object ce = copy_value(e, map); nl.Add(ce == SKIP ? null : ce); }
				return nl;
			}
			// The copy takes the runtime type of the value, whereas without SerializeReference
			// Unity serializes such a field as its declared type, so a subclass instance would
			// come back as the base class.
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { }
				copy_fields(v, copy, map);
				return copy;
			}
			return SKIP;
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
