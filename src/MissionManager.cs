/*
 * Runs the mission sequence. init collects global, normal and prerequisite missions from child
 * objects, sorts each set by object name, initializes them and starts a coroutine that lets
 * unlocked prerequisites interrupt play. One current mission is tracked, with at most one paused
 * mission behind it and a queue of prerequisites waiting to run. handle_mission_change detects
 * completion, shows the complete screen and ignores further changes until the screen's OK handler
 * starts the next mission and pays the reward. Completion bits, current and paused missions and a
 * loop-reset count are saved to PlayerPrefs per scene, and post_init must run after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manager responsible for starting/progressing/ending/saving/loading missions.
/// </summary>
public class MissionManager : MonoBehaviour
{
    // Singleton instance
    private static MissionManager s_instance = null;

    /// <summary>
    /// Compared in post_init with the version read from PlayerPrefs; only version_changed writes it
    /// back.
    /// </summary>
    private const int INSTANCE_DATA_VERSION = 2;

    /// <summary>
    /// Seconds between prerequisite scans. The first scan also waits this long after init.
    /// </summary>
    [SerializeField] private float m_time_between_prereq_checks = 20f;

    [SerializeField] private GameObject m_normal_mission_parent;
    [SerializeField] private GameObject m_prerequisite_mission_parent;

    [SerializeField] private Mission m_first_non_tutorial_mission;
    
    private Mission[] m_global_missions; // global missions that cross mode boundaries
    private Mission[] m_missions; // missions on this arcade
    private Mission[] m_prerequisite_missions;
    /// <summary>
    /// Lowest prerequisite index that check_prereqs scans. handle_mission_change moves it forward
    /// past a run of completed prerequisites.
    /// </summary>
    private int m_first_prerequisite_index;

    private Mission m_current_mission; // current mission being played
    private Mission m_paused_mission; // mission that was paused due to other mission(s) being completed

    /// <summary>
    /// Prerequisites that became ready while the current mission could not be interrupted or the
    /// complete screen was pending. interrupt_mission adds no duplicates, and start_next_mission
    /// serves them before anything else.
    /// </summary>
    private Queue<Mission> m_queued_missions = new Queue<Mission>();
    /// <summary>
    /// True from a mission's completion until the complete screen's OK handler runs. While set,
    /// handle_mission_change returns at once and interrupt_mission queues instead of interrupting.
    /// </summary>
    private bool m_waiting_for_complete_screen_to_finish = false;
    /// <summary>
    /// Set by each handle_mission_change that passes the waiting check and cleared by the OK
    /// handler, so a second OK press without a new mission change does nothing.
    /// </summary>
    private bool m_mission_complete_screen_resume_handled = true;

    /// <summary>
    /// One bit per prerequisite index, set when that prerequisite completes. interrupt_mission
    /// checks it and the save writes it; load_instance_data replaces it with the stored bits.
    /// </summary>
    private BitArray m_prerequisite_completion_status;

    private bool m_arrow_tutorial_showing;


    /// <summary>
    /// Number of times the loop of non-tutorial missions has been reset; it is saved per scene.
    /// </summary>
    private int m_num_times_missions_reset;
    /// <summary>
    /// Stays 0 when no version was ever stored. load_instance_data then treats the data as older
    /// than versioning.
    /// </summary>
    private int m_loaded_instance_data_version;


    /// <summary>
    /// The first instance to wake becomes the singleton; a later one only logs an error and leaves
    /// s_instance unchanged.
    /// </summary>
    public void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one MissionManager in scene");
        }
    }

    /// <summary>
    /// Singleton accessor
    /// </summary>
    public static MissionManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Both mission parent references must be set, because their children are read without a null
    /// check. The global set is optional and found by object name.
    /// </summary>
    public void init()
    {
        if (m_first_non_tutorial_mission == null)
        {
            Debug.LogWarning("FIRST NON TUTORIAL RESTART LOOP MISSION NOT SET!!!");
        }

        GameObject global_obj = GameObject.Find("GlobalMissions");
        if (global_obj != null)
        {
            m_global_missions = global_obj.GetComponentsInChildren<Mission>();
        }
        m_missions = m_normal_mission_parent.GetComponentsInChildren<Mission>();
        m_prerequisite_missions = m_prerequisite_mission_parent.GetComponentsInChildren<Mission>();
        if (m_missions.Length == 0)
        {
            Debug.LogWarning("There are no missions on this arcade!");
        }

        // Sorting comes before init so each normal mission's index follows the name order.
        init_missions_array(m_global_missions);
        init_missions_array(m_missions);
        init_missions_array(m_prerequisite_missions);

        // Sized from the prerequisite count; load_instance_data later replaces it with the stored
        // bits.
        m_prerequisite_completion_status = new BitArray(m_prerequisite_missions.Length);

        if (m_global_missions != null)
        {
            for (int i = 0; i < m_global_missions.Length; ++i)
            {
                // Global and prerequisite missions get index -1 here. A prerequisite takes over a
                // real slot index only when interrupt_mission or start_next_mission re-initializes
                // it.
                m_global_missions[i].init(-1);
                m_global_missions[i].set_global_mission_index(i);
            }
        }
        for (int i = 0; i < m_missions.Length; ++i)
        {
            m_missions[i].init(i);
        }
        for (int i = 0; i < m_prerequisite_missions.Length; ++i)
        {
            m_prerequisite_missions[i].init(-1);
            m_prerequisite_missions[i].set_prerequisite_mission_index(i);
        }

        MissionCompleteScreen screen = GameUIManager.get_instance().get_mission_complete_screen();
        if (screen != null)
        {
            // Pressing OK on the complete screen is what moves play on to the next mission.
            screen.register_ok_pressed_handler(handle_mission_complete_screen_resume);
        }
        else
        {
            Debug.LogWarning("Mission manager tried to register a handler in mission complete screen but got invalid reference");
        }

        StartCoroutine(check_prereqs_coroutine());
    }

    /// <summary>
    /// Must run after load_instance_data, because the comparison uses the version just read and
    /// version_changed reads the restored current mission.
    /// </summary>
    public void post_init()
    {
        if (m_loaded_instance_data_version != INSTANCE_DATA_VERSION)
        {
            version_changed(m_loaded_instance_data_version, INSTANCE_DATA_VERSION);
        }
    }

    private void init_missions_array(Mission[] missions_array)
    {
        if (missions_array == null)
        {
            return;
        }

        // Ordering is by object name as a string, not by number. For example, "Mission10" sorts
        // before "Mission2", so names decide play order and index.
        Array.Sort(missions_array, delegate(Mission a, Mission b) { return a.name.CompareTo(b.name); });
    }

    /// <summary>
    /// Start playing mission experience
    /// </summary>
    /// <param name="restart"></param>
    /// <param name="is_interrupting_mission"></param>
    /// <param name="should_bring_up_mission_screen"></param>
    public void start(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen)
    {
        // Does nothing while no current mission is set.
        if (m_current_mission != null)
        {
            if (m_current_mission.get_progress() < 1f)
            {
                // A mission that may not pop up outside the game waits for the main panel before
                // it starts. An already complete mission is skipped forward, and
                // start_next_mission calls back into start with the new mission.
                if (m_current_mission.can_pop_up_outside_of_game())
                {
                    start_and_display_new_mission_if_applicable(restart, is_interrupting_mission, should_bring_up_mission_screen);
                }
                else
                {
                    StartCoroutine(bring_up_mission_screen_when_in_main_panel(restart, is_interrupting_mission, should_bring_up_mission_screen));
                }
            }
            else
            {
                start_next_mission();
            }
        }
    }

    /// <summary>
    /// Starts the mission and attaches the change handler. It then calls the handler once directly,
    /// so the HUD and info screen show the new mission at once. The is_interrupting_mission flag
    /// becomes the HUD animation flag.
    /// </summary>
    private void start_and_display_new_mission_if_applicable(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen)
    {
        m_current_mission.start(restart);
        if (should_bring_up_mission_screen)
        {
            bring_up_mission_screen();
        }

        m_current_mission.register_state_change_handler(handle_mission_change);
        handle_mission_change(m_current_mission, is_interrupting_mission);
    }

    public void check_prereqs()
    {
        // Prerequisites below m_first_prerequisite_index are not scanned. Each entry that is not
        // current, not complete and whose prerequisites are met goes to interrupt_mission, which
        // either swaps it in or queues it.
        for (int i = m_first_prerequisite_index; i < m_prerequisite_missions.Length; ++i)
        {
            if (m_prerequisite_missions[i] != m_current_mission && 
                !m_prerequisite_missions[i].is_mission_complete() && 
                m_prerequisite_missions[i].meets_prerequisites())
            {
                interrupt_mission(m_prerequisite_missions[i]);
            }
        }
    }

    private IEnumerator check_prereqs_coroutine()
    {
        // Waits first and checks second, so the scan repeats every m_time_between_prereq_checks
        // seconds for as long as the manager exists.
        while (gameObject != null)
        {
            yield return new WaitForSeconds(m_time_between_prereq_checks);
            check_prereqs();
        }
    }

    private IEnumerator bring_up_mission_screen_when_in_main_panel(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen)
    {
        GameUIManager gui_mgr = GameUIManager.get_instance();
        if (gui_mgr != null)
        {
            // Without a GameUIManager there is nothing to wait for, so the mission starts
            // immediately.
            yield return StartCoroutine(gui_mgr.wait_until_main_panel_is_active());
        }
        start_and_display_new_mission_if_applicable(restart, is_interrupting_mission, should_bring_up_mission_screen);
    }

    /// <summary>
    /// Expects a paused mission to exist, because its progress is read without a null check. The
    /// paused mission becomes current and the HUD and info bars are set to its progress.
    /// </summary>
    public void resume_mission()
    {
        m_current_mission = m_paused_mission;
        set_mission_bar_values(m_current_mission.get_progress());
        m_paused_mission = null;
    }


    public Mission get_current_mission()
    {
        return m_current_mission;
    }

    /// <summary>
    /// Update mission HUD with current mission text and progress
    /// </summary>
    /// <param name="should_animate">should stars animate from previous milestone to new milestone?</param>
    public void refresh_mission_hud(bool should_animate)
    {
        if (m_current_mission != null)
        {
            MissionHUD hud = GameUIManager.get_instance().get_mission_hud();
            if (hud != null)
            {
                // The animation flag is true when an interrupting mission is being shown.
                hud.set_text(m_current_mission.get_short_description(), m_current_mission.get_progress_text(), should_animate);
            }
        }
    }

    /// <summary>
    /// Update mission info screen with current mission text, progress and reward
    /// </summary>
    public void refresh_mission_info_screen()
    {
        if (m_current_mission != null)
        {
            MissionInfoScreen screen = GameUIManager.get_instance().get_mission_info_screen();
            if (screen != null)
            {
                screen.set_text(m_current_mission.get_description(), m_current_mission.get_progress_text());
                screen.set_reward(m_current_mission.get_reward());
            }
        }
    }

    private void interrupt_mission(Mission mission)
    {
        // Indexed by the mission's prerequisite slot. A bit set by an earlier completion stops it
        // from interrupting again.
        if (m_prerequisite_completion_status[mission.get_prerequisite_mission_index()])
        {
            return; // mission is already complete (likely while other popups were on screen)
        }

        // An interruption needs a current mission that allows it and no pending complete screen.
        // Otherwise the mission joins the queue once.
        if (!m_current_mission.is_not_interruptable() && !m_waiting_for_complete_screen_to_finish)
        {
            MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_MISSION_INTERRUPTED);
            // The current mission is interruptable and we are not busy trying to show the completion screen so interrupt the mission now
            m_paused_mission = m_current_mission;
            // The handler is detached before pausing so the paused mission's changes no longer
            // reach handle_mission_change.
            m_paused_mission.unregister_state_change_handler(handle_mission_change);
            m_paused_mission.pause();
            // The interrupter is initialized with the paused mission's index, so it takes over
            // that slot.
            mission.init(m_current_mission.get_index());
            m_current_mission = mission;
            showArrow(false);
            // The interrupter starts fresh, the HUD animates and the info screen is not opened.
            start(false, true, false);
        }
        else if (!m_queued_missions.Contains(mission))
        {
            m_queued_missions.Enqueue(mission);
        }
    }

    /// <summary>
    /// Bring up mission complete screen
    /// </summary>
    public IEnumerator bring_up_mission_complete_screen(Mission next_mission)
    {
        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if (game_ui_manager != null)
        {
            // Waits until the main panel is up and no arrow menu is open before showing the reward
            // screen.
            yield return StartCoroutine(game_ui_manager.wait_until_main_panel_is_active_and_no_arrow_menus());

            // almost no other screens are visible at this point, so put in the missions screen
            MissionCompleteScreen screen = game_ui_manager.get_mission_complete_screen();
            if (screen != null && m_current_mission != null)
            {
                // The reward shown is the finished mission's reward. The next mission is the one
                // chosen by peek_next_mission when the completion was detected.
                screen.bring_in(m_current_mission.get_reward(), next_mission);
            }
            else
            {
                Debug.LogWarning("Mission manager tried to bring in mission complete screen but got invalid reference");
            }
        }
    }

    /// <summary>
    /// Bring up mission info screen
    /// </summary>
    public void bring_up_mission_screen()
    {
        GameUIManager gui_manager = GameUIManager.get_instance();
        if (gui_manager != null)
        {
            MissionInfoScreen screen = gui_manager.get_mission_info_screen();
            if (screen != null)
            {
                screen.bring_in();
            }
            else
            {
                Debug.LogWarning("Mission manager tried to bring in mission info screen but got invalid reference");
            }
        }
        else
        {
            Debug.LogWarning("Mission manager tried to bring in mission complete screen but got invalid reference");
        }
    }

    public void handle_mission_complete_screen_resume()
    {
        // Returns unless a mission change has happened since the last OK press, so repeated
        // presses or calls cannot advance twice.
        if (!m_mission_complete_screen_resume_handled)
        {
            return;
        }

        m_waiting_for_complete_screen_to_finish = false;
        m_mission_complete_screen_resume_handled = false;

        // Save off the current mission before starting a new one because the new one will change 'm_current_mission'
        Mission mission_that_just_ended = m_current_mission;

        // The next mission starts first and the finished mission is rewarded afterwards, using the
        // reference saved before m_current_mission was replaced.
        start_next_mission();

        if (mission_that_just_ended != null)
        {
            mission_that_just_ended.give_reward();
        }
    }
    
    private void start_next_mission()
    {
        // Picks in priority order: queued prerequisites, then the paused mission, then the first
        // not-started global mission, then the first not-started normal mission, and finally the
        // non-tutorial loop after a reset.
        if (m_queued_missions.Count > 0)
        {
            // Assumes a current mission exists; the dequeued mission inherits its slot index.
            int index = m_current_mission.get_index();
            m_current_mission = m_queued_missions.Dequeue();
            m_current_mission.init(index);
            set_mission_bar_values(0f);
            start(false, true, false);
        }
        else if (m_paused_mission)
        {
            resume_mission();
            // Restarting with restart true lets the resumed mission keep its own progress;
            // BonusUsedMission, for example, keeps its count.
            start(true, false, false);
        }
        else
        {
            m_current_mission = find_first_not_started_mission_in_array(m_global_missions);
            if (m_current_mission == null)
            {
                m_current_mission = find_first_not_started_mission_in_array(m_missions);
            }
            if (m_current_mission == null)
            {
                // restart the restart-loop missions
                reset_non_tutorial_missions();

                // After the reset, the first non-tutorial mission is the one that starts the loop
                // again.
                m_current_mission = m_first_non_tutorial_mission; // after reset the lattermost mission will be the first non-tutorial mission
            }
            set_mission_bar_values(0f);
            start(false, false, false);
        }
    }

    private Mission find_first_not_started_mission_in_array(Mission[] missions)
    {
        if (missions != null)
        {
            for (int i = 0; i < missions.Length; ++i)
            {
                // Searches in the name-sorted array order, skips destroyed or null entries and
                // returns the first with status NOT_STARTED, or null when there is none.
                if (missions[i] && missions[i].get_status() == Mission.MissionStatus.NOT_STARTED)
                {
                    return missions[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Follows the same priority order as start_next_mission without changing any state, so the
    /// complete screen can show what comes next.
    /// </summary>
    private Mission peek_next_mission()
    {
        if (m_queued_missions.Count > 0)
        {
            return m_queued_missions.Peek();
        }
        if (m_paused_mission)
        {
            return m_paused_mission;
        }
        Mission next = find_first_not_started_mission_in_array(m_global_missions);
        if (next != null)
        {
            return next;
        }
        next = find_first_not_started_mission_in_array(m_missions);
        if (next == null) // will hit this if all still-standing missions are either in-progress or paused behind other missions
        {
            // start_next_mission would reset the loop and pick this mission, so it is returned
            // here without resetting.
            return m_first_non_tutorial_mission;
        }
        return next;
    }

    /// <summary>
    /// Resets both the info screen bar and the HUD bar. Each missing screen is logged; nothing
    /// happens when there is no GameUIManager.
    /// </summary>
    private void set_mission_bar_values(float bar_value)
    {
        GameUIManager gui_manager = GameUIManager.get_instance();
        if (gui_manager != null)
        {
            MissionInfoScreen screen = gui_manager.get_mission_info_screen();
            if (screen != null)
            {
                screen.reset_bar(bar_value);
            }
            else
            {
                Debug.LogWarning("Mission manager tried to reset mission info screen bar but got invalid reference");
            }

            MissionHUD hud = gui_manager.get_mission_hud();
            if (hud != null)
            {
                hud.reset_bar(bar_value);
            }
            else
            {
                Debug.LogWarning("Mission manager tried to reset mission HUD bar but got invalid reference");
            }
        }
    }

    private IEnumerator bring_up_mission_complete_screen_after_seconds_coroutine(Mission next_mission, float wait_time)
    {
        // The next mission was chosen when the wait began, not when it ends.
        yield return new WaitForSeconds(wait_time);
        StartCoroutine(bring_up_mission_complete_screen(next_mission));
    }

    /// <summary>
    /// This one-argument form is the one attached to missions as the state change handler, and it
    /// always reports no interruption.
    /// </summary>
    private void handle_mission_change(Mission mission)
    {
        handle_mission_change(mission, false);
    }

    /// <summary>
    /// Callback to be called by missions when their objective changes (i.e. progress is made)
    /// </summary>
    /// <param name="mission">Mission that changed</param>
    public void handle_mission_change(Mission mission, bool is_interrupting_mission)
    {
        // After a completion, further changes are ignored until the complete screen's OK handler
        // clears the flag.
        if (m_waiting_for_complete_screen_to_finish)
        {
            return;
        }

        m_mission_complete_screen_resume_handled = true;

        // A mismatch is only logged; the rest of the method works on m_current_mission.
        if (mission != m_current_mission)
        {
            Debug.LogWarning("mission mismatch: current mission is " + m_current_mission.name + " but mission changed is " + mission.name);
        }

        refresh_mission_hud(is_interrupting_mission);
        refresh_mission_info_screen();

        // Completion means progress of at least 1.
        if (m_current_mission.get_progress() >= 1f)
        {
            showArrow(true);
            // Current mission complete so prepare to pop up the mission end screen
            if (m_current_mission != null)
            {
                // The start index moves only when the finished mission is the prerequisite at that
                // index. It then skips every following prerequisite that reports complete and
                // stops at the first one that does not.
                if (m_current_mission.is_prerequisite_mission_with_index(m_first_prerequisite_index))
                {
                    while (m_first_prerequisite_index < m_prerequisite_missions.Length)
                    {
                        if (!m_prerequisite_missions[m_first_prerequisite_index].is_mission_complete())
                        {
                            break;
                        }
                        ++m_first_prerequisite_index;
                    }
                }

                // Set before end and the handler removal, so any change reported from here on is
                // ignored until OK is pressed.
                m_waiting_for_complete_screen_to_finish = true;

                if (m_current_mission.is_prerequisite_mission())
                {
                    // Recording the bit keeps interrupt_mission from queuing or running this
                    // prerequisite again, and the save stores it.
                    set_prerequisite_mission_complete(m_current_mission.get_prerequisite_mission_index());
                }

                m_current_mission.end();
                m_current_mission.unregister_state_change_handler(handle_mission_change);

                // A positive delay postpones the complete screen by that many seconds; zero or
                // less shows it as soon as the UI allows.
                float wait_to_pop_up_next_after_finished = m_current_mission.get_wait_to_pop_up_next_after_finished();
                if (wait_to_pop_up_next_after_finished > 0f)
                {
                    StartCoroutine(bring_up_mission_complete_screen_after_seconds_coroutine(peek_next_mission(), wait_to_pop_up_next_after_finished));
                }
                else
                {
                    StartCoroutine(bring_up_mission_complete_screen(peek_next_mission()));
                }
            }
            else
            {
                Debug.LogWarning("attempted to handle change on nonexistent current mission");
            }
        }
    }

    /// <summary>
    /// The index must be within the bit array's length.
    /// </summary>
    private void set_prerequisite_mission_complete(int index)
    {
        m_prerequisite_completion_status[index] = true;
    }

    /// <summary>
    /// Matches by mission identifier, not by array position, and returns the first match or null.
    /// </summary>
    private Mission get_mission_with_identifier_in_array(Mission[] missions, int id)
    {
        if (missions != null)
        {
            foreach (Mission mission in missions)
            {
                if (mission && mission.get_mission_identifier() == id)
                {
                    return mission;
                }
            }
        }
        return null;
    }

    public void save_instance_data(int scene)
    {
        // A pending complete screen is resolved before saving: the reward is given and the next
        // mission started, so the saved state never sits between two missions.
        if (m_waiting_for_complete_screen_to_finish)
        {
            handle_mission_complete_screen_resume();
        }

        // Completion bits are indexed by mission identifier. An identifier that MathHelper.within
        // rejects for the array length is logged and not saved.
        BitArray global_completion_status = null;
        BitArray normal_completion_status = new BitArray(m_missions.Length);
        
        if (m_global_missions != null)
        {
            global_completion_status = new BitArray(m_global_missions.Length);

            foreach (Mission mission in m_global_missions)
            {
                if (mission && mission.is_mission_complete())
                {
                    int id = mission.get_mission_identifier();
                    if (MathHelper.within(id, 0, global_completion_status.Length))
                    {
                        global_completion_status[id] = true;
                    }
                    else
                    {
                        Debug.LogWarning("completion state of mission " + mission.name + " cannot be saved because its ID (" + id + ") is out of bounds.");
                    }
                }
            }
        }
        foreach (Mission mission in m_missions)
        {
            if (mission && mission.is_mission_complete())
            {
                int id = mission.get_mission_identifier();
                if (MathHelper.within(id, 0, normal_completion_status.Length))
                {
                    normal_completion_status[id] = true;
                }
                else
                {
                    Debug.LogWarning("completion state of mission " + mission.name + " cannot be saved because its ID (" + id + ") is out of bounds.");
                }
            }
        }

        if (m_current_mission)
        {
            // The value -1 marks an empty slot; load_instance_data treats a missing or negative
            // global entry as no global mission.
            int global_mission = -1;
            int normal_mission = -1;
                // With a paused mission, the paused one is stored as the normal or the global mission
                // it is, and the current one, an interrupter, is known by its prerequisite index or
                // is the global mission.
                if (m_paused_mission)
            {
                if (m_paused_mission.is_global_mission())
                {
                    global_mission = m_paused_mission.get_mission_identifier();
                }
                else
                {
                    normal_mission = m_paused_mission.get_mission_identifier();
                }
                m_paused_mission.save_instance_data(scene);
            }
            // A global current mission overwrites the global slot. A non-global current mission is
            // stored as the normal mission only when nothing is paused, because with a paused
            // mission it is the interrupter.
            if (m_current_mission.is_global_mission())
            {
                global_mission = m_current_mission.get_mission_identifier();
            }
            else if (!m_paused_mission)
            {
                normal_mission = m_current_mission.get_mission_identifier();
            }

            // The global mission slot is shared by all scenes, while the normal mission and
            // prerequisite entries are kept per scene.
            PlayerPrefs.SetInt("MissionManager::global_mission_id", global_mission);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::normal_mission_id", normal_mission);
            
            // load_instance_data reads -1 here as no interrupting prerequisite.
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::prerequisite_mission", m_current_mission.get_prerequisite_mission_index());
            m_current_mission.save_instance_data(scene);
        }
        else
        {
            PlayerPrefs.SetInt("MissionManager::global_mission_id", -1);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::normal_mission_id", -1);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::prerequisite_mission", -1);
        }

        // Global completion bits are shared across scenes; they are passed as null when no global
        // missions exist.
        UnityHelper.save_bitarray_with_prefix("MissionManager::global_completion_status_", global_completion_status);
        UnityHelper.save_bitarray_with_prefix("MissionManager::scene_" + scene + "::normal_completion_status_", normal_completion_status);
        UnityHelper.save_bitarray_with_prefix("MissionManager::scene_" + scene + "::prereq_completion_status_", m_prerequisite_completion_status);

        PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::num_times_missions_reset", m_num_times_missions_reset);
    }

    /// <summary>
    /// Restores state written by save_instance_data and also reads older keys. It needs init to
    /// have filled the mission arrays first.
    /// </summary>
    public void load_instance_data(int scene)
    {
        m_loaded_instance_data_version = PlayerPrefs.GetInt("MissionManager::INSTANCE_DATA_VERSION", 0);
        
        // With no saved key this defaults to 0, not -1, so a global mission with identifier 0 is
        // then looked up.
        int global_mission_id = PlayerPrefs.GetInt("MissionManager::global_mission_id", 0);
        // When no normal mission id is stored, the older keys are summed. For example,
        // current_mission 4 plus current_mission_complete 1 gives 5; with neither key stored the
        // result is -1 + 0 = -1.
        int normal_mission_id = PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::normal_mission_id",
                                              PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::current_mission", -1) +
                                                  PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::current_mission_complete", 0));

        if (m_loaded_instance_data_version == 0) // pre instance data versioning
        {
            // For data older than versioning, every normal mission whose identifier is below the
            // restored id is marked complete. With id 5, identifiers 0 to 4 are marked.
            foreach (Mission m in m_missions)
            {
                if (m != null && m.get_mission_identifier() < normal_mission_id)
                {
                    // this will prevent any bonus challenge or prerequisite missions from popping up prematurely.
                    // if the user was actually playing a challenge, they will probably have it while we wait to increment
                    // to the version number, but we cant recover from that anyway given they had no instance data version.
                    m.set_status(Mission.MissionStatus.COMPLETE);
                }
            }
        }
        int prerequisite_mission = PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::prerequisite_mission", -1);
        // Read before a loop reset below adds one to it and saves it.
        m_num_times_missions_reset = PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::num_times_missions_reset", m_num_times_missions_reset);

        // Missing bits load as false, and each array is sized to the current mission count.
        BitArray normal_completion_status = UnityHelper.load_bitarray_with_prefix("MissionManager::scene_" + scene + "::normal_completion_status_", m_missions.Length, false);
        m_prerequisite_completion_status = UnityHelper.load_bitarray_with_prefix("MissionManager::scene_" + scene + "::prereq_completion_status_", m_prerequisite_missions.Length, false);

        if (m_global_missions != null)
        {
            BitArray global_completion_status = UnityHelper.load_bitarray_with_prefix("MissionManager::global_completion_status_", m_global_missions.Length, false);
            foreach (Mission mission in m_global_missions)
            {
                if (mission)
                {
                    int id = mission.get_mission_identifier();
                    if (MathHelper.within(id, 0, global_completion_status.Length))
                    {
                        if (global_completion_status[id])
                        {
                            mission.set_status(Mission.MissionStatus.COMPLETE);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("completion state of mission " + mission.name + " cannot be loaded because its ID (" + id + ") is out of bounds.");
                    }
                }
            }
        }
        foreach (Mission mission in m_missions)
        {
            if (mission)
            {
                int id = mission.get_mission_identifier();
                if (MathHelper.within(id, 0, normal_completion_status.Length))
                {
                    if (normal_completion_status[id])
                    {
                        mission.set_status(Mission.MissionStatus.COMPLETE);
                    }
                }
                else
                {
                    Debug.LogWarning("completion state of mission " + mission.name + " cannot be loaded because its ID (" + id + ") is out of bounds.");
                }
            }
        }
        for (int i = 0; i < m_prerequisite_missions.Length; ++i)
        {
            Mission mission = m_prerequisite_missions[i];
            if (mission)
            {
                if (MathHelper.within(i, 0, 128)) // 128 is the max that will get masked off in save step above
                {
                    if (m_prerequisite_completion_status[i])
                    {
                        mission.set_status(Mission.MissionStatus.COMPLETE);
                    }
                }
                else
                {
                    Debug.LogWarning("completion state of prereq mission " + mission.name + " cannot be loaded because its index (" + i + ") is out of bounds.");
                }
            }
        }

        Mission correct_global_mission = null;
        if (global_mission_id >= 0)
        {
            correct_global_mission = get_mission_with_identifier_in_array(m_global_missions, global_mission_id);
        }
        Mission correct_normal_mission = get_mission_with_identifier_in_array(m_missions, normal_mission_id);
        // When the saved normal mission is not found, the first not-started one is used. If every
        // mission is started, the loop is reset and the search repeated.
        if (correct_normal_mission == null)
        {
            correct_normal_mission = find_first_not_started_mission_in_array(m_missions);
            if (correct_normal_mission == null)
            {
                reset_non_tutorial_missions();

                correct_normal_mission = find_first_not_started_mission_in_array(m_missions);
                if (correct_normal_mission == null)
                {
                    Debug.LogWarning("could not obtain a mission to load as current!");
                }
            }
        }

        // Without an interrupting prerequisite, a saved global mission becomes current and the
        // normal mission waits paused behind it.
        if (prerequisite_mission == -1)
        {
            if (correct_global_mission == null)
            {
                m_current_mission = correct_normal_mission;
            }
            else
            {
                m_paused_mission = correct_normal_mission;
                m_current_mission = correct_global_mission;
            }
        }
        else
        {
            // The interrupting prerequisite resumes as current, with the global mission it
            // interrupted, or else the normal mission, paused behind it.
            m_paused_mission = correct_global_mission == null ? correct_normal_mission : correct_global_mission;
            // An index outside the prerequisite array is logged, and the mission that would have
            // been paused becomes current instead.
            if (MathHelper.within(prerequisite_mission, 0, m_prerequisite_missions.Length))
            {
                m_current_mission = m_prerequisite_missions[prerequisite_mission];
            }
            else
            {
                Debug.LogError("prerequisite_mission = " + prerequisite_mission + ", m_prerequisite_missions.Length = " + m_prerequisite_missions.Length);
                m_current_mission = m_paused_mission;
                m_paused_mission = correct_global_mission;
            }
        }

        // Each mission restores its own data only after the manager has chosen its role.
        if (m_paused_mission)
        {
            m_paused_mission.load_instance_data(scene);
        }
        if (m_current_mission)
        {
            m_current_mission.load_instance_data(scene);
            // A current mission that loads already complete is moved past at once.
            if (m_current_mission.is_mission_complete())
            {
                start_next_mission();
            }
        }
        else
        {
            Debug.LogError("ended load with null mission!");
        }
    }

    private void version_changed(int from_version, int to_version)
    {
        // A restored prerequisite whose prerequisites no longer hold gives way to the paused
        // mission; this assumes a paused mission exists.
        if (m_current_mission.is_prerequisite_mission() && !m_current_mission.meets_prerequisites())
        {
            resume_mission();
        }
        
        // Storing the new version means this runs only once per version change.
        PlayerPrefs.SetInt("MissionManager::INSTANCE_DATA_VERSION", to_version);
    }

    private void reset_non_tutorial_missions()
    {
        // When no first non-tutorial mission is set, the first mission in name order is used in
        // its place, if there is one.
        if (m_first_non_tutorial_mission == null)
        {
            Debug.LogError("attempting to restart missions but no reference to first non-tutorial mission exists");
            if (m_missions != null && m_missions.Length > 0)
            {
                m_first_non_tutorial_mission = m_missions[0]; // hope we didnt make the tutorial missions the last ones
            }
            else
            {
                Debug.LogError("cannot recover from this!");
            }
        }
        bool found_first_non_tutorial_mission_in_list = false;
        // Resets every mission from the first non-tutorial one to the end of the name-sorted
        // array. For sorted missions T1, T2, M1, M2 with M1 as the first non-tutorial mission, M1
        // and M2 are reset and the tutorials are left alone.
        foreach (Mission mission in m_missions)
        {
            if (mission == m_first_non_tutorial_mission)
            {
                found_first_non_tutorial_mission_in_list = true;
            }
            if (found_first_non_tutorial_mission_in_list)
            {
                mission.reset();
            }
        }
        if (!found_first_non_tutorial_mission_in_list)
        {
            Debug.LogError("could not find first non-tutorial mission in normal missions list");
        }

        // The count is raised even when no mission was found and reset.
        ++m_num_times_missions_reset; // so we can show different text to the use next start-through
        GameBase game_base = GameBase.get_instance();
        if (game_base != null)
        {
            // Saves at once, so the reset and the new count are stored immediately.
            save_instance_data(game_base.get_scene_number());
        }
        else
        {
            Debug.LogError("could not get GameBase!");
        }
    }
    
    //
    // prototype: missions tutorial
    //
    public void showArrow( bool completing )
    {
        if( m_current_mission != null )
        {
            // On completion any running tutorial state is cleared before a new arrow may be shown.
            if( completing )
            {
                notShowingTutorial();
            }

            MainSubHUDManager.Arrows a = m_current_mission.getTutorialArrow();
            if( a != MainSubHUDManager.Arrows.NONE )
            {
                // The arrow shows only in the phase its flag selects: at completion when
                // getTutorialArrowShowOnComplete is true, or on interruption when it is false.
                if( ( completing && m_current_mission.getTutorialArrowShowOnComplete() ) || ( !completing && !m_current_mission.getTutorialArrowShowOnComplete() ) )
                {
                    m_arrow_tutorial_showing = true;
                    GameUIManager.get_instance().get_main_sub_hud_manager().showMenu(a);
                    StartPulsatingTutorialObject();
                }
            }
        }
    }

    /// <summary>
    /// Clearing the flag stops the pulse only after the current grow-and-shrink cycle finishes.
    /// </summary>
    public void notShowingTutorial()
    {
        m_arrow_tutorial_showing = false;
        StopPulsatingTutorialObject();
    }
    
    public bool isShowingTutorial()
    {
        return m_arrow_tutorial_showing;
    }

    /// <summary>
    /// m_pulsating keeps the pulse coroutine looping; m_pulsating_base_scale is the scale it
    /// returns to.
    /// </summary>
    private bool m_pulsating;
    private Vector3 m_pulsating_base_scale;
    private void StartPulsatingTutorialObject()
    {
        GameObject obj = m_current_mission.getTutorialArrowPulsateObject();
        if( obj != null )
        {
            // The scale at start is kept so the coroutine can restore it when the pulse stops.
            m_pulsating_base_scale = obj.transform.localScale;
            m_pulsating = true;
            StartCoroutine("StartPulsatingTutorialObjectCoroutine");
        }
    }

    private void StopPulsatingTutorialObject()
    {
        m_pulsating = false;
    }

    private IEnumerator StartPulsatingTutorialObjectCoroutine()
    {
        const float PULSE_AMOUNT = 1.2f;
        const float m_scale_over_time_duration = 0.4f;

        GameObject pBtn = m_current_mission.getTutorialArrowPulsateObject();
        // If the flag was cleared before this coroutine runs, the object is left untouched.
        if( m_pulsating )
        {
            pBtn.transform.localScale = m_pulsating_base_scale;
            // The flag is checked only between whole cycles, so a stop request lets the current
            // grow and shrink finish first.
            while( m_pulsating )
            {
                // Scale Up
                for (float t = 0f; t < 1; t += Time.fixedDeltaTime / m_scale_over_time_duration)
                {
                    yield return new WaitForFixedUpdate();
                    // Each half lasts about 0.4 seconds of fixed steps. With a fixed step of 0.02,
                    // t rises by 0.05 per step over 20 steps. Because t stays below 1, the last
                    // step lands near 0.95, just short of the full 1.2 scale.
                    pBtn.transform.localScale = Vector3.Lerp(m_pulsating_base_scale, m_pulsating_base_scale * PULSE_AMOUNT, t);
                }
                
				// Scale Down
				for (float t = 0f; t < 1; t += Time.fixedDeltaTime / m_scale_over_time_duration)
                {
                    yield return new WaitForFixedUpdate();
                    pBtn.transform.localScale = Vector3.Lerp(m_pulsating_base_scale * PULSE_AMOUNT, m_pulsating_base_scale, t);
                }
            }
            // Resets to the scale recorded when pulsing started.
            pBtn.transform.localScale = m_pulsating_base_scale;
        }
    }
   
    //
    // eof tutorial
    //

    //
    // forcing completion
    //
    public void FORCE_MISSION_COMPLETE()
    {
        if( m_current_mission != null )
        {
            // A progress of 1 is what handle_mission_change treats as completion.
            m_current_mission.set_progress( 1f );
        }
    }
}
