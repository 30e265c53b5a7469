// Each test starts on an empty engine with its own PlayerPrefs folder; the engine is global, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	protected readonly string m_data = Path.Combine(Path.GetTempPath(), "claw-tests", Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Host.SetDataPath(m_data);
		Host.SetScreen(800, 1280);
		Host.Reset();
	}

	/// <summary>Builds a scene the way the engine loads one: fields set before Awake, then Awake, OnEnable, Start.</summary>
	protected static void Scene(Action build)
	{
		Host.RegisterScene("Test", build);
		Host.LoadScene("Test");
	}

	/// <summary>Opens a scene as the start does: its builders registered, the scene loaded, one frame run.</summary>
	protected static void Open(string scene)
	{
		Program.RegisterScenes();
		Host.LoadScene(scene);
		Host.Frame();
	}

	/// <summary>What the run printed: the start's `show` and the billing stand-in's answers go only to the output.</summary>
	protected static string Log(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { run(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	public void Dispose()
	{
		Host.Reset();
		Directory.Delete(m_data, true);
	}
}
