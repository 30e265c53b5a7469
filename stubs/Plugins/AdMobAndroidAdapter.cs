// Stand-in for the AdMob Android plugin adapter (AdMobAndroidAdapter): keeps and logs the banner's state; no ad is shown.
using UnityEngine;

// Sits on the object named "AdMobAndroidManager", which lives across scenes.
public class AdMobAndroidAdapter : MonoBehaviour
{
	public enum BannerState { NONE, CREATED, SHOWN, HIDDEN, REMOVED }

	public BannerState banner_state { get; private set; }

	void Awake()
	{
		name = "AdMobAndroidManager";
		DontDestroyOnLoad(gameObject);
	}

	public void create_banner()
	{
		set_state(BannerState.CREATED);
	}

	public void hide_banner(bool hide)
	{
		if (banner_state == BannerState.NONE)
			Debug.Log("AdMob: no banner to " + (hide ? "hide" : "show"));
		else
			set_state(hide ? BannerState.HIDDEN : BannerState.SHOWN);
	}

	public void permanently_remove_ads()
	{
		set_state(BannerState.REMOVED);
	}

	private void set_state(BannerState state)
	{
		if (banner_state == BannerState.REMOVED)
			return;
		banner_state = state;
		Debug.Log("AdMob: banner " + state.ToString().ToLower());
	}
}
