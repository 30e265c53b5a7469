// Stand-in for the Tapjoy Android plugin (TapjoyAndroid, TapjoyAndroidManager): an offer-wall point total that stays 0
// unless a test sets it; no offers are shown here.
using UnityEngine;

public static class TapjoyAndroid
{
	private static int s_tap_points;

	// Tests only: the point total the offer wall reports.
	public static void set_tap_points_for_test(int points)
	{
		s_tap_points = points;
	}

	public static void init(string appId, string secretKey)
	{
		Debug.Log("TapjoyAndroid: init " + appId);
	}

	// Hands the running total to add_tapjoy_points on the object named "TapjoyAndroidManager".
	public static void getTapPoints()
	{
		GameObject go = GameObject.Find("TapjoyAndroidManager");
		Debug.Log("TapjoyAndroid: " + s_tap_points + " points");
		if (go)
			go.SendMessage("add_tapjoy_points", s_tap_points);
	}

	public static void showOffers()
	{
		Debug.Log("TapjoyAndroid: offer wall requested (no offers here)");
	}
}

// Names its object "TapjoyAndroidManager" (where the points are delivered) and keeps it across scenes.
public class TapjoyAndroidManager : MonoBehaviour
{
	void Awake()
	{
		name = "TapjoyAndroidManager";
		DontDestroyOnLoad(gameObject);
	}
}
