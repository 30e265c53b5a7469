/*
 * Tracks how many of each prize in one collection set the player holds, turns the lowest count
 * into a tier of complete lines, and lets the player spend a tier on a bonus that grows with
 * repeated trade-ins. Prizes found among child objects call back into refresh_tier whenever their
 * counts change, which raises the tier-changed event the manager listens to. trade_in_tier then
 * lowers every prize by one, fires the bonus, and advances the trade-in level and rank. init must
 * run first, since it fills the prize array and gives each prize its parent and index; progress
 * persists in PlayerPrefs keyed by scene and the set's internal name.
 */
using UnityEngine;
using System.Collections;

public class CollectionSet : MonoBehaviour, IEnumerable
{
    [SerializeField] private string m_name = "Default Collection Set name";
    [SerializeField] private BonusItem m_associated_bonus;
    [SerializeField] private SpriteBase m_title_sprite_prefab;
    [SerializeField] private Transform m_prize_screen_arrangement_prefab;
    [SerializeField] private bool m_is_light_set = false;
    
    /// <summary>
    /// Filled by init in the order GetComponentsInChildren returns; that order gives each prize its
    /// index and hence its save key, so reordering child objects moves saved counts between prizes.
    /// </summary>
    private Prize[] m_prizes = null;

    public void init(int id)
    {
        // The id is the position the manager assigns after sorting sets by object name; it also
        // forms every save key through get_internal_name.
        m_identifier = id;
        m_prizes = gameObject.GetComponentsInChildren<Prize>();
        for (int i = 0; i < m_prizes.Length; ++i)
        {
            if (m_prizes[i])
            {
                m_prizes[i].init(this, i);
            }
        }
    }

    /// <summary>
    /// Cache pair for get_trade_in_icon_copy: the prefab last asked for and the one instance made
    /// from it.
    /// </summary>
    private SpriteBase m_trade_in_icon_prefab = null;
    private SpriteBase m_trade_in_icon_copy = null;

    public SpriteBase get_trade_in_icon_copy(int trade_in_level)
    {
        // Reuses the cached instance while the bonus maps this level to the same prefab as last
        // time, so if levels 0 and 1 share a prefab both calls return one object; a different
        // prefab gets a fresh copy that replaces the cache.
        if (m_trade_in_icon_prefab == m_associated_bonus.get_trade_in_icon_prefab(trade_in_level))
        {
            return m_trade_in_icon_copy;
        }
        else
        {
            m_trade_in_icon_prefab = m_associated_bonus.get_trade_in_icon_prefab(trade_in_level);
            // Clearing the copy here means a later call that again gets a null prefab returns null
            // through the first branch.
            if (m_trade_in_icon_prefab == null)
            {
                m_trade_in_icon_copy = null;
                return null;
            }
            m_trade_in_icon_copy = Object.Instantiate(m_trade_in_icon_prefab) as SpriteBase;
            return m_trade_in_icon_copy;
        }
    }

    public SpriteBase get_title_sprite_copy()
    {
        if (m_title_sprite_prefab == null)
        {
            Debug.LogWarning("attempted to produce a copy of a null prefab reference");
            return null;
        }
        return Object.Instantiate(m_title_sprite_prefab) as SpriteBase;
    }

    public Transform get_prize_screen_arrangement_copy()
    {
        if (m_prize_screen_arrangement_prefab == null)
        {
            Debug.LogWarning("attempted to produce a copy of a null prefab reference");
            return null;
        }
        return Object.Instantiate(m_prize_screen_arrangement_prefab) as Transform;
    }

    public bool is_light()
    {
        return m_is_light_set;
    }

    public string get_display_name()
    {
        return m_name;
    }

    public string get_internal_name()
    {
        // Zero-padded to two digits, so id 7 gives "Set07"; this string is part of the save keys
        // for the set and all its prizes.
        return "Set" + m_identifier.ToString("00");
    }

    public int get_identifier()
    {
        return m_identifier;
    }

    public BonusItem get_associated_bonus()
    {
        return m_associated_bonus;
    }

    public BonusManager.BonusTypes get_associated_bonus_type()
    {
        if (m_associated_bonus == null)
        {
            Debug.LogError("Bonus Type for Collection Type was not set properly.");
        }
        return m_associated_bonus.get_bonus_type();
    }

    public Prize[] get_prizes()
    {
        return m_prizes;
    }

    /// <summary>
    /// Raised by refresh_tier with (set id, new tier, change), where the change is negative after a
    /// trade-in.
    /// </summary>
    private event Int3ValueChangedHandler m_tier_value_changed = null;
    public delegate void Int3ValueChangedHandler(int new_value, int new_value2, int new_value3);
    public void register_tier_changed_handler(Int3ValueChangedHandler cb)
    {
        m_tier_value_changed += cb;
    }
    public void unregister_tier_changed_handler(Int3ValueChangedHandler cb)
    {
        m_tier_value_changed -= cb;
    }

    private event IntValueChangedHandler m_tier_spent = null;
    public delegate void IntValueChangedHandler(int new_value);
    public void register_trade_in_level_changed_handler(IntValueChangedHandler cb)
    {
        m_trade_in_level_changed += cb;
    }
    public void register_trade_in_rank_changed_handler(Int3ValueChangedHandler cb)
    {
        m_trade_in_rank_changed += cb;
    }
    public void register_tier_spent_handler(IntValueChangedHandler cb)
    {
        m_tier_spent += cb;
    }
    public void unregister_tier_spent_handler(IntValueChangedHandler cb)
    {
        m_tier_spent -= cb;
    }

    private event IntValueChangedHandler m_trade_in_level_changed = null;
    private event Int3ValueChangedHandler m_trade_in_rank_changed = null;

    public int current_tier()
    {
        return m_cached_tier;
    }

    public int current_trade_in_level()
    {
        return m_trade_in_bonus_level;
    }

    /// <summary>
    /// Called by each Prize after its count changes, so a trade-in that lowers every prize calls
    /// this once per prize; only the first call sees the tier drop and fires the event, for example
    /// tier 2 falling to 1 with delta -1, while the rest find it unchanged.
    /// </summary>
    public void refresh_tier()
    {
        int tier = calc_current_tier();
        if (m_cached_tier != tier)
        {
            int delta = tier - m_cached_tier;
            m_cached_tier = tier;
            if (m_tier_value_changed != null)
            {
                m_tier_value_changed(m_identifier,tier, delta);
            }
        }
    }

    /// <summary>
    /// The tier is the smallest count among non-null prizes, i.e. how many complete lines the
    /// player holds: counts 3, 1 and 2 give tier 1. If every slot is null the sentinel survives and
    /// 0 is returned.
    /// </summary>
    private int calc_current_tier()
    {
        if (m_prizes.Length <= 0)
        {
            Debug.LogError("No prizes in collection set");
            return 0;
        }
        const int HIGH_SENTINEL = 999999;
        int lowest = HIGH_SENTINEL;
        foreach (Prize prize in m_prizes)
        {
            if (!prize)
            {
                continue;
            }
            if (prize.get_num_collected() < lowest)
            {
                lowest = prize.get_num_collected();
            }
        }
        if (lowest == HIGH_SENTINEL)
        {
            return 0;
        }
        return lowest;
    }

    /// <summary>
    /// Only the first prize of the given rarity is credited; with no match nothing changes apart
    /// from the warning.
    /// </summary>
    public void increment_prize_collected(CollectionSetManager.RarityTypes prize_rarity, int amount)
    {
        bool found_and_incremented = false;

        // find prize in collection that matches this type
        foreach (Prize prize in m_prizes)
        {
            if (!prize)
            {
                continue;
            }
            if (prize.get_rarity_type() == prize_rarity)
            {
                prize.increment_num_collected(amount);
                found_and_incremented = true;
                break;
            }
        }

        if (!found_and_incremented)
        {
            Debug.LogWarning("increment_prize_collected Prize not found: " + m_name + "::" + prize_rarity);
        }
    }

    /// <summary>
    /// Rolls a rarity with the manager's weighted table, then returns the first prize of that
    /// rarity, or null when the set has none of it.
    /// </summary>
    public Prize find_random_prize()
    {
        CollectionSetManager.RarityTypes type = CollectionSetManager.compute_rarity_type();
        // find prize in collection that matches this type
        foreach (Prize prize in m_prizes)
        {
            if (!prize)
            {
                continue;
            }
            if (prize.get_rarity_type() == type)
            {
                return prize;
            }
        }
        return null;
    }

    /// <summary>
    /// Spending a tier activates the bonus at the level reached so far, then advances the level for
    /// the next trade-in. With four trade-in tiers on the bonus, successive trade-ins activate
    /// levels 0, 1, 2, 3, 3, since the next level is capped at one below the maximum.
    /// </summary>
    public void trade_in_tier()
    {
        if (current_tier() <= 0)
        {
            return;
        }
        // The per-prize decrements refresh the cached tier, so current_tier() below already
        // reports the reduced value.
        decrement_tier();

        if (m_associated_bonus)
        {
            m_associated_bonus.activate_bonus(m_trade_in_bonus_level);
        }
        if (m_tier_spent != null)
        {
            m_tier_spent(current_tier());
        }

        int n_trade_in_level = Mathf.Min(m_trade_in_bonus_level + 1,
                get_max_trade_in_level() - 1);
        if (m_trade_in_bonus_level != n_trade_in_level && m_trade_in_level_changed != null)
        {
            m_trade_in_level_changed(n_trade_in_level);
        }
        m_trade_in_bonus_level = n_trade_in_level;

        // The level within the rank climbs by one up to the rank's maximum. Reaching the maximum
        // asks the manager for the next rank, which resets the level to 0 and replaces
        // m_current_rank_max; at the last rank the attempt fails and the level rests at the
        // maximum, shown as 100%.
        int n_rank_level = Mathf.Min(m_current_rank_level + 1, m_current_rank_max);

        if (n_rank_level == m_current_rank_max)
        {
            CollectionSetManager collection_set_mgr = CollectionSetManager.get_instance();
            if (collection_set_mgr)
            {
                // The ref and out arguments write straight into this set's fields, so the rank
                // index and maximum change before any event fires.
                if (collection_set_mgr.try_advancing_rank(ref m_current_rank_index, out m_current_rank_max))
                {
                    n_rank_level = 0;
                    if (m_trade_in_rank_changed != null)
                    {
                        m_current_rank_level = n_rank_level;
                        m_trade_in_rank_changed(m_current_rank_index, n_rank_level, m_current_rank_max);
                    }
                }
            }
        }
        // After a rank change the block above has already fired the event and set the level to 0,
        // so this check falls through to the plain assignment rather than firing twice.
        if (n_rank_level != m_current_rank_level && m_trade_in_rank_changed != null)
        {
            m_current_rank_level = n_rank_level;
            m_trade_in_rank_changed(m_current_rank_index, n_rank_level, m_current_rank_max);
        }
        else
        {
            // This can get set twice, but its fine for now This direct set avoids the change event set.
            m_current_rank_level = n_rank_level;
        }

        ++m_num_times_traded_in;
    }

    public bool m_enable_rank_texture = true;

    /// <summary>
    /// Appends progress through the rank as a whole percentage: level 2 of 5 gives " (40%)".
    /// Returns null without a manager.
    /// </summary>
    public string get_trade_in_rank_display_string()
    {
        CollectionSetManager cs_mgr = CollectionSetManager.get_instance();
        if (cs_mgr)
        {
            return cs_mgr.get_rank_name(m_current_rank_index, m_use_christmas_rank_names)
                + string.Format(" ({0:0%})",
                        (float)m_current_rank_level / (float)m_current_rank_max);
        }
        return null;
    }

    public int get_max_trade_in_level()
    {
        if (m_associated_bonus)
        {
            return m_associated_bonus.get_num_trade_in_tiers();
        }
        Debug.LogWarning("no associated bonus to get tier from for collection set " + m_name);
        return 0;
    }

    // helpers
    private void decrement_tier()
    {
        // The guard stops counts from being lowered when no full line exists; otherwise each
        // non-null prize loses exactly one.
        if (current_tier() <= 0)
        {
            return;
        }
        foreach (Prize prize in m_prizes)
        {
            if (!prize)
            {
                continue;
            }
            prize.decrement_num_collected(1);
        }
    }

    public Prize find_prize_with_rarity(CollectionSetManager.RarityTypes rarity_type)
    {
        // find prize in collection that matches this type
        foreach (Prize prize in m_prizes)
        {
            if (!prize)
            {
                continue;
            }
            if (prize.get_rarity_type() == rarity_type)
            {
                return prize;
            }
        }
        return null;
    }

    int m_identifier = 0;
    int m_cached_tier = 0;
    int m_trade_in_bonus_level = 0;
    int m_num_times_traded_in = 0;

    /// <summary>
    /// Rank state (position in the manager's rank table, progress within it, and that rank's tier
    /// count) is not saved; load rebuilds it from m_num_times_traded_in.
    /// </summary>
    int m_current_rank_index = 0;
    int m_current_rank_level = 0;
    int m_current_rank_max = 0;
    public bool m_use_christmas_rank_names = false;

    /// <summary>
    /// Prizes save under their own keys first; the trade-in count is stored capped at the manager's
    /// rank cap, so trade-ins beyond the final rank are not kept.
    /// </summary>
    public void save_instance_data(int scene_number, CollectionSetManager collection_set_mgr)
    {
        for (int i = 0; i < m_prizes.Length; ++i)
        {
            if (m_prizes[i])
            {
                m_prizes[i].save_instance_data(scene_number);
            }
        }

        PlayerPrefs.SetInt("CollectionSet::scene"
                + scene_number + "::" + get_internal_name() + "::trade_level",
                m_trade_in_bonus_level);
        PlayerPrefs.SetInt("CollectionSet::scene"
                + scene_number + "::" + get_internal_name() + "::times_traded",
                Mathf.Min(m_num_times_traded_in, collection_set_mgr.get_trade_in_rank_cap()));

    }

    /// <summary>
    /// Every prize must load before refresh_tier so the tier reflects all counts at once. Rank is
    /// then recomputed from the trade-in count: with rank tiers 3 and 5 and 4 trade-ins, this gives
    /// rank 1, level 1 of 5.
    /// </summary>
    public void load_instance_data(int scene_number, CollectionSetManager collection_set_mgr)
    {
        for (int i = 0; i < m_prizes.Length; ++i)
        {
            if (m_prizes[i])
            {
                m_prizes[i].load_instance_data(scene_number);
            }
        }

        m_trade_in_bonus_level = PlayerPrefs.GetInt("CollectionSet::scene"
                + scene_number + "::" + get_internal_name() + "::trade_level",
                m_trade_in_bonus_level);
        m_num_times_traded_in = Mathf.Min(PlayerPrefs.GetInt(
                    "CollectionSet::scene" + scene_number + "::" + get_internal_name()
                    + "::times_traded", m_num_times_traded_in),
                    collection_set_mgr.get_trade_in_rank_cap());

        // If post_init has already registered the manager's handler, a loaded tier above the
        // cached one raises the tier-changed event here.
        refresh_tier();
        if (collection_set_mgr)
        {
            m_current_rank_index = collection_set_mgr.setup_tier_rank_and_get_index(
                    m_num_times_traded_in, out m_current_rank_level, out m_current_rank_max);
        }
        else
        {
            Debug.LogWarning("Collection Set " + m_name + " got null CollectionSetManager");
        }
    }

    public GameObject get_prize_game_object_by_index(int prize_index)
    {
        Prize prize_script = get_prize_script_by_index(prize_index);
        if (prize_script)
        {
            return prize_script.gameObject;
        }
        return null;
    }

    public Prize get_prize_script_by_index(int prize_index)
    {
        if (!MathHelper.within(prize_index, 0, m_prizes.Length))
        {
            Debug.LogError("prize_index out of bounds.");
            return null;
        }
        return m_prizes[prize_index];
    }

    public GameObject get_prize_game_object_by_name(string name)
    {
        Prize prize_script = get_prize_script_by_name(name);
        if (prize_script)
        {
            return prize_script.gameObject;
        }
        return null;
    }

    public Prize get_prize_script_by_name(string name)
    {
        foreach (Prize prize in m_prizes)
        {
            if (prize.get_internal_name() == name)
            {
                return prize;
            }
        }
        return null;
    }

    // foreach (Prize my_prize in CollectionSet)
    //
    // Allows you to do specific stuff on a CollectionSet that you would do on an array:
    //      foreach (Prize my_prize in CollectionSetManager.get_instance()
    //              .find_collection_set(3))
    // Including looping through the collection stand alone:
    //      foreach (Prize my_prize in
    //              CollectionSetManager.get_instance().find_collection_set(7))
    private RarityEnumerator rarity_enumerator_instance = null;
    // to make the CollectionSet be enumerable
    public IEnumerator GetEnumerator()
    {
        // One enumerator instance is kept and reset on each call, so two loops over the same set
        // at the same time share one position.
        if (rarity_enumerator_instance == null)
        {
            rarity_enumerator_instance = new RarityEnumerator(this);
        }
        else
        {
            rarity_enumerator_instance.Reset();
        }
        return rarity_enumerator_instance;
    }
    // the enumerator
    private class RarityEnumerator : IEnumerator
    {
        private CollectionSet m_set_instance;
        /// <summary>
        /// Starts one below the first rarity so the first MoveNext lands on VERY_COMMON.
        /// </summary>
        CollectionSetManager.RarityTypes m_current_rarity = CollectionSetManager.RarityTypes.VERY_COMMON - 1;
        public RarityEnumerator(CollectionSet set_instance)
        {
            this.m_set_instance = set_instance;
        }
        public bool MoveNext()
        {
            ++m_current_rarity;
            // there are five rarities from 0-4
            return (int)m_current_rarity <= (int)CollectionSetManager.RarityTypes.VERY_RARE;
        }
        public void Reset()
        {
            m_current_rarity = CollectionSetManager.RarityTypes.VERY_COMMON - 1;
        }
        public object Current
        {
            get
            {
                // Gives null for a rarity the set lacks, so loops over a set must skip null
                // entries.
                return m_set_instance.find_prize_with_rarity(m_current_rarity);
            }
        }
    }
}
