// The repeated shapes of the machine scenes (MachineScene.cs): panels and buttons, item prefabs, claws, bonus items,
// missions, shop items, and the game's private serialized entry types. Art is a blank placeholder throughout.
using System;
using System.Reflection;
using UnityEngine;

public static class MachineParts
{
	// ---- plain objects

	/// <summary>go, placed at the local position (x, y, z).</summary>
	public static GameObject At(GameObject go, float x, float y, float z)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>An axis-aligned box collider of the given size, solid or a trigger.</summary>
	public static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A Rigidbody; the bodies that hang from joints in the real machine get no gravity (there are no joints here).</summary>
	public static Rigidbody Body(GameObject go, bool gravity = true)
	{
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = gravity;
		return body;
	}

	/// <summary>A child with a particle emitter that starts off.</summary>
	public static ParticleEmitter Emitter(GameObject parent, string name)
	{
		ParticleEmitter emitter = Kit.Child<ParticleEmitter>(parent, name);
		emitter.emit = false;
		return emitter;
	}

	/// <summary>A child with a renderer (the code toggles or colours its renderer).</summary>
	public static GameObject Shown(GameObject parent, string name)
	{
		GameObject go = Kit.Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	/// <summary>A sprite with a named animation per entry (PlayAnim indexes them).</summary>
	public static PackedSprite Animated(GameObject parent, string name, params string[] animations)
	{
		PackedSprite sprite = Kit.Sprite(parent, name);
		sprite.animations = Array.ConvertAll(animations, a => Kit.New<UVAnimation>("name", a, "duration", 0.5f));
		return sprite;
	}

	/// <summary>An array of one of the game's private serialized entry classes (owner.nested), one entry per list of
	/// name/value field pairs.</summary>
	public static Array Entries(Type owner, string nested, params object[][] entries)
	{
		Type type = owner.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic);
		Array array = Array.CreateInstance(type, entries.Length);
		for (int i = 0; i < entries.Length; ++i)
		{
			object entry = Activator.CreateInstance(type, true);
			Kit.Set(entry, entries[i]);
			array.SetValue(entry, i);
		}
		return array;
	}

	// ---- UI

	/// <summary>A panel under its manager (or under any parent); non-starting panels are deactivated at the end of the build.</summary>
	public static GameObject Panel(GameObject parent, string name)
	{
		return Kit.Child<UIPanel>(parent, name).gameObject;
	}

	/// <summary>A button that brings in (or dismisses) a panel of a manager on tap, then invokes method on target if given.</summary>
	public static UIBtnChangePanel ChangePanel(GameObject parent, string name, UIPanelManager manager, string panel,
		MonoBehaviour target = null, string method = "")
	{
		return Kit.Child<UIBtnChangePanel>(parent, name, "panelManager", manager, "panel", panel,
			"changeType", panel == null ? UIBtnChangePanel.ChangeType.DISMISS : UIBtnChangePanel.ChangeType.SHOW,
			"scriptWithMethodToInvoke", target, "methodToInvoke", method);
	}

	/// <summary>A two-state toggle button ("Off", "On") whose tap invokes method on target.</summary>
	public static UIStateToggleBtn Toggle(GameObject parent, string name, MonoBehaviour target, string method)
	{
		return Kit.Child<UIStateToggleBtn>(parent, name, "scriptWithMethodToInvoke", target, "methodToInvoke", method);
	}

	/// <summary>A TextMesh whose renderer the code blinks.</summary>
	public static TextMesh ShownText(GameObject parent, string name, string text = "")
	{
		TextMesh t = Kit.Text(parent, name, text);
		t.gameObject.AddComponent<MeshRenderer>();
		return t;
	}

	// ---- pit items (prefabs, shared by both machines where their content is the same)

	static readonly Vector3 s_item_size = new Vector3(0.2f, 0.2f, 0.2f);

	/// <summary>An item prefab: ItemBase with its identity, a Rigidbody and a box on the root. Named by content, so a
	/// prefab is shared wherever the same item is meant.</summary>
	public static ItemBase Item(string name, ItemBase.ItemType type, int id, int collection, ItemBase.ItemWeight weight,
		bool collected_at_top, float xp, BonusManager.BonusTypes bonus = BonusManager.BonusTypes.BONUS_NONE)
	{
		return Kit.Prefab(name, p =>
		{
			Body(p);
			Box(p, s_item_size.x, s_item_size.y, s_item_size.z);
			p.AddComponent<MeshRenderer>();
			Kit.Add<ItemBase>(p, "m_item_type", type, "m_item_identifier", id, "m_collection_identifier", collection,
				"m_item_weight", weight, "m_collected_at_top", collected_at_top, "m_xp", xp, "m_bonus_type", bonus);
		}).GetComponent<ItemBase>();
	}

	// ---- claws

	public static readonly string[] s_claw_clips = { "close", "open", "open_full", "shut" };

	/// <summary>Makes go a claw: the trigger box that items attach to, the four clips it plays, and its grab point.</summary>
	public static PrizeClaw Claw(GameObject go, float move_speed, float return_speed, float drop_rate, float raise_rate, float instability)
	{
		Box(go, 0.3f, 0.3f, 0.3f, true);
		go.AddComponent<MeshRenderer>();
		Animation animation = go.AddComponent<Animation>();
		foreach (string clip in s_claw_clips)
			animation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		GameObject grab = At(Kit.Obj("GrabPosition", go), 0f, -0.15f, 0f);
		return Kit.Add<PrizeClaw>(go, "m_move_speed", move_speed, "m_return_speed", return_speed, "m_drop_distance", 1.0f,
			"m_drop_rate", drop_rate, "m_raise_rate", raise_rate, "m_instability_factor", instability,
			"m_grab_position", grab.transform, "m_accuracy_factor", 1.5f,
			"m_rising_fall_check_timings", new float[] { 0.3f, 0.7f },
			"m_returning_fall_check_timings", new float[] { 0.4f, 0.8f });
	}

	// ---- bonus items

	/// <summary>A power button: the bonus item T on a button whose tap calls its on_button_pressed.</summary>
	public static T Power<T>(GameObject parent, string name, BonusManager.BonusTypes type, int cost, int level, params object[] fields)
		where T : BonusItem
	{
		GameObject go = Kit.Obj(name, parent);
		T item = Kit.Add<T>(go, "m_bonus_type", type, "m_display_name", name, "m_bonus_cost", cost, "m_level_unlocked", level);
		Kit.Set(item, fields);
		Kit.Add<UIButton>(go, "scriptWithMethodToInvoke", item, "methodToInvoke", "on_button_pressed");
		return item;
	}

	/// <summary>A reward tier of a generic-reward bonus (coins, grabs, xp, max mana), doubled while x2 is on.</summary>
	public static object[] Tier(int coins, int grabs, float xp, int max_mana)
	{
		return new object[] { "m_currency_amount", coins, "m_consumable_amount", grabs, "m_xp_amount", xp, "m_max_mana_amount", max_mana,
			"m_affected_by_double_bonus", true };
	}

	/// <summary>A generic-reward bonus (trade-in of a collection set, or the puzzle reward) with its tiers and their texts.</summary>
	public static BonusItemWithGenericReward Reward(GameObject go, string name, SpriteBase icon, string[] descriptions, params object[][] tiers)
	{
		return Kit.Add<BonusItemWithGenericReward>(go, "m_bonus_type", BonusManager.BonusTypes.BONUS_GENERIC_REWARDS,
			"m_display_name", name, "m_trade_in_icon", icon, "m_custom_description", descriptions,
			"m_reward_tiers", Entries(typeof(BonusItemWithGenericReward), "BonusRewardTier", tiers));
	}

	/// <summary>A trade-in icon prefab: a sprite with the text of the reward amount.</summary>
	public static SpriteBase Icon(string name)
	{
		return Kit.Prefab(name, p =>
		{
			p.AddComponent<MeshRenderer>();
			p.AddComponent<PackedSprite>();
			Kit.Text(p, "IconValue");
		}).GetComponent<SpriteBase>();
	}

	// ---- missions

	/// <summary>A mission counting uses of a bonus; id is its save identifier (0..n-1 in name order under its parent).</summary>
	public static Mission BonusMission(GameObject parent, string name, int id, BonusManager.BonusTypes bonus, int times, int reward,
		string short_description, int required_level = 0, bool not_interruptable = false)
	{
		return Kit.Child<BonusUsedMission>(parent, name, "m_mission_identifier", id, "m_bonus_type", bonus, "m_num_times", times,
			"m_reward", reward, "m_short_description", short_description,
			"m_description", short_description + " to earn " + reward + " coins.",
			"m_required_player_level", required_level, "m_not_interruptable", not_interruptable,
			"m_wait_to_pop_up_next_after_finished", 1.0f);
	}

	// ---- shop

	/// <summary>A shop item paid in coins: its button, cost text and the store hookup it invokes.</summary>
	public static ShopItem CoinItem(GameObject parent, string name, int cost, MonoBehaviour hookups, string method,
		params object[] fields)
	{
		GameObject go = Kit.Obj(name, parent);
		Kit.Add<UIButton>(go);
		ShopItem item = Kit.Add<ShopItem>(go, "m_product_name", name, "m_currency_cost", (float)cost,
			"m_cost_text_mesh", Kit.Text(go, name + "Cost"), "m_script_with_method_to_invoke", hookups, "m_method_to_invoke", method);
		Kit.Set(item, fields);
		return item;
	}

	/// <summary>A shop item bought through the store (billing), by product id.</summary>
	public static ShopItem StoreItem(GameObject parent, string name, string product_id, ShopItem.IAP_purchase_type type,
		int amount, bool unlocks_once)
	{
		GameObject go = Kit.Obj(name, parent);
		Kit.Add<UIButton>(go);
		return Kit.Add<ShopItem>(go, "m_product_name", name, "m_storekit_button", true, "m_product_id_string", product_id,
			"m_iap_purchase_type", type, "m_number_of_consumables_gained", amount, "m_unlocks_once", unlocks_once,
			"m_method_to_invoke", "");
	}

	/// <summary>A claw bought once with coins, and the button that replaces it once owned (a tap equips or unequips
	/// claw index; -1 is the machine's own claw, owned from the start). group: one claw equipped per group.</summary>
	public static ShopItem ClawItem(GameObject parent, string name, int cost, int index, int group)
	{
		GameObject owned = Kit.Obj(name + "Owned", parent);
		ShopItemUnlocked unlocked = Kit.Add<ShopItemUnlocked>(owned, "m_unlock_item_type", ShopItemUnlocked.UnlockTypes.UNLOCK_NONE,
			"m_is_default", index < 0, "m_unlocked_item_index", index, "m_unlocked_item_identifier", group,
			"m_check_mark", Kit.Child<ForceDeactivate>(owned, name + "Equipped"));
		Kit.Add<UIButton>(owned, "scriptWithMethodToInvoke", unlocked, "methodToInvoke", "turn_on_off_item");

		GameObject go = Kit.Obj(name, parent);
		Kit.Add<UIButton>(go);
		PackedSprite icon = Animated(go, name + "Icon", "off", "on");
		return Kit.Add<ShopItem>(go, "m_product_name", name, "m_currency_cost", (float)cost, "m_cost_text_mesh", Kit.Text(go, name + "Cost"),
			"m_unlocks_once", true, "m_unlocked_button", unlocked, "m_icons", new PackedSprite[] { icon }, "m_method_to_invoke", "");
	}
}
