// Stand-in for the Unity engine (UnityEngine): the host API (scenes, frame loop, pause/quit) and the engine's scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// Application.persistentDataPath; PlayerPrefs (re)loaded from DIR/playerprefs.txt.
		public static void SetDataPath(string dir)
		{
			Directory.CreateDirectory(dir);
			Application.s_data_path = dir;
			PlayerPrefs.load();
		}

		public static void SetScreen(int width, int height) { Screen.s_width = width; Screen.s_height = height; }

		public static void RegisterScene(string name, Action build) { Engine.s_scenes[name] = build; }

		// Now: destroy the objects not kept by DontDestroyOnLoad, build, set loadedLevelName,
		// start the scene (all Awakes, then OnEnables, then Starts).
		public static void LoadScene(string name)
		{
			if (!Engine.s_scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			PlayerPrefs.save();
			Engine.flush_destroys();
			foreach (GameObject go in Engine.s_objects.ToArray())
				if (go && go.m_transform.m_parent == null && !go.m_persistent && !go.m_prefab) Engine.destroy_now(go);
			Engine.compact();
			Engine.s_building = true;
			try { build(); }
			finally { Engine.s_building = false; }
			Application.s_level_name = name;
			Engine.start_scene();
		}

		// Not in Unity: makes a root object and everything ever under it a prefab asset: it gets no
		// messages, no physics, is not found by Find/FindObjectsOfType/Camera.main, survives scene
		// loads; Instantiate makes live scene copies of it (active if the prefab object is active).
		public static GameObject MakePrefab(GameObject go)
		{
			go.m_prefab = true;
			return go;
		}

		public static void Frame()
		{
			Time.s_frame++;
			// Time moves by exactly 1/50 s per Frame, whatever the wall-clock time, so frame 100
			// gives time 2.0. In Unity, Time.time follows the real time that passes between
			// frames.
			Time.s_time = Time.s_frame / 50.0;

			// Fixed step.
			Physics.step();
			Engine.resume(c => c.m_wait is WaitForFixedUpdate && c.m_wait_frame < Time.s_frame);

			// Update (Start first for behaviours that have not started).
			foreach (MonoBehaviour b in Engine.s_behaviours.ToArray())
			{
				if (!b.m_on) continue;
				if (!b.m_started) { b.m_started = true; Engine.send(b, "Start"); }
				if (b.m_on) Engine.send(b, "Update");
			}

			// Invokes, then coroutines waiting on time or a frame.
			foreach (Engine.Invocation inv in Engine.s_invokes.ToArray())
			{
				if (inv.m_cancelled) continue;
				if (!inv.m_owner.live) { inv.m_cancelled = true; continue; }
				if (inv.m_due > Time.s_time + 1e-6) continue;
				if (inv.m_repeat > 0f) inv.m_due += inv.m_repeat; else inv.m_cancelled = true;
				Engine.invoke(inv.m_method, inv.m_owner, null);
			}
			Engine.s_invokes.RemoveAll(i => i.m_cancelled);
			Engine.resume(c => c.m_wait_frame < Time.s_frame &&
				(c.m_wait is WaitForSeconds ? c.m_wait_until <= Time.s_time + 1e-6 : !(c.m_wait is WaitForFixedUpdate || c.m_wait is WaitForEndOfFrame || c.m_wait is Coroutine)));

			// End of frame.
			Engine.resume(c => c.m_wait is WaitForEndOfFrame && c.m_wait_frame <= Time.s_frame);
			Engine.flush_destroys();
			Engine.compact();
			Input.end_frame();
			// A pending quit only broadcasts OnApplicationQuit and saves PlayerPrefs. Objects
			// stay, and later Frame calls run as before. In Unity, Application.Quit ends a built
			// player.
			if (Application.s_quit_pending) { Application.s_quit_pending = false; Quit(); }
			if (Application.s_pending_level != null)
			{
				string level = Application.s_pending_level;
				Application.s_pending_level = null;
				LoadScene(level);
			}
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 50.0);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Pause(bool paused)
		{
			Engine.broadcast("OnApplicationPause", paused);
			if (paused) PlayerPrefs.save();
		}

		public static void Quit()
		{
			Engine.broadcast("OnApplicationQuit", null);
			PlayerPrefs.save();
		}

		public static void Reset()
		{
			foreach (GameObject go in Engine.s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			Engine.s_objects.Clear();
			Engine.s_behaviours.Clear();
			Engine.s_coroutines.Clear();
			Engine.s_invokes.Clear();
			Engine.s_destroy_queue.Clear();
			Engine.s_building = false;
			Physics.reset();
			Application.s_pending_level = null;
			Application.s_quit_pending = false;
			Application.s_level_name = "";
			Time.s_frame = 0;
			Time.s_time = 0.0;
			Input.reset();
			Random.s_rng = new System.Random(0);
			PlayerPrefs.load();
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly List<Object> s_destroy_queue = new List<Object>();
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static bool s_building;

		internal sealed class Invocation
		{
			internal MonoBehaviour m_owner;
			internal MethodInfo m_method;
			internal double m_due;
			internal float m_repeat;
			internal bool m_cancelled;
		}

		// Methods by name, public or private, the most derived class first.
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo find_method(Type type, string name, int arg_count)
		{
			if (s_methods.TryGetValue((type, name, arg_count), out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && (arg_count < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == arg_count)) { found = m; break; }
			return s_methods[(type, name, arg_count)] = found;
		}

		// Exceptions in game code are logged and the frame goes on, as in Unity.
		internal static object invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		internal static void send(Behaviour b, string message)
		{
			MethodInfo m = find_method(b.GetType(), message, 0);
			if (m != null) invoke(m, b, null);
		}

		internal static void send(Component target, string message, object arg)
		{
			MethodInfo m = find_method(target.GetType(), message, 1);
			if (m != null) invoke(m, target, new object[] { arg });
		}

		internal static void broadcast(string message, object arg)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.live || !b.m_go.m_active) continue;
				if (arg == null) send(b, message); else send(b, message, arg);
			}
		}

		internal static void start_scene()
		{
			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (!b.m_awake && b.live && b.m_go.m_active) { b.m_awake = true; send(b, "Awake"); }
			foreach (MonoBehaviour b in list) b.refresh();
			foreach (MonoBehaviour b in list)
				if (b.m_on && !b.m_started) { b.m_started = true; send(b, "Start"); }
		}

		internal static void resume(Predicate<Coroutine> ready)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (!c.m_done && ready(c)) c.step();
		}

		internal static void stop_coroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (c.m_owner == (object)owner) c.finish();
		}

		internal static void add_invoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			MethodInfo m = find_method(owner.GetType(), name, 0);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
			s_invokes.Add(new Invocation { m_owner = owner, m_method = m, m_due = Time.s_time + time, m_repeat = repeat });
		}

		internal static void destroy(Object obj)
		{
			if (!obj) return;
			if (obj.m_destroy_pending) return;
			obj.m_destroy_pending = true;
			s_destroy_queue.Add(obj);
		}

		internal static void flush_destroys()
		{
			while (s_destroy_queue.Count > 0)
			{
				Object[] queue = s_destroy_queue.ToArray();
				s_destroy_queue.Clear();
				foreach (Object o in queue) destroy_now(o);
			}
		}

		internal static void destroy_now(Object obj)
		{
			if (obj.m_destroyed) return;
			// Neither branch sends OnDestroy: a Behaviour only gets OnDisable, and only if it was
			// enabled. Unity also sends OnDestroy to each destroyed script that had been awakened.
			if (obj is GameObject go)
			{
				disable_tree(go);
				if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				mark_tree(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c is Behaviour b && b.m_on) { b.m_on = false; send(b, "OnDisable"); }
				mark(c);
				c.m_go.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}

		static void disable_tree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is Behaviour b && b.m_on) { b.m_on = false; send(b, "OnDisable"); }
			foreach (Transform child in go.m_transform.m_children.ToArray()) disable_tree(child.m_go);
		}

		static void mark_tree(GameObject go)
		{
			foreach (Component c in go.m_components) mark(c);
			foreach (Transform child in go.m_transform.m_children) mark_tree(child.m_go);
			go.m_destroyed = true;
		}

		static void mark(Component c)
		{
			c.m_destroyed = true;
			if (c is MonoBehaviour mb)
			{
				stop_coroutines(mb);
				foreach (Invocation i in s_invokes) if (i.m_owner == (object)mb) i.m_cancelled = true;
			}
		}

		internal static void compact()
		{
			s_objects.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
			Physics.s_colliders.RemoveAll(c => c.m_destroyed);
		}
	}
}
