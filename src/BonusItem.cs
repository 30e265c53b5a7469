using UnityEngine;

/// <summary>
/// One bonus of the BonusManager: a power with its button, a trade-in reward of a collection set,
/// or a special item. init links it to its collection set and its manager; a power's button press
/// reaches the manager through on_button_pressed.
/// </summary>
public class BonusItem : MonoBehaviour
{
	[SerializeField] private BonusManager.BonusTypes m_bonus_type = BonusManager.BonusTypes.BONUS_NONE;
	[SerializeField] private string m_display_name = "default bonus name";
	[SerializeField] private int m_bonus_cost = 0;
	[SerializeField] private int m_level_unlocked = 0;
	[SerializeField] private SpriteBase m_trade_in_icon = null;
	// false blocks the bonus while the claw is busy
	[SerializeField] protected bool m_can_use_during_grab = false;
	// one line per trade-in tier
	[SerializeField] protected string[] m_custom_description = new string[0];

	protected BonusManager m_bonus_manager;
	private int m_associated_collection_id = -1;
	// only power items sit on a button; trade-in and special items have none
	private UIButton m_button;

	public void init(int collection_set_id, BonusManager bonus_manager)
	{
		m_associated_collection_id = collection_set_id;
		m_bonus_manager = bonus_manager;
		m_button = gameObject.GetComponent<UIButton>();
	}

	/// <summary>
	/// Called every frame. The power is usable when it is affordable and the player has reached its
	/// unlock level; its button is enabled only then, so a press of a disabled button does nothing.
	/// </summary>
	public bool set_button_enabled(bool can_afford, int player_level)
	{
		bool usable = can_afford && player_level >= m_level_unlocked;

		if (m_button)
		{
			m_button.controlIsEnabled = usable;
		}

		return usable;
	}

	// power button entry point: the button's methodToInvoke names this method
	public void on_button_pressed()
	{
		if (m_bonus_manager)
		{
			// The second argument is true when the bonus can't be used during a grab.
			m_bonus_manager.activate_bonus(get_bonus_type(), m_can_use_during_grab == false);
		}
	}

	/// <summary>
	/// Activates the bonus by type, which spends its mana. Only the generic-reward subclass uses
	/// the tier.
	/// </summary>
	public virtual void activate_bonus(int trade_in_tier)
	{
		if (m_bonus_manager == false)
		{
			Debug.LogError("Bonus Manager not setup properly");
			return;
		}

		m_bonus_manager.activate_bonus(get_bonus_type(), m_can_use_during_grab == false);
	}

	// nothing per item is kept between sessions
	public void save_instance_data(int scene)
	{
	}

	public void load_instance_data(int scene)
	{
	}

	/*
	 * Getter Methods
	 */

	public BonusManager.BonusTypes get_bonus_type()
	{
		return m_bonus_type;
	}

	public string get_display_name()
	{
		return m_display_name;
	}

	// -1 when no collection set is associated
	public int get_associated_collection_id()
	{
		return m_associated_collection_id;
	}

	public int get_bonus_cost()
	{
		return m_bonus_cost;
	}

	public int get_level_unlocked()
	{
		return m_level_unlocked;
	}

	/// <summary>
	/// One tier, so a collection set trading in a plain bonus stays at level 0.
	/// </summary>
	public virtual int get_num_trade_in_tiers()
	{
		return 1;
	}

	public string[] get_custom_description()
	{
		return m_custom_description;
	}

	public virtual string get_custom_description(int tier)
	{
		if (MathHelper.within(tier, 0, m_custom_description.Length))
		{
			return m_custom_description[tier];
		}
		return string.Empty;
	}

	public virtual string get_trade_in_text(int trade_in_tier)
	{
		return string.Empty;
	}

	// may be null, then the collection set shows no icon
	public virtual SpriteBase get_trade_in_icon_prefab(int trade_in_tier)
	{
		return m_trade_in_icon;
	}
}
