// The menu's jobs, driven as the start drives them: its scene builders, its commands and the engine loop.
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the main menu scene: each test seeds PlayerPrefs, opens MainScreen through the engine
/// test base, presses its buttons with Program.Command and asserts on the menu's own panel manager,
/// its labels and the prefs it writes. The menu works out offline regeneration, the daily streak
/// bonus, machine two's unlock and the hand-off to the Loading scene, and the tests read the
/// results mostly through PlayerPrefs keys. Stamp writes the logoff and midnight times in the same
/// two-int form that the game reads. Opening twice in one test restarts the menu with the prefs the
/// first run left behind, which is how the tests exercise flags that are read once and the streak
/// across days. One test runs Program.Main itself, feeding its commands through standard input.
/// </summary>
public class MenuTests : EngineTest
{
	// The start: builders registered, the menu loaded, one frame.
	static MainMenu Open()
	{
		// Open(string) comes from the engine test base. The first MainMenu found is taken as the
		// scene's menu.
		Open("MainScreen");
		return Object.FindObjectsOfType<MainMenu>()[0];
	}

	static string Panel(MainMenu menu)
	{
		// Reads the menu's own panel manager, not the game UI manager used in machine scenes, and
		// gives null when no panel is current.
		UIPanelBase panel = Kit.Get<UIPanelManager>(menu, "m_panel_manager").CurrentPanel;
		return panel ? panel.name : null;
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	static bool Shown(string name)
	{
		// GameObject.Find sees only active objects, so a deactivated object counts as not shown.
		return GameObject.Find(name) != null;
	}

	// A time saved as the game saves one: DateTime.ToBinary split into KEY_top and KEY_bot.
	static void Stamp(string key, System.DateTime time)
	{
		long binary = time.ToBinary();
		PlayerPrefs.SetInt(key + "_top", (int)(binary >> 32));
		PlayerPrefs.SetInt(key + "_bot", (int)(binary & 0xFFFFFFFF));
	}

	[Fact]
	public void Opening_the_menu_shows_the_welcome_panel_with_offline_grabs_machine_progress_and_levels()
	{
		PlayerPrefs.SetInt("scene0::max_consumables", 20);
		PlayerPrefs.SetInt("scene0::curr_consumables", 5);
		// 61 minutes gives 4 offline grabs, so the stock of 5 becomes 9 of 20, and the menu saves
		// that back.
		Stamp("scene0::last_logoff", System.DateTime.Now.AddMinutes(-61)); // 4 grabs at 15 minutes each
		PlayerPrefs.SetInt("scene0::level", 7);
		PlayerPrefs.SetInt("scene_0::puzzle_pieces_collected", 9);
		PlayerPrefs.SetInt("scene_0::puzzle_pieces_collected1", 3);

		MainMenu menu = Open();

		Assert.Equal("Welcome Screen", Panel(menu));
		Assert.Equal("9/20", Text("WelcomeGrabs"));
		Assert.Equal(9, PlayerPrefs.GetInt("scene0::curr_consumables"));
		Assert.Equal("Offline: 1 grab every 15 minutes", Text("WelcomeOfflineRate"));
		Assert.Equal("7", Text("Level1"));
		Assert.Equal("9/18", Text("ProgressHalloweenText"));
		// 9 of 18 pieces fills half the bar.
		Assert.Equal(0.5f, GameObject.Find("ProgressHalloween").GetComponent<UIProgressBar>().Value);
		Assert.Equal("3/18", Text("ProgressChristmasText"));

		Program.Command("press WelcomeClose");
		Assert.Null(Panel(menu));
	}

	[Fact]
	public void Returning_from_a_machine_skips_the_welcome_panel_once()
	{
		PlayerPrefs.SetInt("Main::coming_from_machine", 1);
		// The flag is read once and reset. The next open, with the flag at 0, shows the welcome
		// panel again.
		Assert.Null(Panel(Open()));
		Assert.Equal(0, PlayerPrefs.GetInt("Main::coming_from_machine"));
		Assert.Equal("Welcome Screen", Panel(Open()));
	}

	[Fact]
	public void Offline_regeneration_is_capped_at_the_maximum_needs_a_logoff_and_counts_machine_two_once_unlocked()
	{
		PlayerPrefs.SetInt("machine_two_unlocked", 1);
		PlayerPrefs.SetInt("scene0::max_consumables", 20);
		PlayerPrefs.SetInt("scene0::curr_consumables", 5);
		// Machine one's 5 plus 40 grabs is capped at its maximum of 20.
		Stamp("scene0::last_logoff", System.DateTime.Now.AddHours(-10)); // 40 grabs earned, 15 room
		PlayerPrefs.SetInt("scene1::max_consumables", 10);
		PlayerPrefs.SetInt("scene1::curr_consumables", 3); // no logoff saved: nothing earned

		Open();

		Assert.Equal(20, PlayerPrefs.GetInt("scene0::curr_consumables"));
		Assert.Equal(3, PlayerPrefs.GetInt("scene1::curr_consumables"));
		// The welcome panel sums both unlocked machines: maxima 20 + 10 and stocks 20 + 3.
		Assert.Equal("30", Text("WelcomeMax"));
		Assert.Equal("23/30", Text("WelcomeGrabs"));
	}

	[Fact]
	public void A_later_day_of_the_streak_shows_and_pays_its_daily_bonus()
	{
		// Today's midnight has already passed, which counts as the next day of the streak.
		Stamp("midnight", System.DateTime.Today); // the midnight saved yesterday has passed
		PlayerPrefs.SetInt("days_in_a_row", 2);
		PlayerPrefs.SetInt("Player::bonus_currency", 100);

		Open();

		Assert.Equal(3, PlayerPrefs.GetInt("days_in_a_row"));
		// The streak goes from 2 to 3 days, and day three pays 25 coins: 100 + 25.
		Assert.Equal(125, PlayerPrefs.GetInt("Player::bonus_currency")); // day three: 25 coins
		Assert.Equal("x 25", Text("DailyBonusText"));
		Assert.True(GameObject.Find("DailyBonusCoins").renderer.enabled);
		Assert.False(GameObject.Find("DailyBonusGrabs").renderer.enabled);

		Program.Command("press DailyBonusClose");
		Assert.False(Shown("DailyBonusScreen"));
	}

	[Fact]
	public void A_missed_day_resets_the_streak_while_a_first_start_or_a_same_day_return_pays_nothing()
	{
		Open(); // first start: the streak begins, no bonus
		// The default of -1 shows the key was really written as 0, not left missing.
		Assert.Equal(0, PlayerPrefs.GetInt("days_in_a_row", -1));
		Assert.NotEqual(0, PlayerPrefs.GetInt("midnight_top"));
		Assert.False(Shown("DailyBonusScreen"));

		PlayerPrefs.SetInt("days_in_a_row", 4);
		Open(); // the same day: tomorrow's midnight not reached
		Assert.Equal(4, PlayerPrefs.GetInt("days_in_a_row"));
		Assert.False(Shown("DailyBonusScreen"));

		// A saved midnight two days back means a whole day was skipped.
		Stamp("midnight", System.DateTime.Today.AddDays(-2));
		Open(); // a day missed
		Assert.Equal(0, PlayerPrefs.GetInt("days_in_a_row"));
		Assert.False(Shown("DailyBonusScreen"));
		Assert.Equal(0, PlayerPrefs.GetInt("Player::bonus_currency"));
	}

	[Fact]
	public void A_grab_bonus_goes_to_each_unlocked_machine_that_has_a_saved_grab_count()
	{
		Stamp("midnight", System.DateTime.Today);
		PlayerPrefs.SetInt("days_in_a_row", 1); // day two: 5 grabs
		PlayerPrefs.SetInt("machine_two_unlocked", 1);
		PlayerPrefs.SetInt("scene1::curr_consumables", 2); // machine one has no count saved

		Open();

		Assert.Equal(7, PlayerPrefs.GetInt("scene1::curr_consumables"));
		// No saved count means no grab bonus, and the key stays missing.
		Assert.Equal(-1, PlayerPrefs.GetInt("scene0::curr_consumables", -1));
		Assert.True(GameObject.Find("DailyBonusGrabs").renderer.enabled);
	}

	[Fact]
	public void An_experience_bonus_goes_to_each_unlocked_machine_and_its_next_start_pays_it()
	{
		Stamp("midnight", System.DateTime.Today);
		// The streak goes from 3 to 4 days.
		PlayerPrefs.SetInt("days_in_a_row", 3); // day four: 100 xp
		PlayerPrefs.SetInt("Main::last_machine_played", 0);

		Open();

		Assert.Equal("x 100", Text("DailyBonusText"));
		Assert.True(GameObject.Find("DailyBonusXP").renderer.enabled);
		Assert.Equal(100, PlayerPrefs.GetInt("scene0::bonus_xp"));
		Assert.Equal(0, PlayerPrefs.GetInt("scene1::bonus_xp")); // machine two is locked

		Program.Command("press DailyBonusClose");
		Program.Command("press PlayMachine1");
		Program.Command("wait 0.1");
		Assert.Equal("Halloween", Application.loadedLevelName);
		// The 100 bonus xp is paid when the machine starts, which gives the first level up, and
		// the stored bonus is cleared.
		Assert.Equal(2, Player.get_instance().get_current_level()); // 100 xp: the first level up
		Assert.Equal(0, PlayerPrefs.GetInt("scene0::bonus_xp"));
	}

	[Fact]
	public void The_machine_tabs_switch_the_pages_and_swap_the_icons()
	{
		MainMenu menu = Open();
		GameObject page_one = Kit.Get<GameObject>(menu, "scene01UiContentsParent");
		GameObject page_two = Kit.Get<GameObject>(menu, "scene02UiContentsParent");
		Transform tab_two = GameObject.Find("Machine2Tab").transform;

		Program.Command("press Machine2Tab");
		Assert.True(page_two.active);
		Assert.False(page_one.active);
		// The selected tab's icon sits at x 0 and the other's at x 2.
		Assert.Equal(0f, tab_two.localPosition.x);
		Assert.Equal(2f, GameObject.Find("Machine1Tab").transform.localPosition.x);
		Assert.True(Shown("Machine2Lock"));
		Assert.False(Shown("PlayMachine2"));

		Program.Command("press Machine2Tab"); // already there: the icons stay
		Assert.Equal(0f, tab_two.localPosition.x);

		Program.Command("press Machine1Tab");
		Assert.True(page_one.active);
		Assert.False(page_two.active);
		Assert.Equal(2f, tab_two.localPosition.x);
		Assert.True(Shown("PlayMachine1"));
	}

	[Fact]
	public void Playing_machine_one_goes_through_the_loading_scene_to_Halloween()
	{
		Open();
		Program.Command("press PlayMachine1");
		// The menu stores the target scene for the Loading scene to read, and Loading then moves
		// on to it after a short wait.
		Assert.Equal("Halloween", PlayerPrefs.GetString("LoadingScreen::SceneToLoad", null));
		Assert.Equal("Loading", Application.loadedLevelName);
		Program.Command("wait 0.1");
		Assert.Equal("Halloween", Application.loadedLevelName);
	}

	[Fact]
	public void The_start_begins_at_the_menu_whatever_scene_it_is_given_and_shows_a_machine_s_device_and_layout()
	{
		System.IO.TextReader input = System.Console.In;
		// The scripted commands are fed through standard input. The original reader is restored in
		// the finally block so later tests are not left reading this script.
		System.Console.SetIn(new System.IO.StringReader("show\npress PlayMachine1\nwait 0.1\nshow\n"));
		string log;
		try { log = Log(() => Program.Main(new[] { "--data", m_data, "--screen", "800x1280", "Harvest" })); }
		finally { System.Console.SetIn(input); }

		// Element 0 is the output before the first show, so elements 1 and 2 hold the two show
		// reports in order.
		string[] shows = log.Split("> show");
		Assert.Contains("scene: MainScreen", shows[1]);
		Assert.Contains("scene: Halloween", shows[2]);
		Assert.Contains("device: DEVICE_HIGH", shows[2]);
		// 800 by 1280 is a 5:8 screen.
		Assert.Contains("layout CoinCount: (-0.30, 0.90, 0.00)", shows[2]); // the 5:8 screen's place
	}

	[Fact]
	public void A_locked_machine_two_shows_its_lock_message_instead_of_loading()
	{
		MainMenu menu = Open();
		Program.Command("press Machine2Tab");
		Program.Command("press Machine2Lock");
		Program.Command("wait 0.1");

		Assert.Equal("LockedMessage", Panel(menu));
		Assert.Equal("MainScreen", Application.loadedLevelName);
		// The default of null shows no target scene was stored.
		Assert.Null(PlayerPrefs.GetString("LoadingScreen::SceneToLoad", null));

		Program.Command("press LockedClose");
		Assert.Null(Panel(menu));
	}

	[Fact]
	public void Machine_two_unlocks_at_level_50_on_machine_one_not_49_and_then_starts()
	{
		PlayerPrefs.SetInt("scene0::level", 49);
		Open();
		Program.Command("press Machine2Tab");
		Assert.True(Shown("Machine2Lock"));
		Assert.Equal(0, PlayerPrefs.GetInt("machine_two_unlocked"));

		PlayerPrefs.SetInt("scene0::level", 50);
		Open();
		// Reaching level 50 on machine one unlocks machine two when the menu opens, and it stays
		// unlocked in the prefs.
		Assert.Equal(1, PlayerPrefs.GetInt("machine_two_unlocked"));
		Program.Command("press Machine2Tab");
		Assert.False(Shown("Machine2Lock"));
		Program.Command("press PlayMachine2");
		Assert.Equal("Harvest", PlayerPrefs.GetString("LoadingScreen::SceneToLoad", null));
		Assert.Equal("Loading", Application.loadedLevelName);
	}

	[Fact]
	public void An_unpaid_purchase_leaves_machine_two_locked_and_a_paid_one_unlocks_it_for_good()
	{
		MainMenu menu = Open();
		Program.Command("press Machine2Tab");
		Program.Command("press Machine2Lock");
		// The purchase is started but never completed, so the panel closes and machine two stays
		// locked.
		Program.Command("press BuyMachine2");
		Program.Command("wait 0.1");
		Assert.Null(Panel(menu));
		Assert.Equal(0, PlayerPrefs.GetInt("machine_two_unlocked"));
		Assert.True(Shown("Machine2Lock"));

		Program.Command("press Machine2Lock");
		// Completing the pending purchase unlocks machine two at once, without reopening the menu.
		IABAndroidManager.complete_purchase_for_test(ShopScreen.s_second_machine);
		Assert.Null(Panel(menu));
		Assert.Equal(1, PlayerPrefs.GetInt("machine_two_unlocked"));
		Assert.True(Shown("PlayMachine2"));
		Assert.False(Shown("Machine2Lock"));

		Open();
		Program.Command("press Machine2Tab");
		Assert.True(Shown("PlayMachine2"));
	}

	[Fact]
	public void The_quit_button_toggles_the_quit_prompt_and_yes_quits()
	{
		MainMenu menu = Open();
		Program.Command("press QuitButton");
		Assert.Equal("QuitGameMessage", Panel(menu));
		// A second press of the quit button closes the prompt it opened.
		Program.Command("press QuitButton");
		Assert.Null(Panel(menu));
		Program.Command("press QuitButton");
		Program.Command("press QuitNo");
		Assert.Null(Panel(menu));

		PlayerPrefs.SetInt("probe", 1); // saved only if the app quits
		Program.Command("press QuitButton");
		Program.Command("press QuitYes");
		// The probe is read back after pointing the host at the same data folder, which confirms
		// that the quit wrote the prefs.
		Host.SetDataPath(m_data);
		Assert.Equal(1, PlayerPrefs.GetInt("probe"));
	}
}
