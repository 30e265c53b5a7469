/*
 * Owns the collection sets under this object, gives each an id from its place after sorting by
 * object name, and is where other code credits, spawns and looks up prizes. init must run before
 * post_init, since post_init subscribes to tier changes on the sets that init gathered. A rise in
 * a set's tier triggers a first-time help tip and a coroutine that waits for pop-ups and messages
 * to clear before announcing the completed line and opening the prizes panel. The manager also
 * holds the weighted rarity table and the list of trade-in ranks that sets climb through, and it
 * saves its help flags alongside each set's data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionSetManager : MonoBehaviour
{
    /// <summary>
    /// Ordered list of ranks; each entry's tier count is how many trade-ins complete that rank.
    /// </summary>
    [SerializeField] private TradeInRank[] m_trade_in_ranks;
    /// <summary>
    /// Indexed by the same rank index as m_trade_in_ranks when Christmas names are requested.
    /// </summary>
    [SerializeField] private string[] m_trade_in_rank_names_christmas;
    private CollectionSet[] m_collection_sets;

    private Spawner m_spawner_ref = null;

    [System.Serializable]
    public class TradeInRank
    {
        [SerializeField] public string m_rank_name;
        [SerializeField] public int m_num_trade_in_tiers;
    }

    /// <summary>
    /// -1 means not yet computed; get_trade_in_rank_cap fills it on first use and keeps that value
    /// afterwards.
    /// </summary>
    private int m_trade_in_rank_cap = -1;

    private bool m_has_displayed_prize_line_collected_help = false;
    private bool m_has_displayed_prize_menu_help = false;
    public enum RarityTypes
    {
        VERY_COMMON,
        COMMON,
        UNCOMMON,
        RARE,
        VERY_RARE
    }

    /// <summary>
    /// Cumulative thresholds checked against a roll from 0 to 99, which gives each rarity a 20%
    /// share.
    /// </summary>
    private static int[] m_prize_percent_chance =
        new int[] {
                 20,  // VERY_COMMON
                 40,  // COMMON
                 60,  // UNCOMMON
                 80,  // RARE
                100   // VERY_RARE
        };

    private static CollectionSetManager s_instance = null;

    /// <summary>
    /// The first manager to wake becomes the instance; any later one only logs and cannot be
    /// reached through get_instance.
    /// </summary>
    public void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one CollectionSetManager in scene");
        }
    }

    public static CollectionSetManager get_instance()
    {
        return s_instance;
    }

    public void init(Spawner spawner)
    {
        m_spawner_ref = spawner;
        m_collection_sets = gameObject.GetComponentsInChildren<CollectionSet>();
        // Sorting by GameObject name fixes each set's id, which feeds its save keys, so renaming
        // set objects can change which saved data a set loads.
        System.Array.Sort(m_collection_sets, delegate(CollectionSet cset1, CollectionSet cset2)
            {
                return cset1.name.CompareTo(cset2.name);
            });
        for (int i = 0; i < m_collection_sets.Length; ++i)
        {
            if (m_collection_sets[i])
            {
                m_collection_sets[i].init(i);
            }
        }
    }


    public void post_init()
    {
        foreach (CollectionSet cset in m_collection_sets)
        {
            if (cset)
            {
                cset.register_tier_changed_handler(on_prize_line_collected);
            }
        }
    }

    /// <summary>
    /// Only rises matter, so the negative deltas from trade-ins are ignored. The help flag is set
    /// only once a GameUIManager is found, so otherwise the tip is tried again on a later rise; the
    /// announcement coroutine starts on every rise.
    /// </summary>
    private void on_prize_line_collected(int set_idx, int new_tier, int tier_delta)
    {
        if (tier_delta > 0)
        {
            if (!m_has_displayed_prize_line_collected_help && new_tier > 0)
            {
                GameUIManager gui_mgr = GameUIManager.get_instance();
                if (gui_mgr)
                {
                    gui_mgr.display_help_message(HelpTipItem.HelpItemTypes.NOT_SPEND_FIRST_PRIZELINE);

                    PrizesScreen prize_screen = gui_mgr.get_prizes_screen();
                    if (prize_screen)
                    {
                        prize_screen.set_show_collection_set(set_idx);
                    }

                    m_has_displayed_prize_line_collected_help = true;
                }
                else
                {
                    Debug.LogWarning("tried to display help for spending a prize line but could not get GameUIManager reference");
                }
            }
            StartCoroutine(display_message_after_wait(MessageManager.MessageTypes.MSG_COLLECTION_BONUS));
        }

    }

    public CollectionSet[] get_collection_sets()
    {
        return m_collection_sets;
    }

    /// <summary>
    /// A roll of 45 passes 20 and 40 and stops at 60, giving UNCOMMON. Because the roll is at most
    /// 99 and the last threshold is 100, the loop always breaks by VERY_RARE.
    /// </summary>
    public static RarityTypes compute_rarity_type()
    {
        int roll = Random.Range(0, 100);
        int i = 0;
        for (; i < (int)RarityTypes.VERY_RARE + 1; ++i)
        {
            if (roll < m_prize_percent_chance[i])
            {
                break;
            }
        }
        return (RarityTypes)i;
    }

    /// <summary>
    /// The set is picked at random, from light sets only when asked, and the rarity is then rolled
    /// inside that set.
    /// </summary>
    public GameObject create_random_prize(bool use_limit, bool choose_light_items)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }

        CollectionSet cset = find_random_collection_set(choose_light_items);
        if (!cset)
        {
            return null;
        }

        return m_spawner_ref.spawn_prize(cset.find_random_prize(), use_limit);
    }

    public GameObject create_random_prize_of_rarity(RarityTypes rarity)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }

        CollectionSet cset = find_random_collection_set(false);
        if (!cset)
        {
            return null;
        }

        return m_spawner_ref.spawn_prize(cset.find_prize_with_rarity(rarity), true);
    }

    /// <summary>
    /// Scans sets in id order and prizes in index order. Internal names come from the index alone,
    /// so the same prize name exists in several sets and the earliest set's prize is spawned.
    /// </summary>
    public GameObject create_prize_with_name(string prize_name)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }
        foreach (CollectionSet cset in m_collection_sets)
        {
            if (!cset)
            {
                continue;
            }
            foreach (Prize prize in cset.get_prizes())
            {
                if (!prize)
                {
                    continue;
                }
                if (prize.get_internal_name() == prize_name)
                {
                    return m_spawner_ref.spawn_prize(prize, true);
                }
            }
        }
        return null;
    }

    public GameObject create_prize_with_collection_id_and_prize_rarity(
            int collection_id, RarityTypes rarity)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }

        if (MathHelper.within(collection_id, 0, m_collection_sets.Length))
        {
            Prize prize = m_collection_sets[collection_id].find_prize_with_rarity(rarity);
            if (prize)
            {
                return m_spawner_ref.spawn_prize(prize, true);
            }
        }

        return null;
    }
    
    /// <summary>
    /// With light_only set, only a light set is returned; null when there is no set, or no light one.
    /// A null slot reached in the loop would throw.
    /// </summary>
    private CollectionSet find_random_collection_set(bool light_only)
    {
        // For light_only, the Exists check guarantees at least one light set, which lets the retry
        // loop below end.
        if (m_collection_sets.Length == 0 || (light_only && !System.Array.Exists(m_collection_sets, cset => cset && cset.is_light())))
        {
            Debug.LogWarning("Unable to find a random collection");
            return null;
        }
        int collection_idx = Random.Range(0, m_collection_sets.Length);
        // Keeps drawing until a light set comes up.
        while (light_only && false == m_collection_sets[collection_idx].is_light())
        {
            collection_idx = Random.Range(0, m_collection_sets.Length);
        }
        if (m_collection_sets[collection_idx])
        {
            return m_collection_sets[collection_idx];
        }
        Debug.LogWarning("Unable to find a random collection");
        return null;
    }

    public CollectionSet find_collection_set(int collection_set_id)
    {
        if (!MathHelper.within(collection_set_id, 0, m_collection_sets.Length))
        {
            return null;
        }
        else
        {
            return find_collection_script_with_id(collection_set_id);
        }
    }

    public int find_collection_set_tier(int collection_set_id)
    {
        CollectionSet cset = find_collection_set(collection_set_id);
        if (cset)
        {
            int tier = cset.current_tier();
            return tier;
        }
        return 0;
    }

    /// <summary>
    /// Walks the ranks, subtracting each rank's tier count until the remainder fits. With tiers 3
    /// and 5, 4 trade-ins pass rank 0 leaving 1, giving rank 1, level 1, max 5. A count at or past
    /// the total lands on the last rank with level equal to max, which shows as complete; -1 in all
    /// three outputs means there is no rank table.
    /// </summary>
    public int setup_tier_rank_and_get_index(int total_trade_ins, out int rank_level, out int rank_max)
    {
        if (m_trade_in_ranks == null)
        {
            rank_level = -1;
            rank_max = -1;
            return -1;
        }
        
        int last_cap = 1;

        for (int i = 0; i < m_trade_in_ranks.Length; ++i)
        {
            last_cap = m_trade_in_ranks[i].m_num_trade_in_tiers;
            if (total_trade_ins < last_cap)
            {
                rank_level = total_trade_ins;
                rank_max = last_cap;
                return i;
            }
            total_trade_ins -= last_cap;
        }
        
        if (m_trade_in_ranks.Length > 0)
        {
            last_cap = m_trade_in_ranks[m_trade_in_ranks.Length - 1].m_num_trade_in_tiers;
            rank_level = last_cap;
            rank_max = last_cap;
            return m_trade_in_ranks.Length - 1;
        }

        rank_level = -1;
        rank_max = -1;
        return -1;
    }
    
    /// <summary>
    /// Sum of all ranks' tier counts, for example 8 for tiers 3 and 5; CollectionSet caps its
    /// stored trade-in count with this.
    /// </summary>
    public int get_trade_in_rank_cap()
    {
        if (m_trade_in_rank_cap == -1)
        {
            m_trade_in_rank_cap = 0;
            foreach (TradeInRank trade_in_rank in m_trade_in_ranks)
            {
                m_trade_in_rank_cap += trade_in_rank.m_num_trade_in_tiers;
            }
        }
        return m_trade_in_rank_cap;
    }

    private bool can_advance_rank(int rank_index)
    {
        if (m_trade_in_ranks == null)
        {
            return false;
        }
        return MathHelper.within(rank_index, 0, m_trade_in_ranks.Length - 1);
    }

    /// <summary>
    /// On success the index moves to the next rank and rank_max becomes that rank's tier count. On
    /// failure the index is unchanged and rank_max is reread for it, so callers can pass their own
    /// fields by reference.
    /// </summary>
    public bool try_advancing_rank(ref int rank_index, out int rank_max)
    {
        if (can_advance_rank(rank_index)) 
        {
            rank_index = rank_index + 1;
            rank_max = m_trade_in_ranks[rank_index].m_num_trade_in_tiers;
            return true;
        }
        rank_max = m_trade_in_ranks[rank_index].m_num_trade_in_tiers;
        return false;
    }

    /// <summary>
    /// The Christmas list is used on its own: a missing or short list gives null rather than
    /// falling back to the regular names.
    /// </summary>
    public string get_rank_name(int rank_index, bool christmas)
    {
        if (christmas)
        {
            if (m_trade_in_rank_names_christmas != null
                    && MathHelper.within(rank_index, 0,
                        m_trade_in_rank_names_christmas.Length))
            {
                return m_trade_in_rank_names_christmas[rank_index];
            }
            return null;
        }

        if (m_trade_in_ranks != null
                && MathHelper.within(rank_index, 0, m_trade_in_ranks.Length))
        {
            return m_trade_in_ranks[rank_index].m_rank_name;
        }
        return null;
    }

    // The main item is called by the other classes to do the incrementing and
    // updating of prize states.
    public void increment_prize(int collection_id, CollectionSetManager.RarityTypes prize_rarity, int amount)
    {

        // The help arrow is shown on the first call, before the collection id is checked.
        if (!m_has_displayed_prize_menu_help)
        {
            GameUIManager.get_instance().get_main_sub_hud_manager().showMenuAndToolTips(MainSubHUDManager.Arrows.Help, HelpTipItem.HelpItemTypes.HELP_SCREEN);
        
            m_has_displayed_prize_menu_help = true;
        }

        if (m_collection_sets.Length <= 0)
        {
            Debug.LogError("No collection sets set up");
            return;
        }

        CollectionSet collection = find_collection_script_with_id(collection_id);
        if (collection)
        {
            // Recorded only when the set exists, so get_last_collection_set_id keeps the previous
            // id when an id is not found.
            m_last_prize_collected_id = collection_id;
            collection.increment_prize_collected(prize_rarity, amount);
        }
        else
        {
            Debug.LogWarning("increment_prize() collection type not found " + collection_id);
        }
    }

    public void save_instance_data(int scene_number)
    {
        foreach (CollectionSet cset in m_collection_sets)
        {
            if (cset)
            {
                cset.save_instance_data(scene_number, this);
            }
        }

        // The line-collected flag is kept per scene, while the prize-menu flag below uses one key
        // for all scenes.
        PlayerPrefs.SetInt("CSM::scene"
                + scene_number + "::line_collected_msg",
                m_has_displayed_prize_line_collected_help ? 1: 0);

        PlayerPrefs.SetInt("CSM::prize_menu_msg",
                m_has_displayed_prize_menu_help ? 1: 0);
    }
    
    public void load_instance_data(int scene_number)
    {
        foreach (CollectionSet cset in m_collection_sets)
        {
            if (cset)
            {
                cset.load_instance_data(scene_number, this);
            }
        }
        m_has_displayed_prize_line_collected_help = 0 !=
            PlayerPrefs.GetInt("CSM::scene" + scene_number
                + "::line_collected_msg", 0);
        
        m_has_displayed_prize_menu_help = 0 !=
            PlayerPrefs.GetInt("CSM::prize_menu_msg", 0);
    }

    public CollectionSet find_collection_script(int collection_index)
    {
        if (!MathHelper.within(collection_index, 0, m_collection_sets.Length))
        {
            Debug.LogWarning("collection_set_index is out of bounds.");
            return null;
        }
        return m_collection_sets[collection_index];
    }

    public CollectionSet find_collection_script_with_id(int collection_id)
    {
        if (MathHelper.within(collection_id, 0, m_collection_sets.Length))
        {
            return m_collection_sets[collection_id];
        }
        return null;
    }

    private int m_last_prize_collected_id = 0;

    public int get_last_collection_set_id()
    {
        return m_last_prize_collected_id;
    }   

    /// <summary>
    /// Waits 2.1 seconds, then until no pop-up panel is open and the message queue is empty. It
    /// then shows the message with its sound, waits for it to clear, and brings in the prizes panel
    /// with the trade button pulsing. Without a GameUIManager or pop-up manager nothing happens;
    /// without a MessageManager it goes straight to the prizes panel.
    /// </summary>
    IEnumerator display_message_after_wait(MessageManager.MessageTypes msgID)
    {
        GameUIManager gui_mgr = GameUIManager.get_instance();
        if (gui_mgr)
        {
            PopUpPanelManager pop_mgr = gui_mgr.get_pop_up_panel_manager();
            if (pop_mgr)
            {
                yield return new WaitForSeconds(2.1f);

                while( pop_mgr.CurrentPanel != null )
                {
                    yield return new WaitForFixedUpdate();
                }
                    
                MessageManager msg_mgr = MessageManager.get_instance();
                if (msg_mgr)
                {
                    while(msg_mgr.getMessageCounter() > 0)
                    {
                        yield return new WaitForFixedUpdate();
                    }

                    MessageManager.display_message_static(msgID);

                    if( SoundManager.get_instance() )
                    {
                        SoundManager.get_instance().
                            play_sound(SoundItem.SoundEnum.SOUND_COLLECTION_SET_COMPLETE , false);
                    }

                    while(msg_mgr.getMessageCounter() > 0)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
        
                //JUMP BACK TO PRIZES--SHOW TRADE IN SCREEN
                if(gui_mgr.get_prizes_screen())
                {
                    gui_mgr.get_prizes_screen().setCanJump(true);
                    gui_mgr.BringIn("PrizesPanel");
                    gui_mgr.get_prizes_screen().on_bring_in(true);
                    gui_mgr.get_prizes_screen().pulstate_current_trade_button();
                }
            }
        }
    }
}
