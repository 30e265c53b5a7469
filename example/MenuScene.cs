// The "MainScreen" scene (the menu): only the objects, components and serialized values the menu's jobs use.
using UnityEngine;

public static class MenuScene
{
	public static void Build()
	{
		GameObject menu_obj = Kit.Obj("MainMenu");
		MainMenu menu = Kit.Add<MainMenu>(menu_obj);

		// panels
		UIPanelManager panels = Kit.Add<UIPanelManager>(Kit.Obj("PanelManager"));
		GameObject welcome_panel = Panel(panels, "Welcome Screen");
		WelcomeScreen welcome = Kit.Add<WelcomeScreen>(welcome_panel,
			"m_consumable_progress_bar", Kit.Child<UIProgressBar>(welcome_panel, "WelcomeBar"),
			"m_text_consumable_max_display", Kit.Text(welcome_panel, "WelcomeMax"),
			"m_text_consumable_regen_display", Kit.Text(welcome_panel, "WelcomeGrabs"),
			"m_text_consumable_regen_rate_offline_display", Kit.Text(welcome_panel, "WelcomeOfflineRate"),
			"m_text_consumable_regen_rate_online_display", Kit.Text(welcome_panel, "WelcomeOnlineRate"));
		Kit.Button(welcome_panel, "WelcomeClose", panels, "Dismiss");

		GameObject locked_panel = Panel(panels, "LockedMessage");
		Kit.Text(locked_panel, "LockedText", "Machine two is locked: reach level 50 on machine one, or buy it.");
		Kit.Button(locked_panel, "BuyMachine2", menu, "try_purchase_second_machine");
		Kit.Button(locked_panel, "LockedClose", panels, "Dismiss");

		GameObject quit_panel = Panel(panels, "QuitGameMessage");
		Kit.Text(quit_panel, "QuitText", "Quit the game?");
		Kit.Button(quit_panel, "QuitYes", menu, "quit_game");
		Kit.Button(quit_panel, "QuitNo", menu, "ask_to_quit");

		// the machine pages: machine one's page shows, machine two's is hidden
		GameObject page_one = Kit.Obj("Machine1Page");
		GameObject page_two = Kit.Obj("Machine2Page");
		GameObject play_two = Kit.Button(page_two, "PlayMachine2", menu, "load_scene_two").gameObject;
		GameObject lock_two = Kit.Button(page_two, "Machine2Lock", menu, "load_scene_two").gameObject;
		Kit.Button(page_one, "PlayMachine1", menu, "load_scene_one");

		// the page icons (the unselected one pulses); tapping one switches to its page
		GameObject icon_one = Kit.Button(null, "Machine1Tab", menu, "switch_ui_contents_to_scene01").gameObject;
		Kit.Add<PulsateBehavior>(icon_one, "m_pulsate_on_start", false);
		GameObject icon_two = Kit.Button(null, "Machine2Tab", menu, "switch_ui_contents_to_scene02").gameObject;
		icon_two.transform.localPosition = new Vector3(2.0f, 0.0f, 0.0f);
		Kit.Add<PulsateBehavior>(icon_two);

		Kit.Button(null, "QuitButton", menu, "ask_to_quit");

		// the daily bonus: a manager whose screen starts hidden
		GameObject bonus_screen = Kit.Obj("DailyBonusScreen");
		DailyBonusManager bonus = Kit.Add<DailyBonusManager>(Kit.Obj("DailyBonusManager"),
			"m_daily_bonus_screen", bonus_screen,
			"m_daily_bonus_text_mesh", Kit.Text(bonus_screen, "DailyBonusText"),
			"m_icon_coins", Kit.Sprite(bonus_screen, "DailyBonusCoins"),
			"m_icon_grabs", Kit.Sprite(bonus_screen, "DailyBonusGrabs"),
			"m_icon_xp", Kit.Sprite(bonus_screen, "DailyBonusXP"),
			"m_daily_bonus_items", new DailyBonusItem[] {
				Reward(DailyBonusManager.DailyBonusType.Coins, 10),
				Reward(DailyBonusManager.DailyBonusType.Grabs, 5),
				Reward(DailyBonusManager.DailyBonusType.Coins, 25),
				Reward(DailyBonusManager.DailyBonusType.Experience, 100),
				Reward(DailyBonusManager.DailyBonusType.Grabs, 10),
				Reward(DailyBonusManager.DailyBonusType.Coins, 50),
				Reward(DailyBonusManager.DailyBonusType.Grabs, 20) });
		Kit.Button(bonus_screen, "DailyBonusClose", bonus, "hide_daily_bonus_manager");
		bonus_screen.SetActiveRecursively(false);

		Kit.Set(menu,
			"m_loading_scene", "Loading",
			"m_scene_one", "Halloween",
			"m_scene_two", "Harvest",
			"m_total_puzzle_pieces_M1_text", Kit.Text(page_one, "PiecesTotal1"),
			"m_total_puzzle_pieces_M1_XMAS_text", Kit.Text(page_one, "PiecesTotalXmas"),
			"m_progress_bar_halloween", Kit.Child<UIProgressBar>(page_one, "ProgressHalloween"),
			"m_progress_bar_halloween_text", Kit.Text(page_one, "ProgressHalloweenText"),
			"m_progress_bar_christmas", Kit.Child<UIProgressBar>(page_one, "ProgressChristmas"),
			"m_progress_bar_christmas_text", Kit.Text(page_one, "ProgressChristmasText"),
			"m_level_text_mesh_one", Kit.Text(page_one, "Level1"),
			"m_total_puzzle_pieces_M2_text", Kit.Text(page_two, "PiecesTotal2"),
			"m_progress_bar_two", Kit.Child<UIProgressBar>(page_two, "ProgressHarvest"),
			"m_progress_bar_harvest_text", Kit.Text(page_two, "ProgressHarvestText"),
			"m_level_text_mesh_two", Kit.Text(page_two, "Level2"),
			"m_machine_two_button", play_two,
			"m_machine_two_lock_button", lock_two,
			"m_panel_manager", panels,
			"m_welcome_screen", welcome,
			"m_daily_bonus_manager", bonus,
			"m_tapjoy_prefab", Services.Tapjoy(),
			"m_flurry_prefab", Services.Flurry(),
			"m_iab_prefab", Services.IAB(),
			"m_crosspromo_prefab", Services.CrossPromo(),
			"m_unlockable_machine_app_id", ShopScreen.s_second_machine,
			"scene01UiContentsParent", page_one,
			"scene02UiContentsParent", page_two,
			"scene01Icon", icon_one,
			"scene02Icon", icon_two,
			"m_selected_icon_scale", new Vector3(1.25f, 1.25f, 1.0f));
		page_two.SetActiveRecursively(false);
		welcome_panel.SetActiveRecursively(false);
		locked_panel.SetActiveRecursively(false);
		quit_panel.SetActiveRecursively(false);
	}

	// A panel of the manager (hidden at the end of Build, until brought in).
	static GameObject Panel(UIPanelManager manager, string name)
	{
		return Kit.Child<UIPanel>(manager.gameObject, name).gameObject;
	}

	static DailyBonusItem Reward(DailyBonusManager.DailyBonusType type, int amount)
	{
		return Kit.New<DailyBonusItem>("m_bonus_type", type, "m_amount", amount);
	}
}
