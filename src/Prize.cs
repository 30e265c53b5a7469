/*
 * Holds the player's count for one prize and reports every change to listeners and to its parent
 * set, which recomputes the set's tier from all its prizes. CollectionSet.init supplies the parent
 * and index, and it must run before counts change or are saved, because both refresh_tier and the
 * save key go through the parent.
 */
using UnityEngine;

public class Prize : MonoBehaviour
{
    [SerializeField] private ItemBase m_item_base;
    [SerializeField] private CollectionSetManager.RarityTypes m_rarity = CollectionSetManager.RarityTypes.COMMON;
    [SerializeField] private string m_name = "Default Prize Name";
    [SerializeField] private string m_description = "Default Prize Description";

    private CollectionSet m_parent_collection = null;
    private int m_prize_index = 0;

    /// <summary>
    /// Not clamped: a change that takes it below zero is logged but kept.
    /// </summary>
    private int m_num_collected = 0;

    public void init(CollectionSet parent_collection_set, int index)
    {
        m_prize_index = index;
        m_parent_collection = parent_collection_set;
    }

    public int get_num_collected()
    {
        return m_num_collected;
    }

    /// <summary>
    /// Fired with the new count before the parent set refreshes its tier.
    /// </summary>
    private event IntValueChangedHandler m_num_collected_changed = null;
    public delegate void IntValueChangedHandler(int new_value);
    public void register_num_collected_changed_handler(IntValueChangedHandler handler)
    {
        m_num_collected_changed += handler;
    }

    public void increment_num_collected(int increment_number)
    {
        m_num_collected += increment_number;

        if (m_num_collected < 0)
        {
            Debug.LogError("increment_num_collected made num_collected go negative.");
        }
        if (m_num_collected_changed != null)
        {
            m_num_collected_changed(m_num_collected);
        }

        m_parent_collection.refresh_tier();
    }

    public void decrement_num_collected(int decrement_number)
    {
        m_num_collected -= decrement_number;
        if (m_num_collected < 0)
        {
            Debug.LogError("decrement_num_collected made num_collected go negative.");
        }
        if (m_num_collected_changed != null)
        {
            m_num_collected_changed(m_num_collected);
        }

        m_parent_collection.refresh_tier();
    }

    public CollectionSetManager.RarityTypes get_rarity_type()
    {
        return m_rarity;
    }

    public string get_display_name()
    {
        return m_name;
    }

    public string get_internal_name()
    {
        // Built from the index alone, so index 2 gives "Prize02"; the name is unique only within
        // one set.
        return "Prize" + m_prize_index.ToString("00");
    }

    public ItemBase get_item()
    {
        return m_item_base;
    }

    public string get_prize_description()
    {
        return m_description;
    }

    public int get_collection_id()
    {
        return m_parent_collection.get_identifier();
    }
    public CollectionSet get_collection_set()
    {
        return m_parent_collection;
    }
    public int get_index_in_collection_set()
    {
        return m_prize_index;
    }

    /// <summary>
    /// Sets the count directly, without firing the changed event or refreshing the tier;
    /// CollectionSet.load_instance_data refreshes once after all prizes load. For scene 1, set 0
    /// and prize 2 the key is "scene1::Set00::Prize02::m_num_collected".
    /// </summary>
    public void load_instance_data(int scene_number)
    {
        m_num_collected = PlayerPrefs.GetInt("scene" + scene_number + "::"
                + m_parent_collection.get_internal_name() + "::"
                + get_internal_name()
                + "::m_num_collected", 0);
    }

    public void save_instance_data(int scene_number)
    {
        PlayerPrefs.SetInt("scene" + scene_number + "::"
                + m_parent_collection.get_internal_name() + "::"
                + get_internal_name()
                + "::m_num_collected", m_num_collected);
    }
}
