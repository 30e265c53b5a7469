/*
 * Configures one shop entry from its inspector fields and hands them to the purchase code through
 * getters. init fills the cost and description texts, sets the render depth and applies the unlock
 * state; for unlock-once items with a ShopItemUnlocked counterpart, exactly one of this object and
 * that counterpart stays active. shop_open_set_up decides from the player level and an optional
 * collection set's trade-in level whether the lock icon may show. OnEnable starts an endless fade
 * on that icon only if it was left allowed, so the setup call must come before the item is
 * enabled.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour
{
	/// <summary>
	/// Unity serializes enum fields by number, so the explicit values keep saved
	/// m_iap_purchase_type settings tied to the same members.
	/// </summary>
	public enum IAP_purchase_type
	{
		IAP_NONE = 0,
		IAP_COINS = 1,
		IAP_GRABS = 2,
		IAP_REMOVE_ADS = 3,
		IAP_SECOND_MACHINE = 4,
	};
	
	private const float c_locked_icon_fade_half_pulse_time = 2.5f;
	private const float BUTTON_SHRINK_FACTOR = 0.9f;
	
	private UIButton m_shop_button;
	[SerializeField] private int m_level_item_unlocks = 0;
	[SerializeField] private ForceDeactivate m_level_locked_icon = null;
	[SerializeField] private bool m_storekit_button = false;
	[SerializeField] private string m_product_id_string;
	[SerializeField] private string m_product_name = "default item name";
	[SerializeField] private IAP_purchase_type m_iap_purchase_type = IAP_purchase_type.IAP_NONE;
	[SerializeField] private bool m_unlocks_once = false;
	[SerializeField] private ShopItemUnlocked m_unlocked_button = null;
	[SerializeField] private PackedSprite[] m_icons = null;
	[SerializeField] private int m_number_of_consumables_gained = 0;
	[SerializeField] private string m_method_to_invoke;
	[SerializeField] float m_currency_cost = 0;
	[SerializeField] TextMesh m_cost_text_mesh = null;
	[SerializeField] string[] m_item_description = {"Description of the item", "each line is represented by", "a new element in the array"}; 
	[SerializeField] TextMesh m_description_text_mesh = null;
	[SerializeField] MonoBehaviour m_script_with_method_to_invoke = null;	
	[SerializeField] CollectionSet m_collection_set_to_check_trade_in_level_of = null;
	[SerializeField] int m_trade_in_level_item_unlocks = 0;
	[SerializeField] DepthManager.DepthValues m_render_depth_value = DepthManager.DepthValues.DEPTH_UI2;
	[SerializeField] bool m_should_shrink_on_tap = false;
	
	private TextMesh m_level_locked_text_mesh;
	private Vector3 m_cached_local_scale = Vector3.zero;
	private bool m_unlocked_state = false;
	private bool m_level_locked = false;
	private bool m_trade_in_level_locked = false;
	private bool m_locked_icon_fade_coroutine_running = false;
	
	public void init(bool unlocked, LevelManager level_manager)
	{
		m_shop_button = gameObject.GetComponent<UIButton>();
		if (!m_shop_button)
		{
			Debug.LogError("ShopItem " + m_product_id_string + ": No UIButton Script on object.");
		}
		
		if (m_cost_text_mesh)
		{
			m_cost_text_mesh.text = ""+m_currency_cost;
		}
		if (m_description_text_mesh)
		{
			m_description_text_mesh.text = ""+get_description_consolidated();
		}
		if (m_level_locked_icon)
		{
			m_level_locked_text_mesh = m_level_locked_icon.gameObject.GetComponentInChildren<TextMesh>();
		    if (m_level_locked_text_mesh) 
			{
				// The lock label shows the required level; a trade-in-only lock gets an empty
				// label, and with neither requirement set the label keeps its text.
				if (m_level_item_unlocks > 0)
				{
					m_level_locked_text_mesh.text = ""+m_level_item_unlocks;
				}
				else if (m_trade_in_level_item_unlocks > 0)
				{
					m_level_locked_text_mesh.text = "";
				}
				
			}
			
		}

		DepthManager.setup_render_queue(gameObject, m_render_depth_value);

		// Only unlock-once items with a counterpart register their unlock level; a counterpart
		// marked default counts as already unlocked and gets its checkbox ticked.
		if (m_unlocks_once && m_unlocked_button)
		{
			if (level_manager)
			{
				level_manager.register_level_item_unlocks(m_level_item_unlocks, 
														  m_unlocked_button.get_unlock_item_type());
			}
			
			if (m_unlocked_button.is_default())
			{
				unlocked = true;
			}
			if (unlocked)
			{
				m_unlocked_button.check_checkbox();
			}
		}
		set_unlock_state(unlocked);
		
		if (m_should_shrink_on_tap)
		{
			((AutoSpriteControlBase)m_shop_button).AddInputDelegate(shrink_button_on_tap);
			m_cached_local_scale = transform.localScale;
		}
	}
	
	
	public void set_unlock_state(bool unlocked)
	{
		m_unlocked_state = unlocked;
		
		if (m_unlocks_once && m_unlocked_button)
		{
			// Deactivating this object also runs OnDisable, which stops the lock icon fade.
			gameObject.SetActiveRecursively(m_unlocked_state == false);
			m_unlocked_button.set_active(m_unlocked_state);
			m_unlocked_button.gameObject.SetActiveRecursively(m_unlocked_state == true);
			
			if (m_unlocked_state)
			{
				m_unlocked_button.init(m_icons, m_render_depth_value);
			}
		}
	}
	
	/// <summary>
	/// Returns true while the item is still locked, that is, when the last shop_open_set_up found
	/// the player level below the unlock level.
	/// </summary>
	public bool is_item_level_unlocked()
	{
		return m_level_locked;
	}
	
	/// <summary>
	/// Likewise true while the trade-in requirement is unmet.
	/// </summary>
	public bool is_item_trade_unlocked()
	{
		return m_trade_in_level_locked;
	}
	
	public void shop_open_set_up(int player_level)
	{
		// For example, an unlock level of 5 locks the item for a player at level 4 and frees it at
		// level 5.
		m_level_locked = player_level < m_level_item_unlocks;
		
		if (m_collection_set_to_check_trade_in_level_of)
		{
			// With a requirement of 3, a current trade-in level of 1 gives 2 < 3 and locks, while
			// 2 gives 3 < 3 and unlocks. Without a collection set the previous result is kept.
			m_trade_in_level_locked = ((m_collection_set_to_check_trade_in_level_of.current_trade_in_level()+1) < m_trade_in_level_item_unlocks);
		}
		
		if (m_level_locked || m_trade_in_level_locked)
		{
			if (m_level_locked_icon)
			{
				m_level_locked_icon.stay_disabled = false;
			}		    
		}
		else 
		{
			if (m_level_locked_icon)
			{
				m_level_locked_icon.stay_disabled = true;
			}		    
		}				
	}
	/// <summary>
	/// The flag lets only one fade run at a time; OnDisable clears it to end the loop.
	/// </summary>
	System.Collections.IEnumerator locked_icon_fade_coroutine()
	{
		if (m_locked_icon_fade_coroutine_running)
		{
			yield break;
		}
		else
		{
			m_locked_icon_fade_coroutine_running = true;	
		}
		
		float inverse_multiplier = 0.4f;
		float start=1;
		float end=0.2f;
		while (m_locked_icon_fade_coroutine_running)
		{
			float t = 0;
			// t grows by 0.4 per second of fixed steps, so each half takes 2.5 s: alpha goes from
			// 1 to 0.2, then the ends swap and it returns to 1. The icon keeps its color with the
			// new alpha, while the label is drawn black.
			while (t < 1.0f)
			{
				float alpha = Mathf.Lerp(start, end, t);
				
				Color temp_color = m_level_locked_icon.renderer.material.color;
				Color new_color = new Color(temp_color.r, temp_color.g, temp_color.b, alpha);

				m_level_locked_icon.renderer.material.color = new_color;
				new_color = new Color(0f, 0f, 0f, alpha);
				if (m_level_locked_text_mesh)
				{
					m_level_locked_text_mesh.renderer.material.color = new_color;
				}

				yield return new WaitForFixedUpdate();
				t += Time.fixedDeltaTime * inverse_multiplier;
			}
			
			float temp = start;
			start = end;
			end = temp;
		}
	}


	/*
	 * Getter Methods
	 */
	 
	public int get_level_item_unlocks()
	{
		return m_level_item_unlocks;
	}
	
	public UIButton get_shop_button()
	{
		return m_shop_button;
	}
	
	public string get_product_id()
	{
		return m_product_id_string;
	}
	
	public bool get_unlock_state()
	{
		return m_unlocked_state;
	}
	
	public int get_number_of_consumables_gained()
	{
		return m_number_of_consumables_gained;
	}
	
	// Whether this item is bought through the store
	public bool uses_storekit()
	{
		return m_storekit_button;
	}
	
	// The amount of coins this item will cost
	public int get_currency_cost()
	{
		// The cast truncates, so a cost of 2.9 reports 2.
		return (int)m_currency_cost;
	}
	
	// The display name of the product
	public string get_product_name()
	{
		return m_product_name;
	}
	
	public IAP_purchase_type get_IAP_purchase_type()
	{
		return m_iap_purchase_type;
	}
	
	// The index of the item we unlocked
	public int get_unlocked_index()
	{
		if (m_unlocked_button)
		{
			return m_unlocked_button.get_unlocked_item_index();
		}
		return -1;
	}
	
	// The identifier corresponding to the type of item
	public int get_unlocked_identifier()
	{
		if (m_unlocked_button)
		{
			return m_unlocked_button.get_unlocked_item_identifier();
		}
		return -1;
	}
	
	// A flag for whether this item is something we only get to buy once
	public bool does_unlock_once()
	{
		return m_unlocks_once;
	}
	
	// A way to organize and keep track of items
	public ShopItemUnlocked.UnlockTypes get_unlock_type()
	{
	    if (m_unlocked_button)
		{
			return m_unlocked_button.get_unlock_item_type();
		}
		else
		{
		    // Without a counterpart the type comes from the method name; "grabs" is tested first,
		    // so a name containing both words counts as grabs.
		    if (m_method_to_invoke.Contains("grabs"))
		    {
		        return ShopItemUnlocked.UnlockTypes.UNLOCK_GRABS;
		    }
		    else if (m_method_to_invoke.Contains("mana"))
		    {
		        return ShopItemUnlocked.UnlockTypes.UNLOCK_MANA;
		    }
		    return ShopItemUnlocked.UnlockTypes.UNLOCK_NONE;
		} 
	}
	
	public string[] get_description()
	{
		return m_item_description;
	}
	
	public string get_description_consolidated()
	{
		// Joins the lines with newlines, so {"a", "b"} becomes "a\nb"; an empty array returns
		// null, which init shows as empty text.
		if (m_item_description.Length > 0)
		{
			string new_string = m_item_description[0];
			for (int i = 1; i < m_item_description.Length; ++i)
			{
				new_string = new_string + "\n" + m_item_description[i];
			}
			return new_string;
		}
		return null;		
	}
	
	// Every item of this type from different sources call this method, this
	// doesn't mean the change is permanant
	public void invoke_method()
	{
		// The method is looked up by name at run time through Invoke with no delay; an empty name
		// or a missing script does nothing.
		if (m_script_with_method_to_invoke != null && m_method_to_invoke != string.Empty)
			m_script_with_method_to_invoke.Invoke(m_method_to_invoke, 0);
	}
	
	public void turn_on()
	{
		if (m_unlocked_button)
			m_unlocked_button.turn_on_off_item();
	}
	
	public void OnEnable()
	{
		// An unlocked item hides itself whenever it is re-enabled, so only its counterpart shows.
		if (m_unlocked_state)
		{
			gameObject.SetActiveRecursively(false);
		}
		else if (m_level_locked_icon && !m_level_locked_icon.stay_disabled)
		{
			StartCoroutine(locked_icon_fade_coroutine( ));
		}  
	}

	public void OnDisable()
	{
		// since we are disabled, and our coroutine will no longer run, we'll tell it to stop also
		m_locked_icon_fade_coroutine_running = false;
	}
	
	public void SetActive(bool active)
	{
		if (m_icons != null)
		{
			for (int i = 0; i < m_icons.Length; ++i)
			{
				// Icons with fewer than two animations are left alone; otherwise animation 1 marks
				// active and animation 0 inactive.
				if (m_icons[i] && m_icons[i].animations.Length >= 2)
				{
					if (active)
					{
						m_icons[i].PlayAnim(1);
					}
					else 
					{
						m_icons[i].PlayAnim(0);
					}
				}
			}
		}		
	}
	
	public GameObject get_main_icon()
	{
		if (m_icons != null && m_icons.Length > 0 && m_icons[0] != null)
			return m_icons[0].gameObject;
		return null;
	}
	
	private void shrink_button_on_tap(ref POINTER_INFO p_info)
	{
		// A press shrinks the button to BUTTON_SHRINK_FACTOR times the scale cached in init, so 1
		// becomes 0.9. Tap and both release events restore it, and other events leave the scale
		// unchanged.
		switch (p_info.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				transform.localScale = m_cached_local_scale * BUTTON_SHRINK_FACTOR;
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				transform.localScale = m_cached_local_scale;
				break;
		}              
	}
}
