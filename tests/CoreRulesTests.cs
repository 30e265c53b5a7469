/*
 * xUnit facts for the small shared rules: time differences and the two-int time struct, the math
 * helpers, the sound manager's toggles and saving, and the device category chosen from the screen
 * height. Each class derives from EngineTest, so every fact starts on a reset engine with its own
 * PlayerPrefs folder. The sound facts build their manager by hand through sound_manager rather
 * than from a scene builder.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreRulesTests : EngineTest
{
	[Fact]
	public void TimeHelper_differences_truncate_and_round_trip_through_the_two_int_struct()
	{
		// One day, one hour, one minute and one second apart: 86400 + 3600 + 60 + 1 = 90061.
		Assert.Equal(90061, TimeHelper.get_time_difference_in_seconds(2020, 1, 1, 0, 0, 0, 2020, 1, 2, 1, 1, 1));
		// An end before the start gives a negative difference, here one minute back.
		Assert.Equal(-60, TimeHelper.get_time_difference_in_seconds(2020, 1, 1, 0, 1, 0, 2020, 1, 1, 0, 0, 0));

		TimeHelper.TimeStruct now = TimeHelper.get_current_time_struct();
		DateTime back = TimeHelper.get_date_time_from_time_struct(now);
		// The 5 s allowance covers the time that passes between the two clock reads.
		Assert.True(Math.Abs((DateTime.Now - back).TotalSeconds) < 5);
		TimeHelper.TimeStruct midnight = TimeHelper.get_midnight_tomorrow();
		Assert.Equal(DateTime.Today.AddDays(1), TimeHelper.get_date_time_from_time_struct(midnight));
		int to_midnight = TimeHelper.get_time_difference_in_seconds(now, midnight);
		// Midnight tomorrow is never behind now and at most one day ahead.
		Assert.InRange(to_midnight, 0, 86400);
	}

	[Fact]
	public void MathHelper_bounds_percent_ordinals_boxes_and_bits()
	{
		Assert.True(MathHelper.within(4, 0, 5));
		// within excludes its upper bound, while within_inclusive keeps it.
		Assert.False(MathHelper.within(5, 0, 5));
		Assert.True(MathHelper.within_inclusive(5, 0, 5));
		Assert.Equal(0.25f, MathHelper.compute_percent(30, 120));
		// A zero total gives 0 instead of dividing by zero.
		Assert.Equal(0f, MathHelper.compute_percent(30, 0));
		// The test pins 111 as "111st": only 11 itself takes "th" among the teen-like endings
		// shown here.
		Assert.Equal(new[] { "1st", "2nd", "3rd", "4th", "11th", "22nd", "111st" },
			new[] { 1, 2, 3, 4, 11, 22, 111 }.Select(MathHelper.make_ordinal));
		// Sorted, the permutation is exactly 0 to 9, so each value comes once.
		Assert.Equal(Enumerable.Range(0, 10), MathHelper.generate_random_permutation(10).OrderBy(i => i));
		Assert.True(MathHelper.aabb_intersection(new Rect(0, 0, 2, 2), new Rect(1, 1, 2, 2)));
		// Rectangles that only touch at x = 2 do not count as intersecting.
		Assert.False(MathHelper.aabb_intersection(new Rect(0, 0, 2, 2), new Rect(2, 0, 2, 2)));
		// Bit index 33 lands on bit 1 (33 mod 32), so the value is 2.
		uint bits = MathHelper.bitwise_value_set(0u, 33, true);
		Assert.Equal(2u, bits);
		Assert.True(MathHelper.bitwise_value_get(bits, 1));
		Assert.Equal(0u, MathHelper.bitwise_value_set(bits, 1, false));
	}

	/// <summary>
	/// The manager's own GameObject carries the looping source, a child named Music carries the
	/// looping music source, and one SoundItem child maps the coin event to the coin clip. Kit sets
	/// the private fields before init runs, as a scene would.
	/// </summary>
	static SoundManager sound_manager(out AudioSource loop, out AudioSource music, out AudioClip coin)
	{
		GameObject go = new GameObject("SoundManager");
		loop = go.AddComponent<AudioSource>();
		music = Kit.Obj("Music", go).AddComponent<AudioSource>();
		music.clip = new AudioClip();
		music.loop = true;
		coin = new AudioClip();
		Kit.Child<SoundItem>(go, "Coin", "m_sound_file", coin, "m_sound_play_event", SoundItem.SoundEnum.SOUND_COIN_COLLECTED);
		SoundManager manager = Kit.Add<SoundManager>(go, "m_looping_audio_source", loop, "m_music_source", music);
		manager.init();
		return manager;
	}

	[Fact]
	public void SoundManager_plays_the_clip_of_the_event_and_its_toggles_block_stop_and_save()
	{
		SoundManager manager = sound_manager(out AudioSource loop, out AudioSource music, out AudioClip coin);
		manager.play_sound(SoundItem.SoundEnum.SOUND_COIN_COLLECTED, true);
		Assert.Same(coin, loop.clip);
		Assert.True(loop.isPlaying);

		manager.toggle_sound();
		Assert.False(loop.isPlaying);
		manager.play_sound(SoundItem.SoundEnum.SOUND_COIN_COLLECTED, true);
		// With sound toggled off, playing an event starts nothing.
		Assert.False(loop.isPlaying);

		music.Play();
		manager.toggle_music();
		Assert.False(music.isPlaying);
		manager.save_instance_date();
		// Both toggles off are saved as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("SoundManager::sound_and_music_enabled"));

		// The saved value 4 reads back as sound off and music on, and loading starts the music
		// again.
		PlayerPrefs.SetInt("SoundManager::sound_and_music_enabled", 4);
		manager.load_instance_date();
		Assert.False(manager.is_sound_on());
		Assert.True(manager.is_music_on());
		Assert.True(music.isPlaying);
	}

	[Theory]
	[InlineData(799, ScalabilityManager.DeviceCategories.DEVICE_LOW)]
	[InlineData(800, ScalabilityManager.DeviceCategories.DEVICE_HIGH)]
	public void ScalabilityManager_sorts_the_device_by_screen_height(int height, ScalabilityManager.DeviceCategories category)
	{
		// 800 is the first height counted as high; 799 stays low.
		Host.SetScreen(480, height);
		new GameObject("Scalability").AddComponent<ScalabilityManager>();
		Assert.Equal(category, ScalabilityManager.get_current_device_category_static());
	}
}
