using UnityEngine;
using Xunit;

public class PlatformTests : EngineTest
{
	/// <summary>
	/// Builds one AndroidResize named after the ratio, holding one item that moves target by a
	/// LocalPosition change after the given delay; all three objects become children of parent.
	/// </summary>
	static AndroidResize resize(GameObject parent, AndroidResize.AspectRatio ratio, GameObject target, Vector3 position, float later)
	{
		AndroidResizeChange change = Kit.Child<AndroidResizeChange>(parent, "Change", "m_change_type", AndroidResizeChange.ChangeType.LocalPosition,
			"m_change_values", position, "m_start_later_seconds", later);
		AndroidResizeItem item = Kit.Child<AndroidResizeItem>(parent, "Item", "m_game_object", target, "m_change_list", new[] { change });
		return Kit.Child<AndroidResize>(parent, ratio.ToString(), "m_aspect_ratio", ratio, "m_resize_item_list", new[] { item });
	}

	[Theory]
	[InlineData(800, 1280, 5f)]
	[InlineData(700, 800, 1f)]
	public void AndroidResizeManager_applies_the_layout_of_the_screen_ratio_then_the_ad_removal_shift(int width, int height, float x)
	{
		Host.SetScreen(width, height);
		GameObject target = null;
		AndroidResizeManager manager = null;
		Scene(() =>
		{
			target = Kit.Obj("Banner");
			GameObject lists = Kit.Obj("Resizes");
			manager = Kit.Add<AndroidResizeManager>(Kit.Obj("ResizeManager"),
				"m_resize_list", new[] { resize(lists, AndroidResize.AspectRatio.NexusOne_480x800, target, new Vector3(1, 0, 0), 0f),
					resize(lists, AndroidResize.AspectRatio.Xoom_800x1280, target, new Vector3(5, 0, 0), 0f) },
				"m_resize_list_remove_ads", new[] { resize(lists, AndroidResize.AspectRatio.Xoom_800x1280, target, new Vector3(0, -1, 0), 0.5f) });
		});
		Assert.Equal(x, target.transform.localPosition.x);

		// The remove-ads list holds only a Xoom entry, moving y to -1 after 0.5 seconds.
		manager.remove_ads();
		// At 0.4 seconds the delay has not passed, so x must still hold the ratio layout.
		Host.Run(0.4f);
		Assert.Equal(x, target.transform.localPosition.x);
		Host.Run(0.2f);
		// At 0.6 seconds in total the Xoom case has shifted to y -1, while 700x800 has no
		// remove-ads entry and keeps y 0.
		Assert.Equal(x == 5f ? -1f : 0f, target.transform.localPosition.y);
	}

	[Fact]
	public void InternalAdSystem_shows_one_ad_at_a_time_and_cycles_them()
	{
		GameObject[] ads = new GameObject[3];
		Scene(() =>
		{
			GameObject system = Kit.Obj("InternalAds");
			for (int i = 0; i < ads.Length; i++)
				ads[i] = Kit.Add<ForceDeactivate>(Kit.Obj("Ad" + i, system)).gameObject;
			Kit.Add<InternalAdSystem>(system, "m_ad_cycle_time", 1f);
		});
		Host.Frame();
		// The first shown ad may be any of the three, so its index is kept to check the next step,
		// wrapping modulo 3, e.g. 2 goes to 0.
		int shown = System.Array.FindIndex(ads, a => a.active);
		Assert.Single(ads, a => a.active);

		Host.Run(1f);
		Assert.Single(ads, a => a.active);
		Assert.True(ads[(shown + 1) % ads.Length].active);
	}

	[Fact]
	public void InternalAdSystem_is_removed_once_ads_are_bought()
	{
		// The flag is set before the scene is built, so the ad system finds it on its first frame.
		PlayerPrefs.SetInt("ADS_DISABLED_PURCHASED", 1);
		GameObject system = null;
		Scene(() =>
		{
			system = Kit.Obj("InternalAds");
			Kit.Add<ForceDeactivate>(Kit.Obj("Ad", system));
			Kit.Add<InternalAdSystem>(system);
		});
		Host.Frame();
		// Unity's equality reports a destroyed object as null.
		Assert.True(system == null);
	}

	[Fact]
	public void ForceDeactivate_turns_its_object_off_again_each_time_it_is_enabled()
	{
		GameObject whole = null, alone = null, child = null;
		Scene(() =>
		{
			whole = Kit.Obj("Whole");
			child = Kit.Obj("Child", whole);
			Kit.Add<ForceDeactivate>(whole, "m_stay_disabled_forever", true);
			alone = Kit.Obj("Alone");
			Kit.Obj("AloneChild", alone);
			// Only alone's own state is checked here, not its child's.
			Kit.Add<ForceDeactivate>(alone, "m_stay_disabled_forever", true, "m_affect_children", false);
		});
		Host.Frame();
		Assert.False(whole.active);
		Assert.False(child.active);
		Assert.False(alone.active);

		whole.SetActiveRecursively(true);
		Assert.False(whole.active);
		whole.GetComponent<ForceDeactivate>().stay_disabled = false;
		// Once stay_disabled is cleared, enabling is no longer undone.
		whole.SetActiveRecursively(true);
		Assert.True(whole.active);
	}

	[Fact]
	public void Flurry_ends_each_session_once_and_starts_a_new_one_on_resume()
	{
		Scene(() => Kit.Add<Flurry>(Kit.Obj("Flurry")));
		Host.Frame();
		// The counters are static and carry over between tests, so only the change from these
		// baselines is checked.
		int started = FlurryAndroid.sessions_started, ended = FlurryAndroid.sessions_ended;

		Host.Pause(true);
		Host.Quit();
		// The pause and the quit that follows it together end one session, not two.
		Assert.Equal(ended + 1, FlurryAndroid.sessions_ended);
		Host.Pause(false);
		Assert.Equal(started + 1, FlurryAndroid.sessions_started);
		Host.Quit();
		Assert.Equal(ended + 2, FlurryAndroid.sessions_ended);
	}
}
