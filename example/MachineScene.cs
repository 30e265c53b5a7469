// The machine scenes: "Halloween" (machine one, scene 0, two puzzle boards) and "Harvest" (machine two, scene 1).
// One builder; the two differ only in the values below. Only the objects, components and serialized values the
// machine's jobs use; art is a blank placeholder (MachineParts.cs has the repeated shapes).
//
// Layout (world units): the claw's trolley starts at (0, 1.5, 0) and moves over x, z in -1..1; the basket is a
// shallow trigger on the floor of the near-left corner (x, z below -0.6, where grabbing is off), below a dropping
// puzzle piece's spiral; the pit floor's top is y = 0 and items (0.2 boxes)
// drop in around (0.2, 0.2).
using System;
using UnityEngine;
using static MachineParts;
using Bonus = BonusManager.BonusTypes;

/// <summary>
/// Builds one claw-machine scene from a Values record; both machines go through the same Build, so
/// a change there affects both scenes.
/// </summary>
public static class MachineScene
{
	/// <summary>
	/// The per-machine settings that Build reads; nothing else differs between the two scenes.
	/// </summary>
	sealed class Values
	{
		public string Scene;                 // the code tests the name ("Halloween": two boards; "Harvest": boards counted from 1)
		public int Index;                    // the scene number in every save key
		public string[] Boards;              // puzzle boards
		public int FirstBoardId;             // collection id of board 0's pit pieces
		public string[][] Sets;              // collection sets: name, then a prize per rarity, very common first
		public (string name, float move, float ret, float instability, int cost)[] Claws;  // claws sold in the shop
	}

	/// <summary>
	/// Two boards, so the Christmas board's pieces also reach the Spawner's XMAS lists, and sets
	/// get ids 0 and 1.
	/// </summary>
	static readonly Values s_halloween = new Values
	{
		Scene = "Halloween", Index = 0,
		Boards = new[] { "Halloween", "Christmas" }, FirstBoardId = 0,
		Sets = new[] {
			new[] { "Sweets", "Candy Corn", "Lollipop", "Toffee Apple", "Chocolate Skull", "Golden Pumpkin" },
			new[] { "Monsters", "Bat", "Ghost", "Mummy", "Werewolf", "Vampire" } },
		Claws = new[] { ("WitchClaw", 0.6f, 1.2f, 0.4f, 100), ("BatClaw", 0.7f, 1.4f, 0.3f, 250) },
	};

	/// <summary>
	/// One board whose collection id starts at 1, so its piece prefabs are named Piece1_0 to
	/// Piece1_17.
	/// </summary>
	static readonly Values s_harvest = new Values
	{
		Scene = "Harvest", Index = 1,
		Boards = new[] { "Harvest" }, FirstBoardId = 1,
		Sets = new[] {
			new[] { "Farm", "Hen", "Pig", "Cow", "Horse", "Golden Goose" },
			new[] { "Orchard", "Apple", "Pear", "Plum", "Peach", "Golden Apple" } },
		Claws = new[] { ("PitchforkClaw", 0.6f, 1.2f, 0.4f, 100), ("ScarecrowClaw", 0.7f, 1.4f, 0.3f, 250) },
	};

	/// <summary>
	/// The scene entry points; each builds the whole scene in a single call.
	/// </summary>
	public static void Halloween() { Build(s_halloween); }
	public static void Harvest() { Build(s_harvest); }

	// ---- values both machines share

	const int c_pieces_per_board = 18;   // as the menu counts them
	// Coin values (a coin's identifier is its value); the first is the consolation coin, and one is above 10 (the
	// coin shower re-rolls coins of 10 or less).
	static readonly int[] s_coins = { 1, 5, 25 };
	// Special item i (a gem) fires bonus i.
	static readonly Bonus[] s_gems = { Bonus.BONUS_SPECIAL_ITEM_BLUE, Bonus.BONUS_SPECIAL_ITEM_RED, Bonus.BONUS_SPECIAL_ITEM_PURPLE,
		Bonus.BONUS_SPECIAL_ITEM_GREEN, Bonus.BONUS_SPECIAL_ITEM_WHITE, Bonus.BONUS_X2_MONEY_AND_XP };
	// Grab packs, and mana packs with the player level they need, for coins; each through PrizeClawStoreHookups.give_<amount>_<what>.
	static readonly (int amount, int cost)[] s_grab_packs = { (4, 20), (15, 60), (35, 120), (70, 200) };
	/// <summary>
	/// Each pack becomes a coin shop item that calls give_&lt;amount&gt;_mana; its level goes to
	/// m_level_item_unlocks, so the 75 and 100 packs need levels 3 and 5 and the first two need
	/// none.
	/// </summary>
	static readonly (int amount, int cost, int level)[] s_mana_packs = { (25, 50, 0), (50, 90, 0), (75, 120, 3), (100, 150, 5) };
	// A collection set's trade-in tiers (coins, grabs, xp, max mana), and the trade-in ranks.
	static readonly string[] s_trade_in_texts = { "50 coins", "10 claws", "100 coins and 10 more max mana" };
	/// <summary>
	/// Each set's trade-in uses these three tiers in order: 50 coins and 10 xp, then 10 grabs and
	/// 20 xp, then 100 coins, 50 xp and 10 max mana. They line up one to one with s_trade_in_texts.
	/// </summary>
	static readonly object[][] s_trade_in_tiers = { Tier(50, 0, 10, 0), Tier(0, 10, 20, 0), Tier(100, 0, 50, 10) };
	/// <summary>
	/// One trade-in icon prefab is made per reward type, in this order, and paired with it in
	/// BonusManager's icon map.
	/// </summary>
	static readonly BonusItemWithGenericReward.RewardTypes[] s_reward_icons = { BonusItemWithGenericReward.RewardTypes.REWARD_CURRENCY,
		BonusItemWithGenericReward.RewardTypes.REWARD_CONSUMABLE, BonusItemWithGenericReward.RewardTypes.REWARD_EXPERIENCE,
		BonusItemWithGenericReward.RewardTypes.REWARD_MAX_ENERGY, BonusItemWithGenericReward.RewardTypes.REWARD_ENERGY,
		BonusItemWithGenericReward.RewardTypes.REWARD_PUZZLE };
	/// <summary>
	/// The rank names and the trade-in tier counts they carry, built into
	/// CollectionSetManager.TradeInRank objects.
	/// </summary>
	static readonly (string name, int tiers)[] s_ranks = { ("Novice", 2), ("Collector", 3), ("Master", 5) };

	/// <summary>
	/// Creates objects in an order set by their references: most parts are built before the
	/// components that point at them, and the fields that point both ways are filled in by the
	/// Kit.Set calls near the end. Everything is active while it is built, and the panels that
	/// start hidden are switched off only in the last steps.
	/// </summary>
	static void Build(Values m)
	{
		// ---- the game, the player and the services every manager uses
		GameObject cam = At(Kit.Obj("MainCamera"), 0f, 2.5f, -3f);
		// The tag lets code that looks for the main camera by tag find this one.
		cam.tag = "MainCamera";
		// The same camera is handed to PrizesScreen and to the banner placeholder.
		Camera camera = Kit.Add<Camera>(cam);
		// GameClawz lives on the camera object; it gets the save index and scene name from Values,
		// and return_to_main_menu is wired to the menu button below.
		GameClawz game = Kit.Add<GameClawz>(cam, "m_scene_index", m.Index, "m_game_name", m.Scene, "m_consumable_name", "claws",
			"m_menu_scene", "MainScreen");
		Kit.Add<Player>(Kit.Obj("Player"));
		Kit.Add<ScalabilityManager>(Kit.Obj("ScalabilityManager"));
		// The level curve: a cap of 50, 100 xp to reach level two, 25 more per level, and a
		// consumable limit that grows by one per level.
		LevelManager level_manager = Kit.Add<LevelManager>(Kit.Obj("LevelManager"), "m_level_cap", 50, "m_xp_to_level_two", 100f,
			"m_xp_increase_per_level", 25f, "m_consumable_limit_increase_per_level", 1);

		// Three audio sources: one-shot sounds, loops and music; only Loops and Music are set to
		// loop.
		GameObject sound = Kit.Obj("SoundManager");
		AudioSource loops = Kit.Child<AudioSource>(sound, "Loops"), music = Kit.Child<AudioSource>(sound, "Music");
		loops.loop = music.loop = true;
		music.clip = new AudioClip { name = "music" };
		Kit.Add<SoundManager>(sound, "m_audio_source", Kit.Child<AudioSource>(sound, "Sounds"), "m_looping_audio_source", loops,
			"m_music_source", music);
		// Adds one SoundItem child per sound event, named after the event and given a blank clip
		// of the same name. SOUND_NONE and SOUNDS_SIZE are skipped because they are not real
		// sounds, so adding an enum value adds a child here with no other change.
		foreach (SoundItem.SoundEnum e in Enum.GetValues(typeof(SoundItem.SoundEnum)))
			if (e != SoundItem.SoundEnum.SOUND_NONE && e != SoundItem.SoundEnum.SOUNDS_SIZE)
				Kit.Child<SoundItem>(sound, e.ToString(), "m_sound_file", new AudioClip { name = e.ToString() }, "m_sound_play_event", e);

		// One FX prefab per FXTypes value, in enum order, so the array index equals the enum's
		// value; each has a particle emitter and device-scaled particle amounts.
		Kit.Add<FXManager>(Kit.Obj("FXManager"), "m_fx_prefabs", Array.ConvertAll((FXManager.FXTypes[])Enum.GetValues(typeof(FXManager.FXTypes)),
			t => Kit.Prefab(t.ToString(), p => { p.AddComponent<ParticleEmitter>(); Scaled(p); })));
		// The message text is a child of the manager object.
		GameObject messages = Kit.Obj("MessageManager");
		Kit.Add<MessageManager>(messages, "m_message_text", Kit.Text(messages, "MessageText"));

		// ---- the machine: corners, pit floor, basket, covers; the claw, its rope, the laser and magnet objects
		GameObject machine = Kit.Obj("Machine");
		// FarRight and NearLeft are the corners of the trolley's -1..1 range on x and z, at the
		// trolley's height.
		Transform far_right = At(Kit.Obj("FarRight", machine), 1f, 1.5f, 1f).transform;
		Transform near_left = At(Kit.Obj("NearLeft", machine), -1f, 1.5f, -1f).transform;
		// OverBasket sits at (-0.6, -0.6), the inner corner of the basket's square.
		Transform over_basket = At(Kit.Obj("OverBasket", machine), -0.6f, 1.5f, -0.6f).transform;
		// A marker at (-0.2, 1.5, -0.2), passed to the claw manager as m_check_minus_one_zone.
		Transform minus_one = At(Kit.Obj("CheckMinusOneZone", machine), -0.2f, 1.5f, -0.2f).transform;
		// Centred at y -0.5 with height 1, the floor's top face lies at y 0; PuzzleManager gets
		// this collider as m_floor_collider.
		BoxCollider floor = Box(At(Kit.Obj("PitFloor", machine), 0f, -0.5f, 0f), 3f, 1f, 3f);
		// A trigger centred at (-1, 0.05, -1) with size 0.8 covers x and z from -1.4 to -0.6 and y
		// from 0 to 0.1. GameClawz gets it as m_basket_trigger.
		BoxCollider basket = Box(At(Kit.Obj("Basket", machine), -1f, 0.05f, -1f), 0.8f, 0.1f, 0.8f, true);
		// The back, left and top covers are made with their colliders turned off, so at the start
		// nothing blocks the pit on those sides.
		foreach ((string name, Vector3 at, Vector3 size) c in new[] { ("TopBack", new Vector3(0f, 1.3f, 1.3f), new Vector3(3f, 2.6f, 0.2f)),
			("TopLeft", new Vector3(-1.3f, 1.3f, 0f), new Vector3(0.2f, 2.6f, 3f)), ("Top", new Vector3(0f, 2.7f, 0f), new Vector3(3f, 0.2f, 3f)) })
			Box(At(Kit.Obj(c.name, machine), c.at.x, c.at.y, c.at.z), c.size.x, c.size.y, c.size.z).enabled = false;

		GameObject trolley = Kit.Obj("PrizeClawManager");   // placed once its parts are under it (parenting keeps world poses)
		// The claw manager is on the trolley itself, so the claw, rope and magnet built under it
		// move with it.
		PrizeClawManager claw_manager = Kit.Add<PrizeClawManager>(trolley);
		GameObject claw_parent = Kit.Obj("ClawParent", trolley);
		// The claw parent gets a Rigidbody with gravity off, so it does not fall away from the
		// trolley.
		Body(claw_parent, false);
		// The machine's own claw: move 0.5, return 1.0, drop and raise 1.5, instability 0.5. The
		// shop claws in Values are faster (0.6 or 0.7) and steadier (0.4 or 0.3).
		PrizeClaw default_claw = Claw(At(Kit.Obj("Claw", claw_parent), 0f, -0.3f, 0f), 0.5f, 1.0f, 1.5f, 1.5f, 0.5f);
		// The magnet object is hidden at the end of Build and is handed to the magnet power as its
		// game object.
		GameObject magnet = Shown(claw_parent, "MagnetField");
		GameObject rope = Kit.Obj("Rope", trolley);
		// The nodes sit at local y 0.3, 0.2, 0.1 and 0.0 under the rope; RopeDraw gets node 0's
		// transform as the first joint and node 3 as fourth_joint.
		Rigidbody[] nodes = new Rigidbody[4];   // three joined, and the extra node "Halloween"'s claw 3 adds
		for (int i = 0; i < nodes.Length; ++i)
			nodes[i] = Body(At(Kit.Obj("RopeNode" + i, rope), 0f, 0.3f - 0.1f * i, 0f), false);
		// Only nodes 0–1 and 1–2 are joined, so node 3 has no CharacterJoint here.
		for (int i = 0; i < 2; ++i)
			Kit.Add<CharacterJoint>(nodes[i].gameObject).connectedBody = nodes[i + 1];
		Kit.Add<RopeDraw>(rope, "m_first_joint", nodes[0].transform, "fourth_joint", nodes[3]);
		At(trolley, 0f, 1.5f, 0f);
		// Each shop claw is a prefab built with Claw. Its index in this array matches the index
		// that ClawItem passes to the shop.
		PrizeClaw[] claws = Array.ConvertAll(m.Claws, c => Kit.Prefab(c.name,
			p => Claw(p, c.move, c.ret, 1.5f, 1.5f, c.instability)).GetComponent<PrizeClaw>());
		// The laser object is handed to the laser power, which gets it as its game object.
		GameObject laser = Kit.Obj("LaserSight");
		Kit.Add<Laser>(laser);

		// ---- the pit: Spawner and its item prefabs
		ItemBase[] coins = Array.ConvertAll(s_coins, v => Item("Coin" + v, ItemBase.ItemType.ITEM_COIN, v, 0, ItemBase.ItemWeight.LIGHT, true, v));
		// Gem i gets identifier i, 5 xp and the bonus s_gems[i]; for example, Gem5 fires the x2
		// money and xp bonus.
		ItemBase[] gems = new ItemBase[s_gems.Length];
		for (int i = 0; i < gems.Length; ++i)
			gems[i] = Item("Gem" + i, ItemBase.ItemType.ITEM_SPECIAL_ITEM, i, 0, ItemBase.ItemWeight.LIGHT, true, 5, s_gems[i]);
		// One row per collection set and five prizes per row. Rarity r sets the identifier, the
		// weight enum value r/2 (0, 0, 1, 1, 2) and the xp 10·(r+1). Prize1_3, for example, has
		// set 1, weight value 1 and 40 xp.
		ItemBase[][] prizes = new ItemBase[m.Sets.Length][];
		for (int s = 0; s < prizes.Length; ++s)
		{
			prizes[s] = new ItemBase[5];
			for (int r = 0; r < 5; ++r)
				prizes[s][r] = Item("Prize" + s + "_" + r, ItemBase.ItemType.ITEM_PRIZE, r, s,
					(ItemBase.ItemWeight)(r / 2), false, 10 * (r + 1));
		}
		// Piece ids count from FirstBoardId, so Halloween's Christmas pieces and Harvest's own
		// pieces are both named Piece1_0 to Piece1_17, in collection 1, with 20 xp.
		ItemBase[][] pieces = new ItemBase[m.Boards.Length][];
		for (int b = 0; b < pieces.Length; ++b)
		{
			pieces[b] = new ItemBase[c_pieces_per_board];
			for (int i = 0; i < c_pieces_per_board; ++i)
				pieces[b][i] = Item("Piece" + (b + m.FirstBoardId) + "_" + i, ItemBase.ItemType.ITEM_PUZZLE, i, b + m.FirstBoardId,
					ItemBase.ItemWeight.LIGHT, false, 20);
		}
		// Flattens the prizes set by set: index i maps to set i/5 and rarity i%5, so i = 7 gives
		// set 1, rarity 2.
		ItemBase[] all_prizes = new ItemBase[prizes.Length * 5];
		for (int i = 0; i < all_prizes.Length; ++i)
			all_prizes[i] = prizes[i / 5][i % 5];
		// The second board's pieces, or an empty array when there is a single board (Harvest), so
		// the XMAS fields are never null.
		ItemBase[] xmas_pieces = pieces.Length > 1 ? pieces[1] : new ItemBase[0];
		// The spawn point is at (0.2, 0.8, 0.2), above the pit, with a deviation of 0.6. The
		// normal and low lists get the same arrays.
		GameObject spawner = Kit.Obj("Spawner");
		Kit.Add<Spawner>(spawner, "m_deviation", 0.6f, "m_max_num_of_spawns_high", 30,
			"m_spawn_location", At(Kit.Obj("SpawnPoint", spawner), 0.2f, 0.8f, 0.2f).transform,
			"m_coins_normal", coins, "m_coins_low", coins, "m_prizes_normal", all_prizes, "m_prizes_low", all_prizes,
			"m_puzzle_pieces_normal", pieces[0], "m_puzzle_pieces_low", pieces[0],
			"m_puzzle_pieces_normal_XMAS", xmas_pieces, "m_puzzle_pieces_low_XMAS", xmas_pieces,
			"m_special_items", gems, "m_special_items_low", gems);

		// ---- the UI: GameUIManager (with the shop) and its panels, the pop-ups, the hideable sub-HUD
		GameObject ui_obj = Kit.Obj("GameUIManager");
		// GameUIManager, ShopScreen and the store hookups share one object, and the coin shop
		// items call give_ methods on these hookups.
		GameUIManager ui = Kit.Add<GameUIManager>(ui_obj);
		ShopScreen shop = Kit.Add<ShopScreen>(ui_obj);
		PrizeClawStoreHookups hookups = Kit.Add<PrizeClawStoreHookups>(ui_obj);
		GameObject popups_obj = Kit.Obj("PopUpPanelManager");
		// The pop-ups have their own panel manager, so tips, options and mission screens can show
		// without changing the main panel.
		PopUpPanelManager popups = Kit.Add<PopUpPanelManager>(popups_obj);
		HelpTipManager tips = Kit.Add<HelpTipManager>(popups_obj);
		GameObject sub_hud_obj = Kit.Obj("SubHUD");
		MainSubHUDManager sub_hud = Kit.Add<MainSubHUDManager>(sub_hud_obj);

		// the main panel: HUD counts, joystick, grab button, power buttons, mission and level HUDs
		GameObject main = Panel(ui_obj, "MainPanel");
		TextMesh coin_count = Kit.Text(main, "CoinCount");
		// The coin sprite has one animation, "spin", at UI depth 3; GameUIManager gets it as
		// m_bonus_coin_sprite.
		PackedSprite coin_sprite = Animated(main, "CoinSprite", "spin");
		Kit.Add<UISettings>(coin_sprite.gameObject, "m_ui_depth", DepthManager.DepthValues.DEPTH_UI3);
		TextMesh mana_count = Kit.Text(main, "ManaCount");
		GameObject joystick = Kit.Obj("Joystick", main);
		// The grab count on the joystick has its own renderer, so its visibility can be switched
		// on and off.
		Kit.Add<JoystickManager>(joystick, "m_consumable_counter", ShownText(joystick, "GrabCount"),
			"m_consumable_timer_bar", Kit.Child<UIProgressBar>(joystick, "GrabTimer"));
		// A tap on the grab button calls drop_claw on the claw manager; the manager also gets this
		// button as m_grab_button.
		UIActionBtn grab_button = Kit.Child<UIActionBtn>(main, "GrabButton", "scriptWithMethodToInvoke", claw_manager, "methodToInvoke", "drop_claw");
		GameObject mission_hud = Kit.Obj("MissionHUD", main);
		Kit.Add<MissionHUD>(mission_hud, "m_description_text", Kit.Text(mission_hud, "MissionText"),
			"m_progress_text", Kit.Text(mission_hud, "MissionProgress"), "m_progress_bar", Kit.Child<UIProgressBar>(mission_hud, "MissionBar"));
		GameObject level_hud = Kit.Obj("LevelHUD", main);
		Kit.Add<LevelUpHUD>(level_hud, "m_xp_bar", Kit.Child<UIProgressBar>(level_hud, "XPBar"), "m_level_text", Kit.Text(level_hud, "PlayerLevel"));
		// The HUD menu button toggles the sub-HUD's menu; OpenMenu is a separate button that shows
		// MenuPanel.
		Kit.Button(main, "HUDMenuButton", sub_hud, "toggle_menu");
		ChangePanel(main, "OpenMenu", ui, "MenuPanel");

		GameObject powers = Kit.Obj("Powers", main);
		// The bomb prefab lives in the power's single prefab entry, with type BP_BOMB.
		GameObject bomb = Kit.Prefab("Bomb", p => { p.AddComponent<MeshRenderer>(); Kit.Add<BonusBomb>(p); });
		Power<BonusItemWithPrefab>(powers, "PowerBomb", Bonus.BONUS_BOMB, 10, 1, "m_bonus_prefabs", Entries(typeof(BonusItemWithPrefab),
			"BonusPrefabContainer", new object[] { "m_type", BonusItemWithPrefab.BonusPrefabTypes.BP_BOMB, "m_prefab", bomb }));
		BonusItem iron_grip = Power<BonusItemWithFloatModifier>(powers, "PowerIronGrip", Bonus.BONUS_STRONG_CLAW, 15, 1,
			"m_float_modifiers", new float[] { 0.5f });   // halves the drop rolls
		// The iron grip effect is a child emitter that starts switched off, with device-scaled
		// particle amounts.
		Scaled(Emitter(iron_grip.gameObject, "IronGripFX").gameObject);
		// The laser and magnet powers get the objects they show, built earlier in Build.
		Power<BonusItemWithGameObject>(powers, "PowerLaser", Bonus.BONUS_LASER_SIGHT, 5, 2, "m_game_objects", new[] { laser });
		Power<BonusItemWithGameObject>(powers, "PowerMagnet", Bonus.BONUS_MAGNET_CLAW, 20, 3, "m_game_objects", new[] { magnet });
		Power<BonusItem>(powers, "PowerAntiGravity", Bonus.BONUS_ANTI_GRAVITY, 10, 4);
		// Phase out carries 10 as its float modifier and has its own emitter that starts off.
		Emitter(Power<BonusItemWithFloatModifier>(powers, "PowerPhaseOut", Bonus.BONUS_PHASE_OUT, 25, 5,
			"m_float_modifiers", new float[] { 10f }).gameObject, "PhaseOutFX");
		Power<BonusItem>(powers, "PowerCoinShower", Bonus.BONUS_BOUNTY, 30, 6);
		// The mana bar and its flashing top are handed to BonusManager, not to the panel.
		UIProgressBar mana_bar = Kit.Child<UIProgressBar>(main, "ManaBar");
		PackedSprite mana_bar_top = Animated(main, "ManaBarTop", "flash");

		// the menu panel: back to the menu scene, or on playing
		GameObject menu = Panel(ui_obj, "MenuPanel");
		// A tap returns to the menu scene through GameClawz.
		Kit.Button(menu, "MenuButton", game, "return_to_main_menu");
		ChangePanel(menu, "ResumeButton", ui, "MainPanel");

		// the shop: grab and mana packs for coins (ShopPanelGrabs); claws and store items (ShopPanelItems)
		GameObject shop_grabs = Panel(ui_obj, "ShopPanelGrabs");
		// Remembers the first grab pack, 4 grabs for 20 coins; ?? keeps the first item, so the
		// cheapest one is the first in s_grab_packs.
		ShopItem cheapest = null;
		foreach (var pack in s_grab_packs)
		{
			// For example, the 15-grab pack costs 60 coins and calls give_15_grabs on the hookups.
			ShopItem item = CoinItem(shop_grabs, "BuyGrabs" + pack.amount, pack.cost, hookups, "give_" + pack.amount + "_grabs");
			cheapest = cheapest ?? item;
		}
		foreach (var pack in s_mana_packs)
			CoinItem(shop_grabs, "BuyMana" + pack.amount, pack.cost, hookups, "give_" + pack.amount + "_mana", "m_level_item_unlocks", pack.level);
		// The help text box is kept off by ForceDeactivate; ShopHelp gets the box and its message.
		GameObject help_text = Kit.Obj("GrabsHelpText", shop_grabs);
		Kit.Add<TextMesh>(help_text);
		Kit.Add<ForceDeactivate>(help_text);
		GameObject help_button = Kit.Obj("GrabsHelp", shop_grabs);
		Kit.Add<UIButton>(help_button);
		Kit.Add<ShopHelp>(help_button, "m_help_text", "Buy claws with coins; claws also come back over time.", "m_text_box", help_text);
		// A tap calls the behaviour's own OnPress.
		FreeGrabsButtonBehavior free_grabs = Kit.Add<FreeGrabsButtonBehavior>(Kit.Obj("FreeGrabs", shop_grabs));
		Kit.Add<UIButton>(free_grabs.gameObject, "scriptWithMethodToInvoke", free_grabs, "methodToInvoke", "OnPress");
		UIScrollList shop_list = Kit.Child<UIScrollList>(shop_grabs, "ShopList");
		// The grab list scrolls in three stops: 0, 0.5 and 1.
		ShopArrows shop_arrows = Kit.Add<ShopArrows>(shop_grabs, "m_scroll_list", shop_list, "m_scroll_locations", new float[] { 0f, 0.5f, 1f },
			"m_num_blink_times", 3, "m_arrow_blink_time", 0.5f, "m_arrow_blink_fade_time", 0.2f, "m_arrow_blink_period", 1f, "m_arrow_wait_to_return", 10f);
		GameObject shop_up = Shown(shop_grabs, "ShopUp"), shop_down = Shown(shop_grabs, "ShopDown");
		Kit.Add<UIButton>(shop_up, "scriptWithMethodToInvoke", shop_arrows, "methodToInvoke", "move_list_up");
		Kit.Add<UIButton>(shop_down, "scriptWithMethodToInvoke", shop_arrows, "methodToInvoke", "move_list_down");
		// The arrows are set after the buttons exist, because each button already targets
		// shop_arrows.
		Kit.Set(shop_arrows, "m_arrows", new[] { shop_up, shop_down });
		ChangePanel(shop_grabs, "ToShopItems", ui, "ShopPanelItems");
		ChangePanel(shop_grabs, "ShopBack", ui, "MainPanel");

		// The second shop page: claws, then the items bought through the store.
		GameObject shop_items = Panel(ui_obj, "ShopPanelItems");
		// The machine's own claw: free, index -1, so it is owned and equipped from the start.
		// Every claw is in group 1, so only one is equipped at a time.
		ClawItem(shop_items, "BuyClaw0", 0, -1, 1);
		for (int i = 0; i < m.Claws.Length; ++i)
			ClawItem(shop_items, "BuyClaw" + (i + 1), m.Claws[i].cost, i, 1);
		StoreItem(shop_items, "StoreGrabs", "grabs_100", ShopItem.IAP_purchase_type.IAP_GRABS, 100, false);
		// These product ids come from ShopScreen's static strings. Both are one-time unlocks with
		// no consumables.
		StoreItem(shop_items, "StoreRemoveAds", ShopScreen.s_remove_ads, ShopItem.IAP_purchase_type.IAP_REMOVE_ADS, 0, true);
		StoreItem(shop_items, "StoreMachineTwo", ShopScreen.s_second_machine, ShopItem.IAP_purchase_type.IAP_SECOND_MACHINE, 0, true);
		ChangePanel(shop_items, "ToShopGrabs", ui, "ShopPanelGrabs");
		ChangePanel(shop_items, "ShopItemsBack", ui, "MainPanel");

		// the prizes panel: the prize list (built by PrizesScreen), the puzzle boards, the trade-in confirmation
		GameObject prizes_panel = Panel(ui_obj, "PrizesPanel");
		// The prize list holds a PuzzleItem child with the PuzzleCount text.
		UIScrollList prize_list = Kit.Child<UIScrollList>(prizes_panel, "PrizeList");
		Kit.Text(Kit.Obj("PuzzleItem", prize_list.gameObject), "PuzzleCount");
		GameObject boards_obj = Kit.Obj("PuzzleBoards", prizes_panel);
		// One board and one "show all pieces" toggle per entry in Values.Boards; both arrays go to
		// PuzzleManager in the same order.
		GameObject[] boards = new GameObject[m.Boards.Length];
		GameObject[] show_all = new GameObject[m.Boards.Length];
		for (int b = 0; b < boards.Length; ++b)
		{
			boards[b] = Kit.Obj(m.Boards[b] + "Board", boards_obj);
			// Each board has ForceDeactivate.
			Kit.Add<ForceDeactivate>(boards[b]);
			for (int i = 0; i < c_pieces_per_board; ++i)
			{
				// The 18 pieces lie in a 6×3 grid, 0.2 apart. Piece 13, for example, sits at (0.2,
				// -0.4).
				GameObject piece = At(Shown(boards[b], m.Boards[b] + "Piece" + i), 0.2f * (i % 6), -0.2f * (i / 6), 0f);
				// Each board piece is linked to the pit prefab of the same index, so board b's
				// piece i matches pieces[b][i].
				Kit.Add<PuzzlePiece>(piece, "m_item_base", pieces[b][i], "m_renderer", piece.GetComponent<Renderer>());
			}
			UIStateToggleBtn toggle = Kit.Child<UIStateToggleBtn>(prizes_panel, "ShowAllPieces" + b);
			show_all[b] = toggle.gameObject;
			// The toggle calls TogglePuzzlePieces on a behaviour added to its own object.
			Kit.Set(toggle, "scriptWithMethodToInvoke", Kit.Add<PuzzlePiecesToggleButtonBehavior>(show_all[b]), "methodToInvoke", "TogglePuzzlePieces");
			Kit.Add<ForceDeactivate>(show_all[b]);
		}
		// The spawn point, 1 unit above the prizes panel, goes to PuzzleManager as
		// m_puzzle_spawn_point.
		GameObject puzzle_spawn = At(Kit.Obj("PuzzleSpawnPoint", prizes_panel), 0f, 1f, 0f);
		GameObject sell_manager = Kit.Obj("SellConfirmManager");   // its own manager: not shown with the prizes panel
		GameObject sell_panel = Panel(sell_manager, "SellConfirmPanel");
		// Only the down arrow gets a button below; both arrows go to PrizesScreen as m_arrows.
		GameObject prize_arrow_up = Shown(prizes_panel, "PrizesArrowUp"), prize_arrow_down = Shown(prizes_panel, "PrizesArrowDown");
		// PrizesScreen gets the prefabs it copies for each set: count text, set panel, trade
		// buttons and the max tier sprite. It also gets the confirmation manager and panel, the
		// board title (the first board's name, shown for 3 s) and five scroll stops.
		PrizesScreen prizes_screen = Kit.Add<PrizesScreen>(prizes_panel, "m_gui_camera", camera, "m_main_panel", main.GetComponent<UIPanel>(),
			"m_prize_count_text_prefab", Kit.Prefab("PrizeCount", p => p.AddComponent<TextMesh>()).GetComponent<TextMesh>(),
			"m_collection_set_panel_sprite", Kit.Prefab("SetPanel", p =>
			{
				p.AddComponent<PackedSprite>();
				Kit.Add<ForceDeactivate>(Kit.Obj("LevelMarker", p));
				Kit.Text(p, "LevelText");
				Kit.Text(p, "RankText");
			}).GetComponent<SpriteRoot>(),
			"m_trade_button_prefab", Kit.Prefab("TradeButton", p => p.AddComponent<UIBtnChangePanel>()).GetComponent<UIBtnChangePanel>(),
			"m_trade_button_locked_prefab", Kit.Prefab("TradeButtonLocked", p => p.AddComponent<UIBtnChangePanel>()).GetComponent<UIBtnChangePanel>(),
			"m_max_tier_text_prefab", Kit.Prefab("MaxTier", p => p.AddComponent<PackedSprite>()).GetComponent<SpriteRoot>(),
			"m_sell_collection_confirmation_panel_mgr", Kit.Add<UIPanelManager>(sell_manager),
			"m_sell_collection_confirmation_panel", sell_panel.GetComponent<UIPanel>(),
			"m_sell_collection_confirm_text", Kit.Text(sell_panel, "SellConfirmText"),
			"m_puzzle_title", Kit.Text(prizes_panel, "PuzzleTitle", m.Boards[0]).gameObject, "m_puzzle_title_stay_time", 3f,
			"m_arrows", new[] { prize_arrow_up, prize_arrow_down }, "m_num_blink_times", 3, "m_arrow_blink_time", 0.5f,
			"m_arrow_blink_fade_time", 0.2f, "m_arrow_blink_period", 1f, "m_arrow_wait_to_return", 10f,
			"m_back_button", ChangePanel(prizes_panel, "PrizesBack", ui, "MainPanel").gameObject,
			"m_scroll_locations", new float[] { 0f, 0.25f, 0.5f, 0.75f, 1f });
		// The confirm button is set after PrizesScreen exists, because the button targets it.
		// Confirm and cancel both call on_dismiss.
		Kit.Set(prizes_screen, "m_sell_collection_confirm_btn", Kit.Button(sell_panel, "SellConfirm", prizes_screen, "on_dismiss"));
		Kit.Button(sell_panel, "SellCancel", prizes_screen, "on_dismiss");
		Kit.Add<UIButton>(prize_arrow_down, "scriptWithMethodToInvoke", prizes_screen, "methodToInvoke", "move_list_down");

		// the help panel
		GameObject help_panel = Panel(ui_obj, "HelpPanel");
		// The help list and its two arrows, each arrow with a renderer.
		HelpScreen help_screen = Kit.Add<HelpScreen>(help_panel, "m_scroll_list", Kit.Child<UIScrollList>(help_panel, "HelpList"),
			"m_up_arrow", Shown(help_panel, "HelpArrowUp"), "m_down_arrow", Shown(help_panel, "HelpArrowDown"));
		ChangePanel(help_panel, "HelpBack", ui, "MainPanel");

		// ---- the managers of bonuses, prize lines, puzzles and missions
		GameObject bonus_obj = Kit.Obj("BonusManager");
		// Trade-in bonuses go under TradeIns, which BonusManager gets as m_tradein_bonus_parent;
		// the power buttons' parent is Powers.
		GameObject trade_ins = Kit.Obj("TradeIns", bonus_obj);
		GameObject specials = Kit.Obj("SpecialItems", bonus_obj);
		SpriteBase base_icon = Icon("TradeInIcon");
		// One trade-in bonus per set, named after the set's first entry ("Sweets trade-in", for
		// example). All of them share the base icon, the texts and the tiers.
		BonusItem[] set_bonuses = Array.ConvertAll(m.Sets, s => (BonusItem)Reward(Kit.Obj(s[0] + "TradeIn", trade_ins), s[0] + " trade-in",
			base_icon, s_trade_in_texts, s_trade_in_tiers));
		// Special bonuses: one child per gem bonus, in s_gems order, named after its enum value.
		// Mana starts at 30 of 50 and regenerates every 30 s.
		Kit.Add<BonusManager>(bonus_obj, "m_power_bonus_parent", powers, "m_tradein_bonus_parent", trade_ins,
			"m_special_bonuses", Array.ConvertAll(s_gems, g => (BonusItem)Kit.Child<BonusItem>(specials, g.ToString(), "m_bonus_type", g,
				"m_display_name", g.ToString())),
			"m_tradein_reward_icon_map", Entries(typeof(BonusManager), "TradeInRewardIconPair", Array.ConvertAll(s_reward_icons,
				t => new object[] { "m_reward_type", t, "m_trade_in_icon", Icon("TradeInIcon" + t) })),
			"m_bonus_progress_bar", mana_bar, "m_bonus_progress_bar_top", mana_bar_top,
			"m_starting_mana", 30, "m_max_mana", 50, "m_mana_seconds_per_regen", 30f);

		GameObject sets = Kit.Obj("CollectionSetManager");
		// The three rank names and tier counts, plus the Christmas rank names.
		Kit.Add<CollectionSetManager>(sets, "m_trade_in_ranks", Array.ConvertAll(s_ranks,
			r => Kit.New<CollectionSetManager.TradeInRank>("m_rank_name", r.name, "m_num_trade_in_tiers", r.tiers)),
			"m_trade_in_rank_names_christmas", new[] { "Elf", "Reindeer", "Santa" });
		for (int s = 0; s < m.Sets.Length; ++s)
		{
			// The name is zero-padded ("CollectionSet00"), so sorting by name keeps the order of
			// the sets up to 100 of them.
			GameObject set = Kit.Obj("CollectionSet" + s.ToString("00"), sets);   // sorted by name: the set's id is s
			// Only set 0 is the light set. Each set gets its own title and arrangement prefab, and
			// the arrangement has five prize model slots.
			Kit.Add<CollectionSet>(set, "m_name", m.Sets[s][0], "m_associated_bonus", set_bonuses[s], "m_is_light_set", s == 0,
				"m_title_sprite_prefab", Kit.Prefab("SetTitle", p => p.AddComponent<PackedSprite>()).GetComponent<SpriteBase>(),
				"m_prize_screen_arrangement_prefab", Kit.Prefab("SetArrangement", p =>
				{
					for (int r = 0; r < 5; ++r)
						Kit.Obj("PrizeModel" + r, p);
				}).transform);
			// Rarity r takes name Sets[s][r+1], because entry 0 is the set's name. Rarity 0 of the
			// Monsters set, for example, is "Bat", described as "Bat of the Monsters line".
			for (int r = 0; r < 5; ++r)
				Kit.Child<Prize>(set, "Prize" + r, "m_item_base", prizes[s][r], "m_rarity", (CollectionSetManager.RarityTypes)r,
					"m_name", m.Sets[s][r + 1], "m_description", m.Sets[s][r + 1] + " of the " + m.Sets[s][0] + " line");
		}

		GameObject puzzle_obj = Kit.Obj("PuzzleManager");
		// NextBoard calls toggle_selected_puzzle on the new PuzzleManager, which gets the boards,
		// toggles, spawn point and floor.
		Kit.Button(prizes_panel, "NextBoard", Kit.Add<PuzzleManager>(puzzle_obj, "m_puzzle_root", boards, "m_puzzle_spawn_point", puzzle_spawn.transform,
			"m_floor_collider", floor, "m_show_all_puzzle_pieces_button", show_all, "m_shake_magnitude", 1f), "toggle_selected_puzzle");
		// The puzzle reward sits on the PuzzleManager object, with three tiers and their texts.
		Reward(puzzle_obj, "Puzzle reward", base_icon, new[] { "100 coins", "200 coins and 10 claws", "10 more max mana" },
			Tier(100, 0, 50, 0), Tier(200, 10, 100, 0), Tier(0, 0, 100, 10));
		// One frame prefab, placed under the boards' parent.
		Kit.Add<PuzzleFrameManager>(Kit.Obj("PuzzleFrameManager"), "m_puzzle_frame_parent", boards_obj.transform,
			"m_puzzle_frames", new[] { Kit.Prefab("PuzzleFrame", p => p.AddComponent<MeshRenderer>()) });

		// Mission ids count from 0 under each parent, and in name order, so Mission00 to Mission03
		// get 0 to 3 and the prerequisite list starts again at 0.
		GameObject missions = Kit.Obj("MissionManager");
		GameObject normal = Kit.Obj("NormalMissions", missions);
		GameObject prerequisite = Kit.Obj("PrerequisiteMissions", missions);
		// The description adds the reward: "Drop a bomb to earn 10 coins."
		BonusMission(normal, "Mission00", 0, Bonus.BONUS_BOMB, 1, 10, "Drop a bomb");
		// Mission01 is the first mission after the tutorial.
		Mission first_loop = BonusMission(normal, "Mission01", 1, Bonus.BONUS_STRONG_CLAW, 1, 20, "Use Iron Grip");
		BonusMission(normal, "Mission02", 2, Bonus.BONUS_LASER_SIGHT, 2, 30, "Use the laser twice");
		BonusMission(normal, "Mission03", 3, Bonus.BONUS_BOUNTY, 1, 50, "Start a coin shower");
		// The prerequisite mission needs level 3 and is marked m_not_interruptable.
		BonusMission(prerequisite, "Prerequisite00", 0, Bonus.BONUS_MAGNET_CLAW, 1, 40, "Try the magnet", 3, true);
		Kit.Add<MissionManager>(missions, "m_normal_mission_parent", normal, "m_prerequisite_mission_parent", prerequisite,
			"m_first_non_tutorial_mission", first_loop);

		// ---- the pop-ups: help tips, options, the mission info and complete screens
		foreach (HelpTipItem.HelpItemTypes t in Enum.GetValues(typeof(HelpTipItem.HelpItemTypes)))
		{
			// One tip panel per HelpItemTypes value, with no value skipped, each with its type as
			// its text and an OK button.
			GameObject tip = Panel(popups_obj, "Tip" + t);
			Kit.Add<HelpTipItem>(tip, "m_help_item_type", t);
			Kit.Text(tip, "Tip" + t + "Text", t.ToString());
			// A null panel makes ChangePanel dismiss, so OK closes the pop-up.
			ChangePanel(tip, "TipOK", popups, null);
		}
		GameObject options_panel = Panel(popups_obj, "OptionsPanel");
		OptionsScreen options = Kit.Add<OptionsScreen>(options_panel);
		// The toggles call methods on the OptionsScreen that also holds them.
		Kit.Set(options, "m_sound_toggle", Toggle(options_panel, "SoundToggle", options, "toggle_sound"),
			"m_music_toggle", Toggle(options_panel, "MusicToggle", options, "toggle_music"));
		Kit.Button(options_panel, "OptionsClose", options, "close_options");
		GameObject info_panel = Panel(popups_obj, "MissionInfoPanel");
		MissionInfoScreen info = Kit.Add<MissionInfoScreen>(info_panel, "m_panel_manager", popups,
			"m_description_text", Kit.Text(info_panel, "MissionInfoText"), "m_progress_text", Kit.Text(info_panel, "MissionInfoProgress"),
			"m_reward_text", Kit.Text(info_panel, "MissionInfoReward"), "m_progress_bar", Kit.Child<UIProgressBar>(info_panel, "MissionInfoBar"));
		// Closes the mission info pop-up through the pop-up manager.
		ChangePanel(info_panel, "MissionInfoClose", popups, null);
		GameObject complete_panel = Panel(popups_obj, "MissionCompletePanel");
		MissionCompleteScreen complete = Kit.Add<MissionCompleteScreen>(complete_panel, "m_panel_manager", popups,
			"m_reward_text", Kit.Text(complete_panel, "MissionRewardText"), "m_next_mission_text", Kit.Text(complete_panel, "NextMissionText"));
		Kit.Button(complete_panel, "MissionCompleteOK", complete, "on_ok_pressed");

		// the hideable sub-HUD: the way to the shop, prizes, help, options and missions
		GameObject hideable = Panel(sub_hud_obj, "HideablePanel");
		ChangePanel(hideable, "ShopButton", ui, "ShopPanelGrabs");
		// Shows PrizesPanel, then calls on_bring_in on PrizesScreen.
		ChangePanel(hideable, "PrizesButton", ui, "PrizesPanel", prizes_screen, "on_bring_in");
		ChangePanel(hideable, "HelpButton", ui, "HelpPanel");
		// Options is shown on the pop-up manager, then init_options_screen runs on GameUIManager.
		ChangePanel(hideable, "OptionsButton", popups, "OptionsPanel", ui, "init_options_screen");
		// The missions screen is opened through the MissionManager, not a panel change.
		Kit.Button(hideable, "MissionsButton", missions.GetComponent<MissionManager>(), "bring_up_mission_screen");
		GameObject help_arrow = Shown(hideable, "HelpArrow");
		// The first arrow slot is left null; only the second is the help arrow.
		Kit.Set(sub_hud, "m_hideable_panel", hideable.GetComponent<UIPanel>(), "m_arrows", new GameObject[] { null, help_arrow });

		// ---- timers, ads, the banner placeholder and the screen-ratio layout
		GameObject timers = Kit.Obj("TimerSystem");
		// Timer rows are copies of the Timer prefab, placed at TimerSlots.
		TimerSystem timer_system = Kit.Add<TimerSystem>(timers, "m_timer_position", Kit.Obj("TimerSlots", timers).transform,
			"m_timer_prefab", Kit.Prefab("Timer", p => Kit.Add<TimerItem>(p, "m_name_text_mesh", Kit.Text(p, "TimerName"),
				"m_timer_text_mesh", Kit.Text(p, "TimerTime"))).GetComponent<TimerItem>());
		GameObject ads = Kit.Obj("InternalAds");
		Kit.Add<InternalAdSystem>(ads, "m_ad_cycle_time", 60f);
		// Both ad objects have ForceDeactivate. The first calls show_tapjoy on GameUIManager; the
		// second shows ShopPanelGrabs.
		GameObject ad_tapjoy = Shown(ads, "AdFreeGrabs");
		Kit.Add<ForceDeactivate>(ad_tapjoy);
		Kit.Add<UIButton>(ad_tapjoy, "scriptWithMethodToInvoke", ui, "methodToInvoke", "show_tapjoy");
		GameObject ad_shop = Shown(ads, "AdShop");
		Kit.Add<ForceDeactivate>(ad_shop);
		Kit.Add<UIBtnChangePanel>(ad_shop, "panelManager", ui, "panel", "ShopPanelGrabs");
		GameObject banner = Kit.Obj("AdBanner");
		// The banner placeholder uses the scene camera and the position (285, 0).
		Kit.Add<PixelPerfectPlaceholderBannerAd>(banner, "c", camera, "position", new Vector2(285f, 0f));
		GameObject resize = Kit.Obj("AndroidResizeManager");
		// Four layout changes, two per screen ratio. The coin count moves in the normal list; the
		// joystick moves in the list for when ads are removed.
		Kit.Add<AndroidResizeManager>(resize,
			"m_resize_list", new[] { Resize(resize, AndroidResize.AspectRatio.Xoom_800x1280, coin_count.gameObject, new Vector3(-0.3f, 0.9f, 0f)),
				Resize(resize, AndroidResize.AspectRatio.Droid_480x854, coin_count.gameObject, new Vector3(-0.25f, 0.95f, 0f)) },
			"m_resize_list_remove_ads", new[] { Resize(resize, AndroidResize.AspectRatio.Xoom_800x1280, joystick, new Vector3(0f, -0.1f, 0f)),
				Resize(resize, AndroidResize.AspectRatio.Droid_480x854, joystick, new Vector3(0f, -0.12f, 0f)) });

		// ---- the wiring across the parts
		Kit.Set(game, "m_level_manager", level_manager, "m_basket_trigger", basket);
		// Fills in the claw manager last, because it points at parts built after it: the claws,
		// rope, grab button, cheapest grab pack, corners and markers.
		Kit.Set(claw_manager, "m_machine_default_claw", default_claw, "m_unlockable_prize_claws", claws, "m_rope", rope.GetComponent<RopeDraw>(),
			"m_grab_button", grab_button, "m_cheapest_grabs_item_in_shop", cheapest, "m_far_right", far_right, "m_near_left", near_left,
			"m_over_basket", over_basket, "m_check_minus_one_zone", minus_one, "m_claw_parent", claw_parent.transform);
		// GameUIManager gets the panels, screens and managers, and the service prefabs from
		// Services. MainPanel is both its initial and its main panel.
		Kit.Set(ui, "initialPanel", main.GetComponent<UIPanel>(), "m_main_panel", main.GetComponent<UIPanel>(),
			"m_level_up_hud", level_hud.GetComponent<LevelUpHUD>(), "m_mission_hud", mission_hud.GetComponent<MissionHUD>(),
			"m_shop_screen", shop, "m_prizes_screen", prizes_screen, "m_help_screen", help_screen, "m_mission_info_screen", info,
			"m_mission_complete_screen", complete, "m_main_sub_hud_manager", sub_hud, "m_pop_up_panel_manager", popups,
			"m_help_tip_manager", tips, "m_options_screen", options, "m_mana_count", mana_count, "m_bonus_coin_count", coin_count,
			"m_bonus_coin_sprite", coin_sprite, "m_timer_system", timer_system, "m_ad_banner", banner, "m_resize_manager", resize,
			"m_admob_prefab", Services.AdMob(), "m_tapjoy_prefab", Services.Tapjoy(), "m_flurry_prefab", Services.Flurry(),
			"m_iab_prefab", Services.IAB(), "m_crosspromo_prefab", Services.CrossPromo());

		// ---- what does not show at the start
		foreach (GameObject go in new[] { menu, shop_grabs, shop_items, prizes_panel, sell_panel, help_panel, hideable, banner, magnet })
			go.SetActiveRecursively(false);
		// Every panel under the pop-up manager starts hidden, however many tip types there are.
		foreach (UIPanel panel in popups_obj.GetComponentsInChildren<UIPanel>())
			panel.gameObject.SetActiveRecursively(false);
		// PrizesScreen.init finds the prize list with GetComponentInChildren, which skips inactive objects (it then
		// hides the list itself until the panel comes in).
		prize_list.gameObject.active = true;
	}

	/// <summary>Particle amounts by device class (ScalabilitySettings).</summary>
	static void Scaled(GameObject go)
	{
		// Particle amounts by device class: 0.5 on low, 0.75 on medium, 1 on high.
		Kit.Add<ScalabilitySettings>(go, "m_device_settings", Entries(typeof(ScalabilitySettings), "ScalabilityItem",
			new object[] { "device_type", ScalabilityManager.DeviceCategories.DEVICE_LOW, "scaling_factor", 0.5f },
			new object[] { "device_type", ScalabilityManager.DeviceCategories.DEVICE_MEDIUM, "scaling_factor", 0.75f },
			new object[] { "device_type", ScalabilityManager.DeviceCategories.DEVICE_HIGH, "scaling_factor", 1f }));
	}

	/// <summary>A layout change for one screen ratio: target moved to a local position.</summary>
	static AndroidResize Resize(GameObject parent, AndroidResize.AspectRatio ratio, GameObject target, Vector3 position)
	{
		// The name is the ratio plus the target's name, "Xoom_800x1280_CoinCount" for example, so
		// each change has its own child.
		GameObject go = Kit.Obj(ratio + "_" + target.name, parent);
		// A single local-position change, carrying the position as its value.
		AndroidResizeChange change = Kit.Add<AndroidResizeChange>(go, "m_change_type", AndroidResizeChange.ChangeType.LocalPosition,
			"m_change_values", position);
		// The item ties the target to its change list; the AndroidResize wraps the item for one
		// ratio.
		AndroidResizeItem item = Kit.Add<AndroidResizeItem>(go, "m_game_object", target, "m_change_list", new[] { change });
		return Kit.Add<AndroidResize>(go, "m_aspect_ratio", ratio, "m_resize_item_list", new[] { item });
	}
}
