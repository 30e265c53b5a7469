// The machine's jobs, driven as the start drives them: its scene builders, its commands and the engine loop.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the claw-machine scenes end to end. Each test seeds PlayerPrefs, opens a scene, drives it
/// with text commands through Program.Command (stick, press, wait, pause, resume, quit) and then
/// asserts on text meshes, the current UI panel, the Player, the Spawner and saved prefs. The
/// static helpers read the scene's singletons afresh on every call, so they still work after a test
/// reopens a scene or calls Host.Reset. Steer turns a target point into a timed stick command, Aim
/// searches for a clear spot and then calls Steer, and Consolation uses Steer for a grab over an
/// empty corner. Stamp writes a logoff or midnight time in the two-int form the game reads back.
/// </summary>
public class MachineTests : EngineTest
{
	/// <summary>
	/// Each read calls get_instance again, so after Open or Host.Reset it returns the manager of
	/// the scene now loaded rather than a stale one.
	/// </summary>
	static PrizeClawManager Claw { get { return PrizeClawManager.get_instance(); } }

	static string Text(string name)
	{
		// GameObject.Find returns only active objects, so a missing or hidden label fails here
		// with a null reference instead of returning empty text.
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	static string Panel()
	{
		UIPanelBase panel = GameUIManager.get_instance().CurrentPanel;
		// Unity's bool conversion is false for a null or destroyed panel, so this yields null when
		// no panel is showing.
		return panel ? panel.name : null;
	}

	// A time saved as the game saves one: DateTime.ToBinary split into KEY_top and KEY_bot.
	static void Stamp(string key, DateTime time)
	{
		// ToBinary packs the kind and ticks into one long, and a PlayerPrefs int holds 32 bits, so
		// the value is split into high and low halves.
		long binary = time.ToBinary();
		PlayerPrefs.SetInt(key + "_top", (int)(binary >> 32));
		// The mask keeps the low 32 bits, and the cast keeps their bit pattern, so this half may
		// be stored as a negative int.
		PlayerPrefs.SetInt(key + "_bot", (int)(binary & 0xFFFFFFFF));
	}

	static ItemBase[] Pit()
	{
		return Spawner.get_instance().GetComponentsInChildren<ItemBase>();
	}

	static int Collected(int set, CollectionSetManager.RarityTypes rarity)
	{
		// Returns how many prizes of that rarity in collection set SET have been collected, and is
		// used to see whether a grabbed prize reached the basket.
		return CollectionSetManager.get_instance().find_collection_script_with_id(set).find_prize_with_rarity(rarity).get_num_collected();
	}

	// Holds the stick toward (x, z) for as long as the claw takes to get there (0.5 units a second at full deflection).
	static void Steer(float x, float z)
	{
		// Both ends are flattened so that the claw's height (1.5 when resting) does not add to the
		// distance. For example, a claw at x 0, z 0 steered to (0.95, -0.95) gives a distance of
		// about 1.344, a unit direction of about (0.707, -0.707) and a hold of about 2.69 seconds.
		Vector3 d = new Vector3(x, 0f, z) - Claw.transform.position;
		d.y = 0f;
		float distance = d.magnitude;
		// Under 5 mm away no command is sent, which also avoids dividing by a zero distance.
		if (distance > 0.005f)
			Program.Command(string.Format(CultureInfo.InvariantCulture, "stick {0} {1} {2}", d.x / distance, d.z / distance, distance / 0.5f));
	}

	// Steers the claw to the spot nearest the first item named NAME where its 0.3 box touches that item and no other.
	static ItemBase Aim(string name)
	{
		ItemBase[] pit = Pit();
		// Matching is by name prefix, so "Prize1_4" also matches longer names that start with it,
		// and items are tried in the order the spawner holds them.
		foreach (ItemBase item in pit.Where(i => i.name.StartsWith(name)))
		{
			Vector3 at = item.transform.position;
			// Tries a 45 by 45 grid of offsets from -0.22 to +0.22 in steps of 0.01 around the
			// item. A spot is kept only if it lies inside the pit's ±1 square and every other item
			// is more than 0.26 away from it on x or on z. Ordering by squared offset puts the
			// nearest clear spot first.
			var spots = from dx in Enumerable.Range(-22, 45) from dz in Enumerable.Range(-22, 45)
				let p = new Vector3(at.x + dx * 0.01f, 0f, at.z + dz * 0.01f)
				where Mathf.Abs(p.x) <= 1f && Mathf.Abs(p.z) <= 1f && pit.All(i => i == item
					|| Mathf.Abs(i.transform.position.x - p.x) > 0.26f || Mathf.Abs(i.transform.position.z - p.z) > 0.26f)
				orderby dx * dx + dz * dz select p;
			// Only the first, nearest spot is used. If an item has no clear spot the loop falls
			// through to the next matching item.
			foreach (Vector3 p in spots)
			{
				Steer(p.x, p.z);
				return item;
			}
		}
		// Reached only when no matching item has a spot clear of all its neighbours, including
		// when no item matches at all.
		throw new Exception("no " + name + " to aim at alone");
	}

	// A grab over the empty far corner of the pit: the claw comes up with the consolation coin.
	static void Consolation()
	{
		Steer(0.95f, -0.95f);
		Program.Command("press GrabButton");
		// Three seconds lets the claw drop, close and rise again before the caller reads the
		// counts.
		Program.Command("wait 3");
	}

	[Fact]
	public void Starting_a_machine_loads_the_save_adds_the_offline_grabs_fills_the_pit_and_shows_the_counts()
	{
		PlayerPrefs.SetInt("scene1::max_consumables", 40);
		PlayerPrefs.SetInt("scene1::curr_consumables", 10);
		// Machine one's stock of 10 plus the 4 offline grabs gives the 14 checked below.
		Stamp("scene1::last_logoff", DateTime.Now.AddMinutes(-61)); // 4 grabs at 15 minutes each
		PlayerPrefs.SetInt("Player::bonus_currency", 77);
		PlayerPrefs.SetInt("scene1::level", 3);
		PlayerPrefs.SetInt("BonusManager::scene_1::current_mana", 12);

		Open("Harvest");
		Program.Command("wait 1"); // the counts run up to their values

		Assert.Equal("14", Text("GrabCount"));
		Assert.Equal("77", Text("CoinCount"));
		Assert.Equal("3", Text("PlayerLevel"));
		Assert.Equal("12/50", Text("ManaCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("Main::last_machine_played"));
		Spawner spawner = Spawner.get_instance();
		// With a cap of 28, 60% is 16.8 and the assertion expects 16.
		Assert.Equal(16, spawner.get_number_of_spawns());   // 60% of its cap of 28: room for the showers
		Assert.Equal(spawner.get_number_of_spawns(), Pit().Length);
		Assert.Equal("MainPanel", Panel());
	}

	[Fact]
	public void The_stick_moves_the_claw_over_the_pit_and_stops_at_its_corners()
	{
		// Each stick command reads as direction x, direction z and seconds, and moves the claw 0.5
		// units a second per unit of direction. Here 1 second along x moves it 0.5. Then -0.5 for
		// 4 seconds moves x by -1, to -0.5, while z would move by 2 but stops at the edge at 1.
		// Both axes then stop at -1, and the height stays 1.5.
		Open("Halloween");
		Program.Command("stick 1 0 1");
		Assert.Equal(0.5f, Claw.transform.position.x, 3);
		Program.Command("stick -0.5 1 4");
		Assert.Equal(-0.5f, Claw.transform.position.x, 3);
		Assert.Equal(1f, Claw.transform.position.z);
		Program.Command("stick -1 -1 5");
		Assert.Equal(new Vector3(-1f, 1.5f, -1f), Claw.transform.position);
		Assert.True(Claw.has_moved_this_game());
	}

	[Fact]
	public void A_grab_spends_a_claw_and_collects_a_coin_at_the_top_or_a_prize_carried_to_the_basket()
	{
		Open("Halloween");
		// The starting stock here is 80, so one grab leaves 79, and the coin and 1 xp come from
		// the empty-corner grab.
		Consolation();
		Assert.Equal("79", Text("GrabCount"));
		Assert.Equal(31, Player.get_instance().get_current_bonus_currency());
		Assert.Equal(1f, Player.get_instance().get_current_xp());

		ItemBase prize = Aim("Prize1_4");
		Program.Command("press GrabButton");
		Program.Command("wait 2");
		// After two seconds the claw is still carrying the prize. The next five seconds take it to
		// the basket.
		Assert.Same(prize, Claw.get_current_prize_claw().get_held_item());
		Program.Command("wait 5");
		Assert.True(Claw.get_total_instability() > 1f); // shaken past dropping on the way, but the first grabs hold on
		// Unity's == reports a destroyed object as null, so this shows the prize was removed once
		// it was collected.
		Assert.True(prize == null);
		Assert.Equal(1, Collected(1, CollectionSetManager.RarityTypes.VERY_RARE));
		Assert.Equal("78", Text("GrabCount"));
		// 50 xp more than after the consolation grab, so this prize is worth 50 xp here.
		Assert.Equal(51f, Player.get_instance().get_current_xp());
		Assert.True(Claw.can_activate_power());
	}

	[Fact]
	public void The_first_three_grabs_ever_hold_on_and_from_the_fourth_a_shaky_grab_drops_its_prize_back_into_the_pit()
	{
		// With 2 grabs already counted, the next grab is the third ever. The second run sets 3, so
		// its grab is the fourth.
		PlayerPrefs.SetInt("PrizeClawManager::times_grabbed", 2);
		Open("Halloween");
		ItemBase prize = Aim("Prize1_4");
		Program.Command("press GrabButton");
		Program.Command("wait 7");
		Assert.True(prize == null); // the same shaky grab, the third ever, holds on
		Assert.Equal(1, Collected(1, CollectionSetManager.RarityTypes.VERY_RARE));

		// Host.Reset gives a fresh start, so the collected prize and the grab counts of the first
		// run do not carry into the second.
		Host.Reset();
		PlayerPrefs.SetInt("PrizeClawManager::times_grabbed", 3);
		Open("Halloween");
		prize = Aim("Prize1_4");
		Program.Command("press GrabButton");
		Program.Command("wait 7");

		Assert.True(prize != null);
		Assert.Equal(Spawner.get_instance().transform, prize.transform.parent);
		// The dropped prize is put back under the spawner and lies near the floor, not in the
		// claw.
		Assert.True(prize.transform.position.y < 0.2f);
		Assert.Equal(0, Collected(1, CollectionSetManager.RarityTypes.VERY_RARE));
		// The failed grab still cost a claw: 80 minus 1 gives 79.
		Assert.Equal("79", Text("GrabCount"));
		Program.Command("press GrabButton"); // the claw is free again
		Assert.Equal(78, Player.get_instance().get_current_consumable_count());
	}

	[Fact]
	public void A_grab_over_the_basket_is_refused_and_costs_nothing()
	{
		Open("Halloween");
		// Three seconds at 0.5 a second would move 1.5, so the claw stops at the (-1, -1) corner
		// above the basket.
		Program.Command("stick -1 -1 3");
		Program.Command("press GrabButton");
		Program.Command("wait 1");
		Assert.False(GameObject.Find("GrabButton").GetComponent<UIActionBtn>().controlIsEnabled);
		Assert.Equal(1.5f, Claw.transform.position.y);
		Assert.Equal("80", Text("GrabCount"));

		// 0.9 seconds along +x moves 0.45, from -1 to -0.55. z stays at -1.
		Program.Command("stick 1 0 0.9"); // x -0.55: past the basket on one axis is enough
		Program.Command("press GrabButton");
		Program.Command("wait 0.1");
		Assert.Equal("79", Text("GrabCount"));
	}

	[Fact]
	public void Out_of_grabs_the_shop_opens_if_coins_cover_the_cheapest_pack_else_the_counter_blinks_and_grabs_come_back()
	{
		PlayerPrefs.SetInt("scene0::max_consumables", 40);
		PlayerPrefs.SetInt("scene0::curr_consumables", 0);
		// Regeneration during play is sped up so that the wait at the end of this test lasts long
		// enough for one grab to return.
		PlayerPrefs.SetFloat("scene_0::online_regen", 5f); // a grab every 5 seconds of play, not 50
		Open("Halloween");
		Program.Command("press GrabButton");
		Assert.Equal("ShopPanelGrabs", Panel());
		Program.Command("wait 2"); // after the message shown at the start
		Assert.Equal("Out of Claws!", Text("MessageText"));

		PlayerPrefs.SetInt("Player::bonus_currency", 19); // the cheapest pack costs 20
		// Opening again restarts the scene, so the regen timer starts over with the 19 coins.
		Open("Halloween");
		Renderer counter = GameObject.Find("GrabCount").renderer;
		Program.Command("press GrabButton");
		Assert.Equal("MainPanel", Panel());
		Assert.False(counter.enabled);
		Program.Command("wait 2");
		Assert.True(counter.enabled);
		// The refused press left the claw at its resting height of 1.5.
		Assert.Equal(1.5f, Claw.transform.position.y);

		// About 5.5 seconds have passed since the press, which is past one 5-second regen step, so
		// the stock goes from 0 to 1.
		Program.Command("wait 3.5");
		Assert.Equal("1", Text("GrabCount"));
	}

	[Fact]
	public void Grabs_do_not_regenerate_past_the_limit_which_the_starting_stock_exceeds()
	{
		PlayerPrefs.SetFloat("scene_0::online_regen", 1f); // a grab a second
		Open("Halloween");
		// The starting stock of 80 is already above the limit of 40.
		Assert.Equal("80", Text("GrabCount"));
		Assert.Equal(40, Player.get_instance().get_max_consumable_limit());
		Program.Command("wait 3");
		// Three seconds at a grab a second would add 3, but the count stays at 80 because the
		// stock is over the limit.
		Assert.Equal("80", Text("GrabCount"));
	}

	[Fact]
	public void Offline_grabs_on_resume_are_capped_at_the_maximum()
	{
		PlayerPrefs.SetInt("scene0::max_consumables", 40);
		PlayerPrefs.SetInt("scene0::curr_consumables", 35);
		Open("Halloween");
		Program.Command("pause");
		// The stamp is written while the scene is paused, so resuming reads this logoff time. 35
		// plus 40 is capped at 40.
		Stamp("scene0::last_logoff", DateTime.Now.AddHours(-10)); // 40 grabs earned, 5 room
		Program.Command("resume");
		Program.Command("wait 1");
		Assert.Equal("40", Text("GrabCount"));
		Assert.Equal(40, PlayerPrefs.GetInt("scene0::curr_consumables"));
	}

	[Fact]
	public void XP_from_a_grab_can_raise_several_levels_each_adding_to_the_grab_limit()
	{
		PlayerPrefs.SetInt("scene0::max_consumables", 40);
		// One more xp gives 225.5. 100 of it raises level 1 to 2 and 125 raises level 2 to 3,
		// which leaves 0.5. Each level gained adds one to the limit, so 40 becomes 42.
		PlayerPrefs.SetFloat("scene0::m_current_xp", 224.5f); // 100 to level 2, 125 more to level 3
		Open("Halloween");
		Consolation(); // 1 xp
		Player player = Player.get_instance();
		Assert.Equal(3, player.get_current_level());
		Assert.Equal(0.5f, player.get_current_xp());
		Assert.Equal(42, player.get_max_consumable_limit());
		Assert.Equal("3", Text("PlayerLevel"));
		Assert.Equal(3, PlayerPrefs.GetInt("scene0::level"));
	}

	[Fact]
	public void XP_stops_at_the_level_cap_of_50()
	{
		PlayerPrefs.SetInt("scene0::level", 49);
		// Level L needs 100 + 25 × (L − 1) xp, so level 49 needs 1300. One xp gives 1300.5, which
		// reaches level 50 and leaves 0.5.
		PlayerPrefs.SetFloat("scene0::m_current_xp", 1299.5f); // 100 + 25 * 48 to level 50
		Open("Halloween");
		Consolation();
		Player player = Player.get_instance();
		Assert.Equal(50, player.get_current_level());
		Assert.Equal(0.5f, Kit.Get<float>(player, "m_current_xp"));
		// A further grab at the cap leaves both the level and the stored 0.5 unchanged.
		Consolation();
		Assert.Equal(50, player.get_current_level());
		Assert.Equal(0.5f, Kit.Get<float>(player, "m_current_xp"));
	}

	[Fact]
	public void Pausing_or_quitting_saves_what_was_won_and_the_next_start_loads_it_with_the_pit()
	{
		Open("Halloween");
		Consolation();
		Program.Command("pause");
		Assert.Equal(1, PlayerPrefs.GetInt("PrizeClawManager::times_grabbed"));
		// m_data is the test's data folder, and pausing wrote the save file there.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(m_data, "save0.dat")));
		Program.Command("resume");

		Aim("Prize1_4");
		Program.Command("press GrabButton");
		Program.Command("wait 7");
		// Each item is keyed by its name and position text, so the comparison after the restart
		// checks both what is in the pit and where it lies.
		var pit = Pit().Select(i => i.name + i.transform.position).ToHashSet();
		Program.Command("quit");
		Host.Reset(); // a new start: PlayerPrefs read back from their file
		Open("Halloween");

		Assert.Equal(1, Collected(1, CollectionSetManager.RarityTypes.VERY_RARE));
		Assert.Equal("78", Text("GrabCount"));
		Assert.Equal(51f, Player.get_instance().get_current_xp());
		// Every item left in the pit before quitting comes back at the same position. The reloaded
		// pit may hold more.
		Assert.Subset(Pit().Select(i => i.name + i.transform.position).ToHashSet(), pit);
	}

	[Fact]
	public void The_menu_button_saves_and_returns_to_the_menu_which_then_skips_its_welcome_panel()
	{
		Open("Halloween");
		Consolation();
		Program.Command("press OpenMenu");
		Assert.Equal("MenuPanel", Panel());
		Program.Command("press MenuButton");
		Program.Command("wait 0.1");

		Assert.Equal("MainScreen", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("PrizeClawManager::times_grabbed")); // saved by the game's save only
		// The menu has already read and cleared the flag left by the machine, so the result here
		// is 0.
		Assert.Equal(0, PlayerPrefs.GetInt("Main::coming_from_machine"));
		MainMenu menu = UnityEngine.Object.FindObjectsOfType<MainMenu>()[0];
		// No current panel means the menu skipped its welcome panel.
		Assert.Null(Kit.Get<UIPanelManager>(menu, "m_panel_manager").CurrentPanel);
	}

	[Fact]
	public void A_low_screen_plays_the_machine_on_the_low_device_path()
	{
		// 480 by 700 selects the low device path checked below.
		Host.SetScreen(480, 700);
		Open("Halloween");
		Assert.Null(GameObject.Find("ClawParent").rigidbody); // the claw hangs rigidly from the trolley
		Assert.Equal(18, Spawner.get_instance().get_max_number_of_spawns()); // 20, less the puzzle pieces' room
		Assert.Equal(5f, GameObject.Find("IronGripFX").GetComponent<ParticleEmitter>().minEmission); // half the particles

		Consolation();
		Assert.Equal("79", Text("GrabCount"));
		// The counts are the same as on a high device: one claw spent and 31 coins.
		Assert.Equal("31", Text("CoinCount"));
	}
}
