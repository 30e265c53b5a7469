// The machine's powers, gems, missions, prize lines and puzzles, driven as the start drives them: its scene
// builders, its commands and the engine loop.
using UnityEngine;
using Xunit;
using static System.FormattableString;

public class MachinePowersTests : EngineTest
{
	static string Text(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;
	/// <summary>
	/// Reads the private field by name through Kit, so a renamed field breaks this helper.
	/// </summary>
	static int Mana() => Kit.Get<int>(BonusManager.get_instance(), "m_current_mana");
	static int Coins() => Player.get_instance().get_current_bonus_currency();
	/// <summary>
	/// Null when no panel is current; the test on CurrentPanel uses the Unity object's truth value.
	/// </summary>
	static string Panel(UIPanelManager manager) => manager.CurrentPanel ? manager.CurrentPanel.name : null;
	/// <summary>
	/// Takes the first PopUpPanelManager found.
	/// </summary>
	static PopUpPanelManager PopUps() => Object.FindObjectsOfType<PopUpPanelManager>()[0];
	static CollectionSet Set(int id) => CollectionSetManager.get_instance().find_collection_set(id);
	static PuzzleManager Puzzles() => PuzzleManager.get_instance();
	/// <summary>
	/// The saved pieces are indexed by board first, then by piece.
	/// </summary>
	static PuzzlePiece Piece(int board, int i) => Kit.Get<PuzzlePiece[][]>(Puzzles(), "m_puzzle_pieces")[board][i];

	// An empty pit and no new spawns (the game's own calls): long waits also run faster without the items.
	static void Empty()
	{
		((GameClawz)GameBase.get_instance()).set_spawning_paused(true);
		Spawner.get_instance().destroy_all(true, true, true, true);
	}

	// Only this item in the pit, so the claw can take nothing else; waits for it to land.
	static ItemBase Only(System.Func<Spawner, GameObject> spawn)
	{
		// The pit is emptied first, so the spawned item is the only one the claw can reach.
		Empty();
		ItemBase item = spawn(Spawner.get_instance()).GetComponent<ItemBase>();
		// One second lets the item drop and settle before the claw moves.
		Program.Command("wait 1");
		return item;
	}

	// Steers the trolley over the item with the stick, one axis at a time.
	static void Over(ItemBase item)
	{
		Transform trolley = PrizeClawManager.get_instance().transform;
		float speed = PrizeClawManager.get_instance().get_current_prize_claw().get_move_speed();
		// Example: an item 1.5 units left of the trolley at a move speed of 0.5 gives "stick -1 0
		// 3", three seconds at full tilt. Invariant keeps the decimal point whatever the culture.
		float dx = item.transform.position.x - trolley.position.x, dz = item.transform.position.z - trolley.position.z;
		Program.Command(Invariant($"stick {Mathf.Sign(dx)} 0 {Mathf.Abs(dx) / speed}"));
		// The stick's second axis drives the trolley along world z.
		Program.Command(Invariant($"stick 0 {Mathf.Sign(dz)} {Mathf.Abs(dz) / speed}"));
	}

	// Grabs the item and waits until it is collected (at the top, or in the basket).
	static void Grab(ItemBase item)
	{
		// Chosen before the grab, as long as the item is still in the pit: items collected at the
		// top need less time than ones carried to the basket.
		string wait = item.is_collected_at_top() ? "wait 2.5" : "wait 6";
		Over(item);
		Program.Command("press GrabButton");
		Program.Command(wait);
	}

	// Runs frames until done, for at most 10 s.
	static void Until(System.Func<bool> done)
	{
		// 500 frames make the 10 s; the loop stops early once done is true and never fails by
		// itself, so callers assert afterwards.
		for (int i = 0; i < 500 && !done(); ++i)
			Host.Frame();
	}

	// Waits for the next help tip (each comes 2 s after it is asked for, one at a time) and closes it.
	static void Tip()
	{
		// Until the tip's OK button is shown, Find gives null, which counts as false.
		Until(() => GameObject.Find("TipOK"));
		Program.Command("press TipOK");
	}

	// ---- powers bought with mana, gems, x2 and fast claw

	[Fact]
	public void The_bomb_power_spends_its_mana_falls_from_the_claw_and_blasts_the_pit()
	{
		Open("Halloween");
		ItemBase coin = Only(s => s.spawn_coin(5, false));
		Over(coin);
		Program.Command("press PowerBomb");
		// The bomb costs 10 of the starting 30 mana.
		Assert.Equal(20, Mana());
		BonusBomb bomb = Object.FindObjectsOfType<BonusBomb>()[0];
		// The bomb starts under the trolley, compared to 3 decimal places.
		Assert.Equal(PrizeClawManager.get_instance().transform.position.x, bomb.transform.position.x, 3);

		// A destroyed Unity object compares equal to null, so this runs until the explosion.
		Until(() => !bomb);   // gone the frame it explodes
		Assert.True(coin.rigidbody.velocity.y > 0f, "the coin was not thrown");
		Assert.True(GameObject.Find("TopBack").collider.enabled);   // the covers keep the debris in for 2 s
		Program.Command("wait 2");
		Assert.False(GameObject.Find("TopBack").collider.enabled);
		// 20 left out of a maximum of 50.
		Assert.Equal("20/50", Text("ManaCount"));
	}

	[Fact]
	public void The_coin_shower_adds_better_coins_to_the_pit_as_the_game_fills_it()
	{
		PlayerPrefs.SetInt("scene0::level", 6);
		// Exactly the 30 mana that the shower costs, as the drop to 0 below shows.
		PlayerPrefs.SetInt("BonusManager::scene_0::current_mana", 30);
		Open("Halloween");
		Spawner spawner = Spawner.get_instance();
		// Counts the coins with identifier 25, the better coins this test looks for.
		System.Func<int> top_coins = () => System.Array.FindAll(spawner.GetComponentsInChildren<ItemBase>(),
			i => i.get_item_type() == ItemBase.ItemType.ITEM_COIN && i.get_item_identifier() == 25).Length;
		int items = spawner.get_number_of_spawns(), coins = top_coins();
		// Without room under the cap the shower could add nothing, so the test would prove
		// nothing.
		Assert.True(items < spawner.get_max_number_of_spawns(), "the pit was filled to its cap");

		Program.Command("press PowerCoinShower");
		Assert.Equal(0, Mana());
		Program.Command("wait 3");
		Assert.True(spawner.get_number_of_spawns() > items, "the shower added nothing");
		Assert.True(top_coins() > coins, "the shower added no better coins");
	}

	[Fact]
	public void Gems_fire_their_bonus_blue_adds_mana_and_white_speeds_the_claw_for_30_seconds()
	{
		Open("Halloween");
		Grab(Only(s => s.spawn_special_item(0, false)));
		// The blue gem, special item 0, takes mana from the starting 30 to the maximum of 50.
		Assert.Equal(50, Mana());

		Grab(Only(s => s.spawn_special_item(4, false)));
		Assert.Equal("Fast Claw", Text("TimerName"));
		Transform trolley = PrizeClawManager.get_instance().transform;
		// Moving against the sign of x heads towards the middle from either side.
		float x = trolley.position.x, way = -Mathf.Sign(x);   // towards the middle, clear of the walls
		Program.Command(Invariant($"stick {way} 0 0.5"));
		// Half a second at 0.5 units a second, times 1.5, gives 0.375, within 0.03.
		Assert.Equal(0.375, (trolley.position.x - x) * way, 0.03);   // 0.5 units a second, times 1.5

		// After the 30 s the timer is gone and the speed is back: 0.5 s at 0.5 units a second
		// gives 0.25.
		Program.Command("wait 30");
		Assert.Null(GameObject.Find("TimerName"));
		x = trolley.position.x;
		Program.Command(Invariant($"stick {-way} 0 0.5"));
		Assert.Equal(0.25, (x - trolley.position.x) * way, 0.03);
	}

	[Fact]
	public void An_x2_gem_doubles_the_coins_and_xp_that_follow()
	{
		Open("Halloween");
		Player player = Player.get_instance();
		Grab(Only(s => s.spawn_special_item(5, false)));
		Assert.Equal(10f, player.get_current_xp());   // its own 5 xp, doubled
		Assert.Equal("x2 Coin/EXP", Text("TimerName"));

		Grab(Only(s => s.spawn_coin(5, false)));
		// The coin's 5, doubled, takes the starting 30 to 40, and its xp adds 10 more.
		Assert.Equal(40, Coins());
		Assert.Equal(20f, player.get_current_xp());
	}

	[Fact]
	public void A_power_is_refused_below_its_level_while_the_claw_is_down_while_in_use_and_without_its_mana()
	{
		PlayerPrefs.SetInt("BonusManager::scene_0::current_mana", 24);
		Open("Halloween");
		// A new game starts at level 1, so the laser is refused and no mana is spent.
		Program.Command("press PowerLaser");   // needs level 2
		Assert.Equal(24, Mana());
		Program.Command("press GrabButton");
		// The claw is on its way down after the grab press, so the bomb is refused.
		Program.Command("press PowerBomb");
		Assert.Equal(24, Mana());
		// Six seconds lets the grab finish and the claw come back up.
		Program.Command("wait 6");

		Program.Command("press PowerBomb");
		Program.Command("press PowerBomb");    // the first is still falling
		// Only one bomb is paid for: 24 - 10 = 14.
		Assert.Equal(14, Mana());
		Program.Command("wait 1");
		Program.Command("press PowerIronGrip"); // costs 15
		Assert.Equal(14, Mana());
		// Refused for lack of mana, so the Iron Grip effect does not emit either.
		Assert.False(GameObject.Find("IronGripFX").GetComponent<ParticleEmitter>().emit);
		Program.Command("press PowerBomb");
		// The first bomb has landed, so a new one is allowed: 14 - 10 = 4.
		Assert.Equal(4, Mana());
	}

	[Fact]
	public void Mana_regenerates_a_point_every_30_seconds_up_to_its_maximum()
	{
		PlayerPrefs.SetInt("BonusManager::scene_0::current_mana", 49);
		Open("Halloween");
		// An empty pit keeps the 60 s of waits quick.
		Empty();
		Program.Command("wait 29");
		// 29 s is just short of the first 30 s point.
		Assert.Equal(49, Mana());
		Program.Command("wait 2");
		Assert.Equal(50, Mana());
		// Another 30 s adds nothing past the maximum.
		Program.Command("wait 30");
		Assert.Equal("50/50", Text("ManaCount"));
	}

	[Fact]
	public void A_saved_x2_timer_resumes_counts_only_game_time_and_runs_out()
	{
		PlayerPrefs.SetFloat("BonusManager::scene_0::x2_timer", 1f);
		Open("Halloween");
		Program.Command("press OpenMenu");
		Program.Command("wait 2");
		// The two seconds in the menu do not count against the saved 1 s timer.
		Program.Command("press ResumeButton");
		Player.get_instance().change_current_bonus_currency(5, true, true);
		// Still doubled after resuming: 30 + 10 = 40.
		Assert.Equal(40, Coins());

		Program.Command("wait 1.5");   // the main panel counts again half a second after it is back
		Player.get_instance().change_current_bonus_currency(5, true, true);
		// Half a second for the main panel, then the 1 s timer runs out, so the 5 coins are no
		// longer doubled: 40 + 5.
		Assert.Equal(45, Coins());
	}

	// ---- missions

	// Machine one at a level, with the missions saved at a normal mission (the ones before it done).
	static void AtMission(int level, int mission)
	{
		PlayerPrefs.SetInt("scene0::level", level);
		PlayerPrefs.SetInt("MissionManager::INSTANCE_DATA_VERSION", 2);
		PlayerPrefs.SetInt("MissionManager::scene_0::normal_mission_id", mission);
		// The mask marks every mission before the current one: mission 2 gives 0b11, missions 0
		// and 1 done.
		PlayerPrefs.SetInt("MissionManager::scene_0::normal_completion_status_0", (1 << mission) - 1);
	}

	[Fact]
	public void A_completed_mission_shows_its_reward_and_the_next_one_and_OK_pays_and_starts_it()
	{
		Open("Halloween");
		// A new save starts on the first mission.
		Assert.Equal("Drop a bomb", Text("MissionText"));
		Program.Command("press PowerBomb");
		Assert.Equal("100%", Text("MissionProgress"));
		// The completion pop-up appears after a delay, so the test waits before reading it.
		Program.Command("wait 1.5");
		Assert.Equal("MissionCompletePanel", Panel(PopUps()));
		Assert.Equal("10", Text("MissionRewardText"));
		Assert.Equal("Use Iron Grip", Text("NextMissionText"));

		Program.Command("press MissionCompleteOK");
		Assert.Null(Panel(PopUps()));
		// The reward of 10 takes the starting 30 coins to 40.
		Assert.Equal(40, Coins());
		Assert.Equal("Use Iron Grip", Text("MissionText"));
		// The next mission starts with no progress.
		Assert.Equal("0%", Text("MissionProgress"));
	}

	[Fact]
	public void A_prerequisite_mission_interrupts_once_its_level_is_reached_and_the_paused_one_resumes()
	{
		AtMission(2, 2);
		// Level 3 comes at 125 xp, so the 5 xp of one coin is enough.
		PlayerPrefs.SetFloat("scene0::m_current_xp", 120f);   // 5 short of level 3
		Open("Halloween");
		Program.Command("press PowerLaser");
		// One laser use of the two needed.
		Assert.Equal("50%", Text("MissionProgress"));
		Program.Command("wait 21");   // the periodic check: level 2 is below the magnet mission's 3
		Assert.Equal("Use the laser twice", Text("MissionText"));

		// The coin's 5 xp reaches 125, level 3, and the magnet mission takes over.
		Grab(Only(s => s.spawn_coin(5, false)));
		Assert.Equal(3, Player.get_instance().get_current_level());
		Assert.Equal("Try the magnet", Text("MissionText"));
		Program.Command("press PowerMagnet");
		Program.Command("wait 1.5");
		Assert.Equal("40", Text("MissionRewardText"));
		Assert.Equal("Use the laser twice", Text("NextMissionText"));
		Program.Command("press MissionCompleteOK");
		// 30 at the start, 5 for the coin, 40 for the magnet mission.
		Assert.Equal(75, Coins());
		Assert.Equal("Use the laser twice", Text("MissionText"));
		// The paused mission comes back with its 50% kept.
		Assert.Equal("50%", Text("MissionProgress"));
	}

	[Fact]
	public void Mission_progress_survives_quitting_and_a_new_start()
	{
		AtMission(2, 2);
		Open("Halloween");
		Program.Command("press PowerLaser");
		// Quitting writes PlayerPrefs to the test's data folder, which the next open reads back.
		Program.Command("quit");
		Host.Reset();   // PlayerPrefs read back from the file

		Open("Halloween");
		Assert.Equal("Use the laser twice", Text("MissionText"));
		Assert.Equal("50%", Text("MissionProgress"));
		Program.Command("press PowerLaser");
		Assert.Equal("100%", Text("MissionProgress"));
	}

	[Fact]
	public void After_the_last_mission_the_loop_starts_again_at_the_first_one_past_the_tutorial()
	{
		// Missions 0 to 2 done and the first prerequisite, bit 0, done too.
		AtMission(6, 3);
		PlayerPrefs.SetInt("MissionManager::scene_0::prereq_completion_status_0", 1);
		Open("Halloween");
		Assert.Equal("Start a coin shower", Text("MissionText"));
		Program.Command("press PowerCoinShower");
		Program.Command("wait 1.5");
		Assert.Equal("Use Iron Grip", Text("NextMissionText"));
		Program.Command("press MissionCompleteOK");
		// 30 + 50 for the coin shower mission.
		Assert.Equal(80, Coins());
		Assert.Equal("Use Iron Grip", Text("MissionText"));
		// The loop has started over once.
		Assert.Equal(1, PlayerPrefs.GetInt("MissionManager::scene_0::num_times_missions_reset"));
	}

	// ---- prize lines

	[Fact]
	public void A_grabbed_prize_completes_its_line_on_the_prizes_screen_and_the_line_trades_in_for_its_tier()
	{
		// Prizes 01 to 04 of the first line are already held, so only Prize00 is missing.
		for (int r = 1; r < 5; ++r)
			PlayerPrefs.SetInt("scene0::Set00::Prize0" + r + "::m_num_collected", 1);
		Open("Halloween");
		// The very common rarity is the first prize of set 0, the one the asserts read.
		Grab(Only(s => s.spawn_prize(0, CollectionSetManager.RarityTypes.VERY_COMMON, false)));
		Assert.Equal(1, Set(0).get_prizes()[0].get_num_collected());
		// The complete line lifts the set to tier 1.
		Assert.Equal(1, Set(0).current_tier());
		Tip();   // the first prize's, then the first line's help tips; the line's message, then the prizes screen
		Tip();
		Until(() => Panel(GameUIManager.get_instance()) == "PrizesPanel");
		Assert.Equal("PrizesPanel", Panel(GameUIManager.get_instance()));
		Assert.All(System.Array.FindAll(GameObject.Find("CollectionSetUI0").GetComponentsInChildren<TextMesh>(),
			t => t.name == "PrizeCount(Clone)"), count => Assert.Equal("x1", count.text));   // the line's five counts

		// Only a complete line shows the unlocked trade button.
		Program.Command("press TradeButton(Clone)");
		Assert.Equal("Trade in Sweets\n50 coins?", Text("SellConfirmText"));
		Program.Command("press SellConfirm");
		// 30 + 50 for the trade-in.
		Assert.Equal(80, Coins());
		Assert.Equal(20f, Player.get_instance().get_current_xp());   // 10 for the prize, 10 for the trade-in
		Assert.Equal(0, Set(0).current_tier());
		// Trading in takes the prizes back, so the line starts empty at tier 0.
		Assert.Equal(0, Set(0).get_prizes()[0].get_num_collected());
		Assert.Equal("1/2", Text("LevelText"));
		Assert.Equal("Novice (50%)", Text("RankText"));
	}

	[Fact]
	public void With_two_complete_lines_each_line_s_own_trade_button_trades_it_in()
	{
		for (int r = 0; r < 5; ++r)
			for (int set = 0; set < 2; ++set)
				PlayerPrefs.SetInt("scene0::Set0" + set + "::Prize0" + r + "::m_num_collected", 1);
		Open("Halloween");
		Program.Command("press HUDMenuButton");
		Program.Command("press PrizesButton");
		// The path picks the second line's button, as both lines show one of the same name.
		Program.Command("press CollectionSetUI1/TradeButton(Clone)");
		Program.Command("press SellConfirm");
		Assert.Equal(0, Set(1).current_tier());
		// The first line keeps its tier.
		Assert.Equal(1, Set(0).current_tier());
	}

	[Fact]
	public void An_incomplete_line_cannot_be_traded_in()
	{
		// Three of one prize do not complete a line.
		PlayerPrefs.SetInt("scene0::Set00::Prize00::m_num_collected", 3);
		Open("Halloween");
		Program.Command("press HUDMenuButton");
		Program.Command("press PrizesButton");
		Program.Command("press TradeButtonLocked(Clone)");
		Assert.Equal("Can't trade in Sweets\n50 coins.", Text("SellConfirmText"));
		// A locked line shows no confirm button, only cancel.
		Assert.Null(GameObject.Find("SellConfirm"));
		Program.Command("press SellCancel");
		// Cancelling leaves the coins and the prize count as they were.
		Assert.Equal(30, Coins());
		Assert.Equal(3, Set(0).get_prizes()[0].get_num_collected());
	}

	[Fact]
	public void The_prizes_arrow_still_scrolls_the_list_after_the_screen_was_left_mid_scroll()
	{
		Open("Halloween");
		Program.Command("press HUDMenuButton");
		Program.Command("press PrizesButton");
		UIScrollList list = GameObject.Find("PrizeList").GetComponent<UIScrollList>();
		// Down, leave the screen, come back, down again.
		foreach (string name in new[] { "PrizesArrowDown", "PrizesBack", "HUDMenuButton", "PrizesButton", "PrizesArrowDown" })
			Program.Command("press " + name);
		Program.Command("wait 1");
		// The wait lets the scroll finish before the position is read.
		Assert.Equal(0.25f, list.ScrollPosition);
	}

	[Fact]
	public void Trade_ins_climb_to_the_last_reward_tier_advance_the_rank_and_are_saved()
	{
		Open("Halloween");
		for (int r = 0; r < 5; ++r)
			CollectionSetManager.get_instance().increment_prize(1, (CollectionSetManager.RarityTypes)r, 4);
		int grabs = Player.get_instance().get_current_consumable_count();
		for (int i = 0; i < 4; ++i)
			Set(1).trade_in_tier();
		// 50 coins, then 10 grabs, then 100 coins and 10 more max mana twice: the last tier repeats
		Assert.Equal(30 + 50 + 100 + 100, Coins());
		// The second trade-in pays 10 grabs.
		Assert.Equal(grabs + 10, Player.get_instance().get_current_consumable_count());
		// The starting 50 max mana plus 10 from each of the two last-tier trade-ins.
		Assert.Equal(70, BonusManager.get_instance().get_max_display_mana());
		Assert.Equal(0, Set(1).current_tier());
		// Each pass through the tiers counts one trade-in level; four trade-ins made two passes
		// here.
		Assert.Equal(2, Set(1).current_trade_in_level());
		Assert.Equal("Collector (67%)", Set(1).get_trade_in_rank_display_string());

		// Pausing saves, so the reopened scene reads the trade-in level back.
		Program.Command("pause");
		Open("Halloween");
		Assert.Equal(2, Set(1).current_trade_in_level());
		Assert.Equal("Collector (67%)", Set(1).get_trade_in_rank_display_string());
	}

	// ---- puzzles

	[Fact]
	public void A_grabbed_puzzle_piece_lands_on_its_board_and_is_saved_at_once_and_the_last_one_pays_the_board_reward()
	{
		// Bits 0 to 16 set: 17 of the 18 pieces.
		PlayerPrefs.SetInt("has_puzzle_pieces_0-p0", (1 << 17) - 1);   // all but the last piece
		Open("Halloween");
		Player player = Player.get_instance();
		// Piece 17 is the last one of board 0.
		Grab(Only(s => s.spawn_puzzle_piece(Piece(0, 17), false)));
		// Collecting a piece opens the prizes screen.
		Assert.Equal("PrizesPanel", Panel(GameUIManager.get_instance()));
		Assert.True(GameObject.Find("HalloweenPiece17").renderer.enabled);
		// All 18 bits set.
		Assert.Equal((1 << 18) - 1, PlayerPrefs.GetInt("has_puzzle_pieces_0-p0"));
		Assert.Equal(18, PlayerPrefs.GetInt("scene_0::puzzle_pieces_collected"));
		Assert.Equal(230, Coins());                               // the first completion pays the second tier: 200 coins,
		// The starting 80 grabs, less the one this grab used, plus the reward's 10.
		Assert.Equal(89, player.get_current_consumable_count());  // 10 grabs
		Assert.Equal(2, player.get_current_level());              // and 100 xp (with the piece's 20)

		Program.Command("wait 10");   // the board starts over
		Assert.Equal(0, Puzzles().get_num_pieces_collected(0));
		// The count now shows one completed board.
		Assert.Equal("1", Text("PuzzleCount"));
		Assert.NotNull(GameObject.Find("ShowAllPieces0"));
	}

	[Fact]
	public void A_board_saved_complete_starts_over_on_the_next_start_without_being_counted_or_paid_again()
	{
		// A saved full board and no piece left to spawn, as right after a completion.
		PlayerPrefs.SetInt("has_puzzle_pieces_0-p0", (1 << 18) - 1);   // quit within 10 s of the first completion
		PlayerPrefs.SetInt("is_spawnable_0-p0", 0);
		PlayerPrefs.SetInt("PuzzleManager::scene_0::times_puzzle_completed", 1);
		PlayerPrefs.SetInt("PuzzleManager::scene_0::current_puzzle_rank", 1);
		Open("Halloween");
		Program.Command("wait 10");
		Assert.Equal(0, Puzzles().get_num_pieces_collected(0));
		Assert.Equal(1, Puzzles().get_times_puzzle_completed());
		// Starting over pays no reward again.
		Assert.Equal(1, Player.get_instance().get_current_level());   // not paid the next tier's 100 xp
		Program.Command("quit");
		// Quitting saves the rank unchanged at 1.
		Assert.Equal(1, PlayerPrefs.GetInt("PuzzleManager::scene_0::current_puzzle_rank"));
	}

	[Fact]
	public void A_piece_still_spiralling_in_is_never_collected_by_the_basket()
	{
		Open("Halloween");
		for (int i = 0; i < 4; ++i)
		{
			Empty();
			// The true argument drops the piece in along its spiral.
			ItemBase piece = Puzzles().spawn_random_puzzle_piece(true).GetComponent<ItemBase>();
			Program.Command("wait 5.5");   // the spiral down to the floor takes 5 s
			// Each of the four pieces is still in the pit after the 5.5 s.
			Assert.True(piece != null, "a piece was collected while dropping in");
		}
		Assert.Equal(0, Puzzles().get_num_pieces_collected(0));
		// No piece was collected, so no prizes screen opened.
		Assert.Equal("MainPanel", Panel(GameUIManager.get_instance()));
	}

	[Fact]
	public void Harvest_counts_its_pieces_on_board_zero_and_puts_lost_pieces_back_in_the_pool()
	{
		// Harvest's keys use 1 where Halloween's use 0.
		PlayerPrefs.SetInt("is_spawnable_1-p0", 0);   // no piece collected and none left to spawn
		Open("Harvest");
		// With nothing collected, the lost pieces are back in the pool, so a piece can spawn.
		Assert.True(Puzzles().can_spawn_puzzle_piece());
		ItemBase piece = Only(s => s.spawn_puzzle_piece(Piece(0, 5), false));
		// Harvest's pieces carry collection 1.
		Assert.Equal(1, piece.get_collection_identifier());
		Grab(piece);
		// Piece 5 saved as bit 5, value 32.
		Assert.Equal(1 << 5, PlayerPrefs.GetInt("has_puzzle_pieces_1-p0"));
		Assert.Equal(1, PlayerPrefs.GetInt("scene_1::puzzle_pieces_collected"));
	}

	[Fact]
	public void Halloween_drops_second_board_pieces_once_the_first_board_is_done_and_shows_it_locked_before()
	{
		Open("Halloween");
		// Before the first board is done, pieces come from board 0.
		Assert.Equal(0, Puzzles().spawn_random_puzzle_piece(false).GetComponent<ItemBase>().get_collection_identifier());
		Program.Command("press HUDMenuButton");
		Program.Command("press PrizesButton");
		Program.Command("press NextBoard");
		Program.Command("wait 1.5");
		// The second board is locked, so a help tip opens instead.
		Assert.Equal("TipPUZZLE_BOARD_LOCKED", Panel(PopUps()));

		PlayerPrefs.SetInt("PuzzleManager::scene_0::times_puzzle_completed", 1);
		Open("Halloween");
		// With one completion saved, the pieces come from board 1.
		Assert.Equal(1, Puzzles().spawn_random_puzzle_piece(false).GetComponent<ItemBase>().get_collection_identifier());
	}
}
