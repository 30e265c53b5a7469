/*
 * Counts uses of one chosen bonus type and reports them to the base mission as a fraction of a
 * target count through set_progress. start subscribes bonus_used_handler to BonusManager and pause
 * unsubscribes it, using the same one of the two events, chosen by a serialized flag. The count
 * survives a restart but is zeroed on a fresh start. It is saved and loaded per scene through
 * PlayerPrefs under the mission's own key prefix.
 */
using UnityEngine;

/// <summary>
/// Mission completed by using bonus 'X' times
/// </summary>
public class BonusUsedMission : Mission
{
    [SerializeField] BonusManager.BonusTypes m_bonus_type;
    [SerializeField] int m_num_times;
    /// <summary>
    /// When true, the handler is attached to BonusManager's finished-using event instead of its
    /// used event, in both start and pause.
    /// </summary>
    [SerializeField] bool m_increment_count_on_finish;

    private int m_use_count;
    
    public override void init(int mission_id)
    {
        base.init(mission_id);
        // A target below 1 is only logged; the mission still runs, and the division in
        // bonus_used_handler then uses that value as is.
        if (m_num_times < 1)
        {
            Debug.LogError("Invalid number of times (" + m_num_times + ") set on bonus mission " + gameObject.name);
        }
    }

    public override void start(bool restart)
    {
        base.start(restart);
        // A restart keeps the count reached before the pause; only a fresh start zeroes it.
        if (!restart)
        {
            m_use_count = 0;
        }

        BonusManager bonus_manager = BonusManager.get_instance();
        if (bonus_manager)
        {
            if (m_increment_count_on_finish)
            {
                bonus_manager.register_bonus_finished_using_handler(bonus_used_handler);
            }
            else
            {
                bonus_manager.register_bonus_used_handler(bonus_used_handler);
            }
        }
    }

    public override void pause()
    {
        base.pause();

        BonusManager bonus_manager = BonusManager.get_instance();
        if (bonus_manager)
        {
            if (m_increment_count_on_finish)
            {
                bonus_manager.unregister_bonus_finished_using_handler(bonus_used_handler);
            }
            else
            {
                bonus_manager.unregister_bonus_used_handler(bonus_used_handler);
            }
        }
    }

    public void bonus_used_handler(BonusManager.BonusTypes type)
    {
        if (m_bonus_type == type)
        {
            ++m_use_count;
            // Progress is the share of the target reached. With m_num_times 5, the third matching
            // use reports 3 / 5 = 0.6. Uses of other bonus types change nothing.
            set_progress((float)m_use_count / (float)m_num_times);
        }
    }

    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);
        PlayerPrefs.SetInt(make_player_prefs_prefix(scene) + "use_count", m_use_count);
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        // The stored count, or the current count when no key exists, is clamped to 0..m_num_times,
        // so a loaded value cannot push progress past the target.
        m_use_count = Mathf.Clamp(PlayerPrefs.GetInt(make_player_prefs_prefix(scene) + "use_count", m_use_count), 0, m_num_times);
    }
}
