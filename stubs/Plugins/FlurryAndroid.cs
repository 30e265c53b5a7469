// Stand-in for the Flurry analytics Android plugin (FlurryAndroid): logs and counts sessions.
using UnityEngine;

public static class FlurryAndroid
{
	public static int sessions_started { get; private set; }
	public static int sessions_ended { get; private set; }

	public static void onStartSession(string apiKey)
	{
		sessions_started++;
		Debug.Log("FlurryAndroid: session started");
	}

	public static void onEndSession()
	{
		sessions_ended++;
		Debug.Log("FlurryAndroid: session ended");
	}
}
