/*
 * Starts the Tapjoy offer service and turns its reported point total into in-game consumables.
 * Each time the app starts or resumes, init_tapJoy initializes the service and then requests
 * points; add_tapjoy_points subtracts what the Tapjoy::scene_ records in PlayerPrefs already hold
 * and grants only the rest. The grant goes to the stored consumables of the last machine played on
 * the menu and loading screens, or to the live Player anywhere else.
 */
using UnityEngine;
using System.Collections;

public class Tapjoy: MonoBehaviour
{
   string m_tap_joy_id;
   string TAPJOY_ID = "YOUR_TAPJOY_APP_ID";
   string SECRET_ID = "YOUR_TAPJOY_SECRET_KEY";

   void Start()
   {
        StartCoroutine( "init_tapJoy" ); 
   }

   public IEnumerator init_tapJoy() 
   {        
       // The waits put one second before the init call and three more before the points request.
       yield return new WaitForSeconds(1.0f);
       TapjoyAndroid.init( TAPJOY_ID, SECRET_ID );
       yield return new WaitForSeconds(3.0f);
       TapjoyAndroid.getTapPoints();
   }
   
   void OnApplicationPause(bool paused)
   {
        if (!paused)
        {   
             StartCoroutine( "init_tapJoy" ); 
        }
   }
        
   public void add_tapjoy_points( int tapjoy_points )
   {
        if(tapjoy_points < 1)//Guard against negative values
            return;
        int previously_added = 0;
        // The records of scenes 0 and 1 and of every scene up to the last machine played are summed.
        for(int i = 0; i <= Mathf.Max(1, PlayerPrefs.GetInt("Main::last_machine_played", 0)); ++i)
            previously_added += PlayerPrefs.GetInt("Tapjoy::scene_" + i, 0);
        // Example: a total of 50 with 30 already recorded grants 20; a total at or below the
        // recorded sum grants nothing.
        int consumables_to_add = tapjoy_points - previously_added;

        if(consumables_to_add < 1)
           return;

        if(Application.loadedLevelName.Contains("MainScreen") || Application.loadedLevelName.Contains("Loading"))
        {
            int last_scene_played_index = PlayerPrefs.GetInt("Main::last_machine_played", 0);
            int current_value = (int) PlayerPrefs.GetInt("scene" + last_scene_played_index + "::curr_consumables", 20);

            int scene_previously_added = PlayerPrefs.GetInt("Tapjoy::scene_" + last_scene_played_index, 0);

            PlayerPrefs.SetInt("scene" + last_scene_played_index + "::curr_consumables", consumables_to_add + current_value);
            PlayerPrefs.SetInt("Tapjoy::scene_" + last_scene_played_index, consumables_to_add + scene_previously_added);
        }
        else
        {
            //Guard if player is not loaded, and cant be referenced yet.
            Player player = Player.get_instance();
            if( player )
            {
                // The record is raised only once a Player is found, so if none exists the points
                // stay ungranted and a later call with the same total can still grant them.
                player.increment_current_consumable(consumables_to_add, false);
                int last_scene_played_index = PlayerPrefs.GetInt("Main::last_machine_played", 0);
                int scene_previously_added = PlayerPrefs.GetInt("Tapjoy::scene_" + last_scene_played_index, 0);

                PlayerPrefs.SetInt("Tapjoy::scene_" + last_scene_played_index, consumables_to_add + scene_previously_added );
            }
        }
   }
   
   public void show_tapjoy()
   {
       TapjoyAndroid.showOffers();
   }
}
