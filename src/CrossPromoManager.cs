using UnityEngine;

/// <summary>
/// Bridges to the Android cross-promo library; a single instance survives scene loads and is
/// reached through get_instance().
/// </summary>
public class CrossPromoManager : MonoBehaviour
{
    public AndroidJavaClass crossPromoManager;
    public AndroidJavaObject crossPromoManagerInstance;
    public AndroidJavaObject currentActivity;
	private bool m_should_poll_crosspromo_featured_app = true;
	private string app_id = "YOUR_CROSSPROMO_APP_ID";

	private static CrossPromoManager s_instance = null;
	// Use this for initialization
	void Start()
	{
		// The static instance is only set in Start, so get_instance() returns null until this
		// object's first frame.
		s_instance = this;
		DontDestroyOnLoad(this);
		name = "CrossPromoManager";
		
		JavaVM.AttachCurrentThread();
  		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		crossPromoManager = new AndroidJavaClass("com.gamecircus.crosspromo.CrossPromoManager");
		crossPromoManager.CallStatic( "createInstance", currentActivity, app_id, SystemInfo.deviceUniqueIdentifier);//pass the application's ID
		crossPromoManagerInstance = crossPromoManager.CallStatic<AndroidJavaObject>("getInstance");
	}

	/// <summary>
	/// Invoked by name with the server's running total as text; int.Parse throws on non-numeric
	/// input, so nothing is credited then.
	/// </summary>
	public void points_from_server(string a_points)
	{
		int points = int.Parse (a_points);
		Debug.Log("------------------------------------------------------------------------------ points_from_server = " + points);
		string CROSS_PROMO_POINTS_USED = "CrossPromo Points Used";

		// Outside the menu and loading scenes the live Player is credited; Find returns null if no
		// object is named "Player", and SendMessage on it then throws.
		if(!Application.loadedLevelName.Contains("MainScreen") && !Application.loadedLevelName.Contains("Loading"))
		{
			GameObject player_object = GameObject.Find("Player");
			player_object.SendMessage( "redeem_crosspromo_points", points );
		}
		else
		{
			// The server total is cumulative, so only the part above what was already stored is
			// credited: total 30 with 25 stored gives 5.
			int current_points_redeemed = Mathf.Max(0, PlayerPrefs.GetInt(CROSS_PROMO_POINTS_USED, 0) );
			int new_points_aqquired = Mathf.Max(0, points - current_points_redeemed);
			
			int last_scene_played_index = PlayerPrefs.GetInt("Main::last_machine_played", 0);
			// An unsaved machine defaults to 20 consumables, matching the default read elsewhere.
			int current_value = (int) Mathf.Max(0, PlayerPrefs.GetInt("scene" + last_scene_played_index + "::curr_consumables", 20) );
			
			// Max keeps the stored total from dropping if the server reports less, so the same
			// points are never credited twice.
			PlayerPrefs.SetInt(CROSS_PROMO_POINTS_USED, Mathf.Max(points,current_points_redeemed));
			PlayerPrefs.SetInt("scene" + last_scene_played_index + "::curr_consumables", current_value + new_points_aqquired);

		}
	}

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
			crossPromoManagerInstance.Call( "sleep" );//While the application is in pause, no connection with the CrossPromo server wll be perfomed to save bandwidth and battery
        }
        else
        {
            crossPromoManagerInstance.Call( "wakeUp" );//Restore the CrossPromo service when checking the sevrer for available crossPromoId image
			// Resuming allows one more featured-app display per session.
			m_should_poll_crosspromo_featured_app = true;
        }

    }
    public static CrossPromoManager get_instance()
	{
		return s_instance;
	}

	public void start_cross_promo()
	{
		Debug.Log ("--------------------------------------------------------------------------- Starting xpromo.");

		// The flag is checked first so the Java availability call is skipped once an app has been
		// shown.
		if(m_should_poll_crosspromo_featured_app && crossPromoManagerInstance.Call<bool>( "isFeaturedAppAvailable") )
		{
			crossPromoManagerInstance.Call("showFeaturedApp");//Open the Banner Image from the CrossPromo server which was loaded from the Cross Promo service OnCreate(), and display it on the phones screen				
			m_should_poll_crosspromo_featured_app = false;
		}
	}
}
