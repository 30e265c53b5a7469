// The machine's shop, ads, help, options, timers, service credits and screen layout, driven as the start drives them:
// its scene builders, its commands and the engine loop.
using UnityEngine;
using Xunit;

public class MachineShopTests : EngineTest
{
	/// <summary>
	/// Sends one press command for each name, in order.
	/// </summary>
	static void Press(params string[] names)
	{
		foreach (string name in names)
			Program.Command("press " + name);
	}

	static Player Player() { return global::Player.get_instance(); }
	static GameUIManager UI() { return GameUIManager.get_instance(); }
	/// <summary>
	/// This class reaches the pop-up manager through GameUIManager.
	/// </summary>
	static PopUpPanelManager PopUps() { return UI().get_pop_up_panel_manager(); }

	static string Panel(UIPanelManager manager)
	{
		// Null when no panel is current.
		return manager.CurrentPanel ? manager.CurrentPanel.name : null;
	}

	static bool Shown(string name)
	{
		// True only for an object that is shown, as Find skips inactive objects.
		return GameObject.Find(name) != null;
	}

	static AdMobAndroidAdapter.BannerState Banner()
	{
		// Reads the state of the adapter on the ads object, which must exist.
		return GameObject.Find(GameUIManager.ADS_OBJECT_NAME).GetComponent<AdMobAndroidAdapter>().banner_state;
	}

	static string[] Timers()
	{
		// Names of every TimerItem in the scene.
		return System.Array.ConvertAll(Object.FindObjectsOfType<TimerItem>(), t => t.name);
	}

	// ---- the shop

	[Fact]
	public void Coins_buy_grab_packs_too_few_coins_buy_nothing_and_store_grabs_come_only_when_paid()
	{
		Open("Halloween");
		Press("HUDMenuButton", "ShopButton", "BuyGrabs4");
		// The 4-grab pack costs 20 of the 30 coins and takes the grabs from 80 to 84.
		Assert.Equal(10, Player().get_current_bonus_currency());
		Assert.Equal(84, Player().get_current_consumable_count());

		Press("BuyGrabs15"); // 60 coins
		// 10 coins do not cover 60, so nothing changes.
		Assert.Equal(10, Player().get_current_bonus_currency());
		Assert.Equal(84, Player().get_current_consumable_count());

		Press("ToShopItems");
		// Without payment the store purchase fails and prints why.
		Assert.Contains("purchase of grabs_100 failed", Log(() => Press("StoreGrabs")));
		Assert.Equal(84, Player().get_current_consumable_count());
		// Completing the paid purchase adds 100 grabs and leaves the coins alone.
		IABAndroidManager.complete_purchase_for_test("grabs_100");
		Assert.Equal(184, Player().get_current_consumable_count());
		Assert.Equal(10, Player().get_current_bonus_currency());
	}

	[Fact]
	public void A_mana_pack_stays_locked_below_its_level_whatever_the_coins()
	{
		PlayerPrefs.SetInt("Player::bonus_currency", 500);
		Open("Halloween");
		BonusManager mana = BonusManager.get_instance();
		int before = mana.get_current_display_mana();
		Press("HUDMenuButton", "ShopButton", "BuyMana75"); // needs level 3
		// Half a second for any delayed effect before checking.
		Program.Command("wait 0.5");
		Assert.Equal(500, Player().get_current_bonus_currency());
		// Still locked: neither coins nor mana change.
		Assert.Equal(before, mana.get_current_display_mana());
	}

	[Fact]
	public void A_claw_bought_with_coins_is_equipped_saved_and_not_sold_again()
	{
		PlayerPrefs.SetInt("Player::bonus_currency", 300);
		Open("Halloween");
		PrizeClawManager claws = PrizeClawManager.get_instance();
		Press("HUDMenuButton", "ShopButton", "ToShopItems", "BuyClaw1");
		// The claw costs 100 of the 300 coins and is equipped at once as claw 0.
		Assert.Equal(200, Player().get_current_bonus_currency());
		Assert.Equal(0, claws.get_current_claw_idx());
		Assert.False(Shown("BuyClaw1"));
		// Bought: the buy button gives way to the owned one.
		Assert.True(Shown("BuyClaw1Owned"));
		Assert.Equal(1, PlayerPrefs.GetInt("ShopScreen::scene_0::BuyClaw1::unlocked"));

		Press("BuyClaw1Owned"); // takes it off: the machine's own claw
		// Pressing the owned button takes the claw off, giving -1.
		Assert.Equal(-1, claws.get_current_claw_idx());
		Press("BuyClaw1Owned");
		Assert.Equal(0, claws.get_current_claw_idx());
		Program.Command("pause");
		// Pausing saves the claw that is on.
		Assert.Equal(0, PlayerPrefs.GetInt("PrizeClawManager::scene_0::current_claw"));

		Open("Halloween");
		Press("HUDMenuButton", "ShopButton", "ToShopItems");
		Assert.Equal(0, PrizeClawManager.get_instance().get_current_claw_idx());
		Assert.False(Shown("BuyClaw1"));
		Assert.False(Shown("BuyClaw1Cost"));
		Assert.True(Shown("BuyClaw1Owned"));
		// Reopening neither charges again nor shows the price.
		Assert.Equal(200, Player().get_current_bonus_currency());
	}

	[Fact]
	public void Shop_items_and_prize_lines_show_and_take_taps_only_while_their_panel_is_current()
	{
		PlayerPrefs.SetInt("Player::bonus_currency", 300);
		Open("Halloween");
		// show prints only what is shown, and the main panel shows no shop items or prize counts.
		string main = Log(() => Program.Command("show"));
		Assert.DoesNotContain("BuyClaw", main);
		Assert.DoesNotContain("PrizeCount", main);
		// A press on a hidden object is refused and prints so.
		Assert.Contains("no shown object BuyClaw1", Log(() => Press("BuyClaw1")));
		Assert.Equal(300, Player().get_current_bonus_currency());

		Press("HUDMenuButton", "ShopButton", "ToShopItems");
		// Once its panel is current, the claw's price shows.
		Assert.Contains("text BuyClaw1Cost: 100", Log(() => Program.Command("show")));
		Press("BuyClaw1");
		Assert.Equal(200, Player().get_current_bonus_currency());
	}

	[Fact]
	public void The_shop_arrows_still_scroll_the_list_after_the_shop_closed_mid_scroll()
	{
		Open("Halloween");
		Press("HUDMenuButton", "ShopButton");
		UIScrollList list = GameObject.Find("ShopList").GetComponent<UIScrollList>();
		Press("ShopDown", "ShopBack", "HUDMenuButton", "ShopButton", "ShopDown");
		Program.Command("wait 1");
		// The final position after the second down press, read once the scroll has finished.
		Assert.Equal(0.5f, list.ScrollPosition);
	}

	// ---- ads

	[Fact]
	public void The_banner_shows_on_the_shop_and_main_panels_and_hides_on_help_and_prizes()
	{
		Open("Halloween");
		// The banner is created at the start and only shown with the shop.
		Assert.Equal(AdMobAndroidAdapter.BannerState.CREATED, Banner());
		Press("HUDMenuButton", "ShopButton");
		Assert.Equal(AdMobAndroidAdapter.BannerState.SHOWN, Banner());
		Assert.True(Shown("AdBanner"));

		// Help hides the banner and its placeholder.
		Press("ShopBack", "HUDMenuButton", "HelpButton");
		Assert.Equal(AdMobAndroidAdapter.BannerState.HIDDEN, Banner());
		Assert.False(Shown("AdBanner"));
		Press("HelpBack");
		Assert.Equal(AdMobAndroidAdapter.BannerState.SHOWN, Banner());
		Assert.True(Shown("AdBanner"));

		// The prizes screen hides it too.
		Press("HUDMenuButton", "PrizesButton");
		Assert.Equal(AdMobAndroidAdapter.BannerState.HIDDEN, Banner());
		Press("PrizesBack");
		Assert.Equal(AdMobAndroidAdapter.BannerState.SHOWN, Banner());
	}

	[Fact]
	public void The_placeholder_banner_s_triangles_face_the_camera()
	{
		Open("Halloween");
		Press("HUDMenuButton", "ShopButton");
		Mesh mesh = GameObject.Find("AdBanner").GetComponent<MeshFilter>().mesh;
		Vector3 forward = Camera.main.transform.forward;
		for (int i = 0; i < mesh.triangles.Length; i += 3)
		{
			Vector3 a = mesh.vertices[mesh.triangles[i]], b = mesh.vertices[mesh.triangles[i + 1]], c = mesh.vertices[mesh.triangles[i + 2]];
			// The cross product of the edges points against the camera's forward, so the front
			// face is towards the camera.
			Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), forward) < 0f); // clockwise as the camera sees it: not culled
			Assert.True(Vector3.Dot(mesh.normals[mesh.triangles[i]], forward) < 0f);
		}
		// Six indices: two triangles, one quad.
		Assert.Equal(6, mesh.triangles.Length);
	}

	[Fact]
	public void An_unpaid_ad_removal_changes_nothing_and_a_paid_one_removes_ads_for_good()
	{
		Open("Halloween");
		AdMobAndroidAdapter admob = GameObject.Find(GameUIManager.ADS_OBJECT_NAME).GetComponent<AdMobAndroidAdapter>();
		Transform joystick = GameObject.Find("Joystick").transform;
		Vector3 place = joystick.localPosition;
		Press("HUDMenuButton", "ShopButton", "ToShopItems");
		Assert.Contains("purchase of remove_ads failed", Log(() => Press("StoreRemoveAds")));
		Assert.False(UI().are_ads_permanently_removed());
		Assert.NotEqual(AdMobAndroidAdapter.BannerState.REMOVED, admob.banner_state);
		// A failed purchase also leaves the layout alone.
		Assert.Equal(place, joystick.localPosition);

		IABAndroidManager.complete_purchase_for_test(ShopScreen.s_remove_ads);
		// A tenth of a second lets the purchase take effect.
		Program.Command("wait 0.1");
		Assert.True(UI().are_ads_permanently_removed());
		Assert.Equal(AdMobAndroidAdapter.BannerState.REMOVED, admob.banner_state);
		Assert.False(Shown(GameUIManager.ADS_OBJECT_NAME));
		Assert.False(Shown("AdBanner"));
		// The joystick moves to the no-ads place.
		Assert.Equal(new Vector3(0f, -0.1f, 0f), joystick.localPosition); // the 800x1280 layout without ads
		Assert.Equal(1, PlayerPrefs.GetInt("ADS_DISABLED_PURCHASED"));
		Assert.True(Shown("StoreRemoveAds"));
		// Pressing the button once owned starts no purchase.
		Assert.DoesNotContain("remove_ads", Log(() => Press("StoreRemoveAds"))); // owned: not sold again

		Open("Halloween");
		Program.Command("wait 1");
		Assert.True(UI().are_ads_permanently_removed());
		Assert.False(Shown(GameUIManager.ADS_OBJECT_NAME));
		// Reopened, the ads stay off and the layout stays moved.
		Assert.Equal(new Vector3(0f, -0.1f, 0f), GameObject.Find("Joystick").transform.localPosition);
	}

	// ---- help and options

	[Fact]
	public void The_help_panel_stops_grabs_and_the_main_panel_counts_as_active_half_a_second_after_its_return()
	{
		Open("Halloween");
		// Past the half second after the start the main panel counts as active.
		Program.Command("wait 0.6");
		Assert.True(UI().is_main_panel_active());
		Press("HUDMenuButton", "HelpButton");
		Assert.Equal("HelpPanel", Panel(UI()));
		Assert.False(UI().is_main_panel_active());
		// Grabs are off while help is open.
		Assert.False(Kit.Get<bool>(PrizeClawManager.get_instance(), "m_can_grab"));

		Press("HelpBack");
		Assert.Equal("MainPanel", Panel(UI()));
		// Grabs come back at once, but the main panel counts only after half a second: not at 0.4,
		// yes at 0.6.
		Assert.True(Kit.Get<bool>(PrizeClawManager.get_instance(), "m_can_grab"));
		Program.Command("wait 0.4");
		Assert.False(UI().is_main_panel_active());
		Program.Command("wait 0.2");
		Assert.True(UI().is_main_panel_active());
	}

	[Fact]
	public void A_help_tip_shows_as_a_pop_up_that_TipOK_dismisses()
	{
		Open("Halloween");
		Press("HUDMenuButton", "PrizesButton", "NextBoard"); // the second board, locked until the first is done
		Program.Command("wait 1.1");
		// After the wait, the locked-board tip is the current pop-up.
		Assert.Equal("TipPUZZLE_BOARD_LOCKED", Panel(PopUps()));
		Assert.True(Shown("TipPUZZLE_BOARD_LOCKEDText"));

		Press("TipOK");
		// TipOK closes it and no pop-up is left.
		Assert.Null(Panel(PopUps()));
		Assert.False(Shown("TipPUZZLE_BOARD_LOCKEDText"));
		Press("PrizesBack");
		Program.Command("wait 0.6");
		// Back on the main panel, it counts after the half second.
		Assert.True(UI().is_main_panel_active());
	}

	[Fact]
	public void Options_switch_sound_and_music_off_saved_and_closing_them_gives_the_main_panel_back()
	{
		Open("Halloween");
		Program.Command("wait 0.6");
		Press("HUDMenuButton", "OptionsButton");
		Assert.Equal("OptionsPanel", Panel(PopUps()));
		Assert.True(UI().is_options_panel_active());
		Assert.False(UI().is_main_panel_active());

		Press("SoundToggle");
		Assert.False(SoundManager.get_instance().is_sound_on());
		// Sound off alone is saved as 4.
		Assert.Equal(4, PlayerPrefs.GetInt("SoundManager::sound_and_music_enabled"));
		Press("MusicToggle");
		Assert.False(SoundManager.get_instance().is_music_on());
		Assert.False(GameObject.Find("Music").GetComponent<AudioSource>().isPlaying);
		// With music off too, the saved value is 0 and the music stops.
		Assert.Equal(0, PlayerPrefs.GetInt("SoundManager::sound_and_music_enabled"));

		Press("OptionsClose");
		Assert.Null(Panel(PopUps()));
		Assert.False(UI().is_options_panel_active());
		// Closing options gives the main panel back.
		Assert.True(UI().is_main_panel_active());
	}

	// ---- timers

	[Fact]
	public void A_power_with_a_duration_shows_a_timer_that_counts_down_moves_up_and_goes()
	{
		PlayerPrefs.SetInt("scene0::level", 5);
		// The saved 4 s x2 timer shows again at start.
		PlayerPrefs.SetFloat("BonusManager::scene_0::x2_timer", 4f); // a saved x2 timer shows again
		Open("Halloween");
		Assert.Equal(new[] { "x2 Coin/EXP" }, Timers());

		Press("PowerPhaseOut");
		Program.Command("wait 2.1");
		Transform phase_out = GameObject.Find("Phase Out").transform;
		Assert.Equal("00:10", Kit.Get<TextMesh>(phase_out.GetComponent<TimerItem>(), "m_timer_text_mesh").text);
		// Below the x2 timer while both show.
		Assert.Equal(-0.035f, phase_out.localPosition.y, 3);

		Program.Command("wait 3");
		Assert.Equal(new[] { "Phase Out" }, Timers());
		// The x2 timer ran out, so Phase Out moves up to 0.
		Assert.Equal(0f, phase_out.localPosition.y, 2);
		Program.Command("wait 8");
		// About 13 s after it started, Phase Out has gone as well.
		Assert.Empty(Timers());
	}

	// ---- Tapjoy and cross-promo

	[Fact]
	public void In_a_machine_Tapjoy_and_cross_promo_points_above_those_already_credited_become_its_grabs()
	{
		// 5 points already credited to the other machine.
		PlayerPrefs.SetInt("Tapjoy::scene_1", 5);
		PlayerPrefs.SetInt("CrossPromo Points Used", 10);
		TapjoyAndroid.set_tap_points_for_test(12);
		try
		{
			Open("Halloween");
			Program.Command("wait 4.1");
			// 12 points less the 5 already credited: 7 grabs, 80 + 7.
			Assert.Equal(87, Player().get_current_consumable_count());
			// The credited points are saved under this machine.
			Assert.Equal(7, PlayerPrefs.GetInt("Tapjoy::scene_0"));

			Program.Command("pause");
			Program.Command("resume");
			// Nothing new is credited after resume.
			Program.Command("wait 4.1"); // asked again on resume: nothing new
			Assert.Equal(87, Player().get_current_consumable_count());

			// The cross-promo server's running total, as the Java side reports it: only the part not yet redeemed.
			GameObject.Find("CrossPromoManager").SendMessage("points_from_server", "15");
			// 15 less the 10 already used adds 5 grabs.
			Assert.Equal(92, Player().get_current_consumable_count());
			Assert.Equal(15, PlayerPrefs.GetInt("CrossPromo Points Used"));
		}
		finally
		{
			// The test points are reset afterwards so later tests do not see them.
			TapjoyAndroid.set_tap_points_for_test(0);
		}
	}

	[Fact]
	public void In_the_menu_Tapjoy_and_cross_promo_points_go_to_the_last_machine_played()
	{
		// Machine 1 was played last, with 3 grabs.
		PlayerPrefs.SetInt("Main::last_machine_played", 1);
		PlayerPrefs.SetInt("scene1::curr_consumables", 3);
		PlayerPrefs.SetInt("CrossPromo Points Used", 10);
		TapjoyAndroid.set_tap_points_for_test(4);
		try
		{
			Open("MainScreen");
			Program.Command("wait 4.1");
			// The menu credits the 4 points to the last machine: 3 + 4.
			Assert.Equal(7, PlayerPrefs.GetInt("scene1::curr_consumables"));
			Assert.Equal(4, PlayerPrefs.GetInt("Tapjoy::scene_1"));

			GameObject.Find("CrossPromoManager").SendMessage("points_from_server", "15");
			// 15 less 10 adds 5: 7 + 5.
			Assert.Equal(12, PlayerPrefs.GetInt("scene1::curr_consumables"));
			Assert.Equal(15, PlayerPrefs.GetInt("CrossPromo Points Used"));
		}
		finally
		{
			TapjoyAndroid.set_tap_points_for_test(0);
		}
	}

	// ---- screen-ratio layout

	[Fact]
	public void A_listed_screen_ratio_places_the_coin_count_and_an_unlisted_one_leaves_it()
	{
		// 480x854 is a listed ratio, so the coin count gets its own place.
		Host.SetScreen(480, 854);
		Open("Halloween");
		Assert.Equal(new Vector3(-0.25f, 0.95f, 0f), GameObject.Find("CoinCount").transform.localPosition);

		Host.SetScreen(1000, 1000);
		Open("Halloween");
		// 1000x1000 is not listed, so the coin count stays at zero.
		Assert.Equal(Vector3.zero, GameObject.Find("CoinCount").transform.localPosition);
	}
}
