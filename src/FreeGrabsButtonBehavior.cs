/*
 * When pressed with a network connection, opens the Tapjoy offer list and saves the current scene
 * number to PlayerPrefs.
 */
using UnityEngine;

public class FreeGrabsButtonBehavior : MonoBehaviour 
{
	void OnPress()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) { return; }
		
		TapjoyAndroid.showOffers();
		
		GameBase game_base = GameBase.get_instance();
	    PlayerPrefs.SetInt("Main::last_machine_played", game_base.get_scene_number());
	}
}
