using UnityEngine;

/// <summary>
/// The button that replaces a one-time ShopItem once it is bought. Tapping it equips or unequips
/// the claw it stands for; within its ShopItemGroup only the equipped one shows as active.
/// </summary>
public class ShopItemUnlocked : MonoBehaviour
{
	public enum UnlockTypes
	{
		UNLOCK_NONE,
		UNLOCK_GRABS,
		UNLOCK_MANA,
	};
	
	// These are read by ShopItem.init before init runs here, so they are set in the scene.
	[SerializeField] private UnlockTypes m_unlock_item_type = UnlockTypes.UNLOCK_NONE;
	[SerializeField] private bool m_is_default = false;
	// The claw index for PrizeClawManager.toggle_claw; -1 is the machine's own claw, which is what
	// a default item stands for.
	[SerializeField] private int m_unlocked_item_index = -1;
	// Items sharing this identifier form one ShopItemGroup, of which one is equipped.
	[SerializeField] private int m_unlocked_item_identifier = 0;
	// The check mark shown on the equipped item.
	[SerializeField] private ForceDeactivate m_check_mark = null;
	
	private PackedSprite[] m_icons = null;
	private ShopItemGroup m_group = null;
	private bool m_active = false;
	
	/// <summary>
	/// Runs each time the item is unlocked, so the group is joined only once.
	/// </summary>
	public void init(PackedSprite[] icons, DepthManager.DepthValues depth_value)
	{
		m_icons = icons;
		DepthManager.setup_render_queue(gameObject, depth_value);
		
		if (m_group == null)
		{
			m_group = ShopItemGroup.add_to_group(this, m_unlocked_item_identifier);
			if (m_is_default)
			{
				m_group.set_default(this);
			}
		}
		check_checkbox();
	}
	
	/// <summary>
	/// Button target: equips this item, or takes it off when it is the one equipped, which goes
	/// back to the machine's own claw.
	/// </summary>
	public void turn_on_off_item()
	{
		PrizeClawManager claw_manager = PrizeClawManager.get_instance();
		if (claw_manager)
		{
			claw_manager.toggle_claw(m_unlocked_item_index);
		}
		
		if (is_equipped())
		{
			if (m_group != null)
			{
				m_group.deactivate_all_but(this);
			}
			set_icons_active(true);
		}
		else if (m_group != null)
		{
			m_group.deactivate_all();
			m_group.activate_default();
		}
	}
	
	/// <summary>
	/// Makes the check mark and icons match whether this item is the one in use.
	/// </summary>
	public void check_checkbox()
	{
		set_icons_active(is_equipped());
	}
	
	/// <summary>
	/// Whether this button stands for an owned item. A button that is not live hides itself
	/// whenever its panel is shown.
	/// </summary>
	public void set_active(bool active)
	{
		m_active = active;
	}
	
	public void set_icons_active(bool active)
	{
		if (m_icons != null)
		{
			for (int i = 0; i < m_icons.Length; ++i)
			{
				// Same convention as ShopItem: animation 1 is active, 0 inactive.
				if (m_icons[i] && m_icons[i].animations.Length >= 2)
				{
					m_icons[i].PlayAnim(active ? 1 : 0);
				}
			}
		}
		if (m_check_mark)
		{
			m_check_mark.stay_disabled = !active;
			// While this button is hidden only the flag is set; the next bring-in shows the mark,
			// or ForceDeactivate turns it off again.
			if (!active || gameObject.active)
			{
				m_check_mark.gameObject.SetActiveRecursively(active);
			}
		}
	}
	
	public void OnEnable()
	{
		if (!m_active)
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			check_checkbox();
		}
	}
	
	private bool is_equipped()
	{
		PrizeClawManager claw_manager = PrizeClawManager.get_instance();
		if (claw_manager)
		{
			return claw_manager.get_current_claw_idx() == m_unlocked_item_index;
		}
		return m_is_default;
	}
	
	/*
	 * Getter Methods
	 */
	
	public UnlockTypes get_unlock_item_type()
	{
		return m_unlock_item_type;
	}
	
	public bool is_default()
	{
		return m_is_default;
	}
	
	public int get_unlocked_item_index()
	{
		return m_unlocked_item_index;
	}
	
	public int get_unlocked_item_identifier()
	{
		return m_unlocked_item_identifier;
	}
}
