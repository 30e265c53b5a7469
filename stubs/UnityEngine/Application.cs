// Stand-in for the Unity engine (UnityEngine): Application, Time, Debug, PlayerPrefs, Screen, SystemInfo, iPhoneSettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_data_path;
		internal static string s_level_name = "";
		internal static string s_pending_level;
		internal static bool s_quit_pending;

		// A real writable directory; the host sets it (Host.SetDataPath), else a fresh temp directory.
		public static string persistentDataPath
		{
			get
			{
				if (s_data_path == null)
				{
					s_data_path = Path.Combine(Path.GetTempPath(), "standin-data-" + Environment.ProcessId);
					Directory.CreateDirectory(s_data_path);
				}
				return s_data_path;
			}
		}

		public static string loadedLevelName { get { return s_level_name; } }

		// The load happens at the end of the frame (see Host.Frame).
		public static AsyncOperation LoadLevelAsync(string levelName) { s_pending_level = levelName; return new AsyncOperation(); }

		// On a device this ends the app: here OnApplicationQuit and the PlayerPrefs save run at the end of the frame.
		public static void Quit() { Debug.Log("Application.Quit()"); s_quit_pending = true; }

		// The stand-in services answer locally, so the device counts as online.
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction { }

	public static class Time
	{
		internal static int s_frame;
		internal static double s_time;

		public static float time { get { return (float)s_time; } }
		/// <summary>
		/// Fixed at 0.02 seconds for every frame in this stub, whereas Unity reports the real
		/// length of each frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		/// <summary>
		/// Always 1 and read-only in this stub; in Unity timeScale can be set, for example to 0 to
		/// pause game time.
		/// </summary>
		public static float timeScale { get { return 1f; } }
		/// <summary>
		/// Returns the same value as Time.time here, while Unity's realtimeSinceStartup counts real
		/// time whatever the timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_time; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	// Kept in memory; saved to DATA/playerprefs.txt (one "type<TAB>key<TAB>value" line each, type i/f/s,
	// with \t \n \\ escaped) on Host.Quit, each Host.LoadScene and Host.Pause(true).
	public static class PlayerPrefs
	{
		internal static readonly SortedDictionary<string, object> s_values = new SortedDictionary<string, object>(StringComparer.Ordinal);

		internal static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static float GetFloat(string key, float defaultValue) { return s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static string GetString(string key, string defaultValue) { return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { s_values[key] = value; }

		static string esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string unesc(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		internal static void save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var kv in s_values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(esc(kv.Key)).Append('\t').Append(esc(value)).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
		}

		internal static void load()
		{
			s_values.Clear();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = unesc(parts[1]), value = unesc(parts[2]);
				if (parts[0] == "i") s_values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[0] == "f") s_values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else s_values[key] = value;
			}
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 800 by 1280 unless the host changes these fields, whereas Unity reports the
		/// device's actual screen size.
		/// </summary>
		internal static int s_width = 800;
		internal static int s_height = 1280;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
	}

	public static class SystemInfo
	{
		// Not "UnityEditor", so the game behaves as on a device.
		public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
	}

	public enum iPhoneGeneration { Unknown }

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}
}
