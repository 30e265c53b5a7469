using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the shop panels: sets up every ShopItem and ShopHelp below it, refreshes the level and
/// trade-in locks each time a shop panel opens, and buys the tapped item, with coins or through the
/// store.
/// </summary>
public class ShopScreen : MonoBehaviour
{
	// Store product ids. MainMenu compares purchase results against these in the menu scene, where
	// no ShopScreen exists, so they are plain statics. The matching ShopItems carry the same ids.
	public static string s_second_machine = "unlock_machine_two";
	public static string s_remove_ads = "remove_ads";
	
	private GameUIManager m_game_ui_manager = null;
	private ShopItem[] m_shop_items = null;
	private ShopHelp[] m_shop_helps = null;
	private bool[] m_loaded_unlock_states = null;
	private int m_scene = 0;
	
	/// <summary>
	/// Runs after load_instance_data, whose saved unlock states are handed to the items here.
	/// </summary>
	public void init(GameUIManager game_ui_manager, LevelManager level_manager)
	{
		m_game_ui_manager = game_ui_manager;
		find_shop_items();
		
		// The groups are static and outlive the scene, so they are emptied before the items'
		// unlocked buttons join them again.
		ShopItemGroup.empty_static_variables();
		
		for (int i = 0; i < m_shop_items.Length; ++i)
		{
			ShopItem item = m_shop_items[i];
			bool unlocked = (m_loaded_unlock_states != null && i < m_loaded_unlock_states.Length) ? m_loaded_unlock_states[i] : false;
			item.init(unlocked, level_manager);
			
			// The button is only known once the item is initialised. A delegate, unlike the
			// button's method to invoke, knows which item was tapped.
			UIButton shop_button = item.get_shop_button();
			if (shop_button)
			{
				shop_button.AddInputDelegate((ref POINTER_INFO ptr) => on_shop_item_input(ref ptr, item));
			}
		}
		
		m_shop_helps = gameObject.GetComponentsInChildren<ShopHelp>(true);
		foreach (ShopHelp help in m_shop_helps)
		{
			help.init();
			UIButton help_button = help.get_shop_help_button();
			if (help_button)
			{
				help_button.AddInputDelegate((ref POINTER_INFO ptr) => on_shop_help_input(ref ptr, help));
			}
		}
		
		if (m_game_ui_manager)
		{
			m_game_ui_manager.register_panel_change_delegate(on_shop_opened, GameUIManager.PanelChange.PANEL_SHOP);
		}
		else
		{
			Debug.LogError("ShopScreen: no GameUIManager passed to init");
		}
	}
	
	/// <summary>
	/// Runs on every shop panel bring-in: the locks follow the player's level and trade-in levels at
	/// that moment, and any help left from the last visit is put away.
	/// </summary>
	private void on_shop_opened()
	{
		Player player = Player.get_instance();
		if (player)
		{
			foreach (ShopItem item in m_shop_items)
			{
				item.shop_open_set_up(player.get_current_level());
			}
		}
		hide_all_help(null);
	}
	
	private void on_shop_item_input(ref POINTER_INFO ptr, ShopItem item)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			try_purchase(item);
		}
	}
	
	private void on_shop_help_input(ref POINTER_INFO ptr, ShopHelp help)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Only one help text shows at a time.
			hide_all_help(help);
			help.showHelp();
		}
	}
	
	private void hide_all_help(ShopHelp except)
	{
		if (m_shop_helps != null)
		{
			foreach (ShopHelp shop_help in m_shop_helps)
			{
				if (shop_help != except)
				{
					shop_help.hideHelp();
				}
			}
		}
	}
	
	/// <summary>
	/// Items still locked by level or trade-in level, and one-time items already owned, are refused.
	/// Coin items are paid and granted at once; store items are only granted when the store reports
	/// the purchase complete.
	/// </summary>
	private void try_purchase(ShopItem item)
	{
		// Despite their names these two are true while the item is locked.
		if (item.is_item_level_unlocked() || item.is_item_trade_unlocked())
		{
			play_sound(SoundItem.SoundEnum.SOUND_CANCEL);
			return;
		}
		if (item.does_unlock_once() && item.get_unlock_state())
		{
			return;
		}
		
		if (item.uses_storekit())
		{
			IABAndroidManager instance = IABAndroidManager.instance;
			
			// When billing is unavailable nothing happens, as in the main menu.
			if (instance.is_billing_available())
			{
				IABAndroid.purchaseProduct(item.get_product_id());
			}
			return;
		}
		
		Player player = Player.get_instance();
		if (!player)
		{
			return;
		}
		int cost = item.get_currency_cost();
		if (player.can_spend_bonus_currency_amount(cost))
		{
			player.actually_spend_amount(cost);
			item.invoke_method();
			if (item.does_unlock_once())
			{
				unlock_item(item);
			}
			play_sound(SoundItem.SoundEnum.SOUND_PURCHASE_SOUND);
		}
		else
		{
			Debug.Log("ShopScreen: not enough coins for " + item.get_product_name());
			play_sound(SoundItem.SoundEnum.SOUND_CANCEL);
		}
	}
	
	/// <summary>
	/// Called by the billing plugin once a store purchase is paid. The item with that product id is
	/// granted by its purchase type. The id must not be null.
	/// </summary>
	public void purchase_complete(string item_id)
	{
		ShopItem item = find_item_by_product_id(item_id);
		if (!item)
		{
			Debug.LogWarning("ShopScreen: no shop item for purchased product " + item_id);
			return;
		}
		
		Player player = Player.get_instance();
		switch (item.get_IAP_purchase_type())
		{
			case ShopItem.IAP_purchase_type.IAP_GRABS:
				if (player)
				{
					player.increment_premium_consumables(item.get_number_of_consumables_gained(), true);
				}
				break;
			case ShopItem.IAP_purchase_type.IAP_COINS:
				if (player)
				{
					player.change_current_bonus_currency(item.get_number_of_consumables_gained(), false, true);
				}
				break;
			case ShopItem.IAP_purchase_type.IAP_REMOVE_ADS:
				if (m_game_ui_manager && !m_game_ui_manager.are_ads_permanently_removed())
				{
					m_game_ui_manager.set_ads_permanently_disabled();
				}
				break;
			case ShopItem.IAP_purchase_type.IAP_SECOND_MACHINE:
				// The same key the main menu reads to open machine two.
				PlayerPrefs.SetInt("machine_two_unlocked", 1);
				break;
			default:
				item.invoke_method();
				break;
		}
		
		// A repeated report for an item already owned must not equip it again, which would take
		// it off.
		if (item.does_unlock_once() && !item.get_unlock_state())
		{
			unlock_item(item);
		}
		play_sound(SoundItem.SoundEnum.SOUND_PURCHASE_SOUND);
	}
	
	/// <summary>
	/// Called by the billing plugin when a purchase is not paid; nothing is granted.
	/// </summary>
	public void purchase_failed()
	{
		Debug.Log("ShopScreen: purchase failed");
	}
	
	/// <summary>
	/// A one-time item swaps to its unlocked button, which is then equipped, and the new state is
	/// saved at once.
	/// </summary>
	private void unlock_item(ShopItem item)
	{
		item.set_unlock_state(true);
		item.turn_on();
		save_instance_data(m_scene);
	}
	
	private ShopItem find_item_by_product_id(string product_id)
	{
		find_shop_items();
		foreach (ShopItem item in m_shop_items)
		{
			if (item.uses_storekit() && product_id.Equals(item.get_product_id()))
			{
				return item;
			}
		}
		return null;
	}
	
	private void find_shop_items()
	{
		// Shop panels and unlocked items are inactive much of the time, so inactive ones are
		// included.
		if (m_shop_items == null)
		{
			m_shop_items = gameObject.GetComponentsInChildren<ShopItem>(true);
		}
	}
	
	private void play_sound(SoundItem.SoundEnum sound)
	{
		SoundManager sound_manager = SoundManager.get_instance();
		if (sound_manager)
		{
			sound_manager.play_sound(sound, false);
		}
	}
	
	/// <summary>
	/// Keys are per scene and per item: the product id, or the object name for coin items.
	/// </summary>
	private static string get_unlock_key(int scene, ShopItem item)
	{
		string item_key = item.get_product_id();
		if (string.IsNullOrEmpty(item_key))
		{
			item_key = item.gameObject.name;
		}
		return "ShopScreen::scene_" + scene + "::" + item_key + "::unlocked";
	}
	
	//Save/load functions
	public void save_instance_data(int scene)
	{
		if (m_shop_items == null)
		{
			return;
		}
		foreach (ShopItem item in m_shop_items)
		{
			if (item.does_unlock_once())
			{
				PlayerPrefs.SetInt(get_unlock_key(scene, item), item.get_unlock_state() ? 1 : 0);
			}
		}
	}
	
	/// <summary>
	/// Runs before init: only reads and keeps each item's saved state. Ad removal and machine two
	/// also count as owned when bought elsewhere, e.g. from the main menu.
	/// </summary>
	public void load_instance_data(int scene, bool ads_removed)
	{
		m_scene = scene;
		find_shop_items();
		
		m_loaded_unlock_states = new bool[m_shop_items.Length];
		for (int i = 0; i < m_shop_items.Length; ++i)
		{
			ShopItem item = m_shop_items[i];
			if (!item.does_unlock_once())
			{
				continue;
			}
			bool unlocked = (PlayerPrefs.GetInt(get_unlock_key(scene, item), 0) != 0);
			if (item.get_IAP_purchase_type() == ShopItem.IAP_purchase_type.IAP_REMOVE_ADS)
			{
				unlocked = unlocked || ads_removed;
			}
			else if (item.get_IAP_purchase_type() == ShopItem.IAP_purchase_type.IAP_SECOND_MACHINE)
			{
				unlocked = unlocked || (PlayerPrefs.GetInt("machine_two_unlocked", 0) == 1);
			}
			m_loaded_unlock_states[i] = unlocked;
		}
	}
}
