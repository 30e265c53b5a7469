using UnityEngine;

/// <summary>
/// Keeps one Flurry session open while the app is in the foreground.
/// </summary>
public class Flurry : MonoBehaviour {
	bool flurry_sent;
	// Use this for initialization
	void Start () 
	{
		start_flurry();
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			end_flurry();
		}
		else
		{
			start_flurry();
		}
	}

	void OnApplicationQuit()
	{
		end_flurry();
	}

	void start_flurry()
	{
		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY");
		// Reset so the next pause or quit closes this new session.
		flurry_sent = false;
	}

	void end_flurry()
	{
		if(!flurry_sent)//Should only be called one time, even though "OnApplicationQuit()" and "OnApplicationPause()" could call it at the same time on some phones
		{
			FlurryAndroid.onEndSession();
			flurry_sent = true;
		}
	}
}
