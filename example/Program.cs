// The start: does the engine's part. Registers a builder per scene, loads the menu, the first scene as on the
// device, then runs the commands read from standard input, one a line (see README.md).
using System.Globalization;
using UnityEngine;

public static class Program
{
	static bool s_quit;

	// Ends the program once the app has quit (the game's Application.Quit, or `quit`), as on a device.
	class QuitWatcher : MonoBehaviour
	{
		void OnApplicationQuit() { s_quit = true; }
	}

	public static void Main(string[] args)
	{
		string data = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "data");
		int width = 800, height = 1280;
		for (int i = 0; i < args.Length; ++i)
		{
			if (args[i] == "--data")
				data = args[++i];
			else if (args[i] == "--screen")
			{
				string[] wh = args[++i].Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
			}
		}
		System.IO.Directory.CreateDirectory(data);
		Host.SetDataPath(data);
		Host.SetScreen(width, height);

		RegisterScenes();

		GameObject watcher = new GameObject("QuitWatcher");
		Object.DontDestroyOnLoad(watcher);
		watcher.AddComponent<QuitWatcher>();

		// The scene appears with its first frame, which also starts what its Starts instantiated.
		Host.LoadScene("MainScreen");
		Host.Frame();
		string line;
		while (!s_quit && (line = System.Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			System.Console.WriteLine("> " + line);
			Command(line);
		}
		if (!s_quit)
			Host.Quit();
	}

	// One builder per scene, as the engine's build settings list them.
	public static void RegisterScenes()
	{
		Host.RegisterScene("MainScreen", MenuScene.Build);
		Host.RegisterScene("Loading", LoadingScene.Build);
		Host.RegisterScene("Halloween", MachineScene.Halloween); Host.RegisterScene("Harvest", MachineScene.Harvest);
	}

	// Runs one command line of the start (see README.md).
	public static void Command(string line)
	{
		string[] w = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "wait":
				Host.Run(F(w[1]));
				break;
			case "press":
				Press(line.Substring(6).Trim());
				break;
			case "touch":
				Touch(new Vector2(F(w[1]), F(w[2])), F(w[3]));
				break;
			case "stick":
				Stick(F(w[1]), F(w[2]), F(w[3]));
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				Host.Frame();
				break;
			case "pause":
				Host.Pause(true);
				break;
			case "resume":
				Host.Pause(false);
				break;
			case "show":
				Show();
				break;
			case "prefs":
				Prefs();
				break;
			case "quit":
				Host.Quit();
				break;
			default:
				System.Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// Taps the UI control on the shown object NAME, then runs one frame so a tap's Invoke lands.
	static void Press(string name)
	{
		GameObject go = GameObject.Find(name);
		go = go && Shown(go) ? go : null;
		AutoSpriteControlBase control = go ? go.GetComponent<AutoSpriteControlBase>() : null;
		if (!control)
		{
			System.Console.WriteLine(go ? name + " has no control" : "no shown object " + name);
			return;
		}
		control.Tap();
		Host.Frame();
	}

	// A touch at pixel position: Began for one frame, held for the rest of SECONDS, Ended for one frame, then none.
	static void Touch(Vector2 position, float seconds)
	{
		Input.SetTouches(new Touch(position, TouchPhase.Began));
		Host.Frame();
		Input.SetTouches(new Touch(position, TouchPhase.Stationary));
		Host.Run(seconds - Time.fixedDeltaTime);
		Input.SetTouches(new Touch(position, TouchPhase.Ended));
		Host.Frame();
		Input.SetTouches();
	}

	// Holds the joystick deflected by (x, y) in -1..1: a touch at that point of the joystick's square.
	static void Stick(float x, float y, float seconds)
	{
		JoystickManager joystick = JoystickManager.get_instance();
		if (!joystick)
		{
			System.Console.WriteLine("no joystick in this scene");
			return;
		}
		Touch(joystick.get_screen_position(new Vector2(x, y)), seconds);
	}

	// The scene, the device category, each panel manager's current panel, where the screen-ratio layout put the
	// objects it moves, and the text of every visible TextMesh.
	static void Show()
	{
		System.Console.WriteLine("scene: " + Application.loadedLevelName);
		if (ScalabilityManager.get_instance())
			System.Console.WriteLine("device: " + ScalabilityManager.get_instance().get_current_device_category());
		foreach (UIPanelManager manager in Object.FindObjectsOfType<UIPanelManager>())
			System.Console.WriteLine("panel " + manager.name + ": " + (manager.CurrentPanel ? manager.CurrentPanel.name : "(none)"));
		System.Collections.Generic.HashSet<GameObject> moved = new System.Collections.Generic.HashSet<GameObject>();
		foreach (AndroidResizeManager manager in Object.FindObjectsOfType<AndroidResizeManager>())
			foreach (string list in new[] { "m_resize_list", "m_resize_list_remove_ads" })
				foreach (AndroidResize resize in Kit.Get<AndroidResize[]>(manager, list) ?? new AndroidResize[0])
					foreach (AndroidResizeItem item in resize.get_resize_item_list())
					{
						GameObject go = item.get_game_object();
						if (!go || !moved.Add(go))
							continue;
						Vector3 p = go.transform.localPosition;
						System.Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "layout {0}: ({1:F2}, {2:F2}, {3:F2})", go.name, p.x, p.y, p.z));
					}
		foreach (TextMesh text in Object.FindObjectsOfType<TextMesh>())
			if ((!text.renderer || text.renderer.enabled) && Shown(text.gameObject))
				System.Console.WriteLine("text " + text.name + ": " + text.text);
	}

	// On screen: it and all its parents are active, so what a panel that is not current holds stays hidden, however
	// its items switch themselves on (the kit keeps such panels off screen).
	static bool Shown(GameObject go)
	{
		for (Transform t = go.transform; t; t = t.parent)
			if (!t.gameObject.active)
				return false;
		return true;
	}

	// PlayerPrefs has no listing member and its file is only written on save, so the live store is read.
	static void Prefs()
	{
		System.Collections.IDictionary prefs = (System.Collections.IDictionary)typeof(PlayerPrefs)
			.GetField("s_values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		foreach (System.Collections.DictionaryEntry e in prefs)
			System.Console.WriteLine(e.Key + " = " + System.Convert.ToString(e.Value, CultureInfo.InvariantCulture));
	}
}
