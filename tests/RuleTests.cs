/*
 * Checks the rules behind the jobs: how a level reads its MIDI and map files, what taps do to
 * swap, moving, dropping and jump tiles, how CheckPurchase maps purchase keys onto the stored
 * flags, and the launch offer, prices, missing videos and the once-per-run continue. Each test
 * starts from a fresh launch; some write their own resource files or relaunch with a setup action.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : GameTest
{
	[Fact]
	public void MidiNotesEndAtTheirOwnNoteOffOrVelocityZeroAndOffGridStartsAreLogged()
	{
		string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
		// The header gives 960 ticks per beat at 120 beats per minute. The note at 0 ends at its
		// own Off at 360; the one at 240 ends at the On with velocity 0 at 480, which starts no
		// note. The note at 600 is logged as off the grid.
		File.WriteAllText(Path.Combine(resources, "midi/_scene_rules.txt"), "960 0 120 4\n0 On ch=1 n=60 v=100\n240 On ch=1 n=62 v=100\n"
			+ "360 Off ch=1 n=60 v=0\n480 On ch=1 n=62 v=0\n600 On ch=1 n=64 v=100\n700 Off ch=1 n=64 v=0\n");
		File.WriteAllText(Path.Combine(resources, "maps/state_ground_scene_rules.txt"), "!.........E");
		Do("set level_spring _adressParse _scene_rules", "call _scrollRect _loadLevel", "wait 1");
		// Seconds per tick: 60 / (960 × 120), so 360 ticks last 0.1875 s and 240 ticks 0.125 s.
		float tick = 60f / (960 * 120);
		Assert.Equal(new[] { 0, 240, 600 }, Spring._wayNotes.Select(n => n._startTicks));
		Assert.Equal(360 * tick, Spring._wayNotes[0].duration, 0.0001);
		Assert.Equal(240 * tick, Spring._wayNotes[1].duration, 0.0001);
		Assert.True(Logged("string error = 2   samples = 600"));
		// The 11-character map gives 11 tiles.
		Assert.Equal(11, Spring._parentClones.childCount);
	}

	[Fact]
	public void ASwapTapSlidesItsTilesInMovingTilesStraightenTheTileAfterAJumpDropsAndAJumpTapJumps()
	{
		PlaySpring();
		// After the taps, the swap tiles 11 and 12 have slid to their targets, moving tile 15
		// stands straight at 270 degrees, and tile 20 has become non-kinematic and fallen below
		// the path.
		Do("wait 0.75", "tap", "wait 0.5", "tap", "wait 0.75");
		Transform tiles = Spring._parentClones;
		foreach (int i in new[] { 11, 12 })
			Assert.Equal(tiles.GetChild(i).GetChild(0).GetComponent<state_ground>()._posTo, tiles.GetChild(i).localPosition);
		Vector3 moving = tiles.GetChild(15).GetChild(0).localRotation.eulerAngles;
		Assert.Equal(270, moving.x, 0.01);
		Assert.True(moving.y < 0.01 || moving.y > 359.99);
		Assert.False(tiles.GetChild(20).GetChild(0).GetComponent<Rigidbody>().isKinematic);
		Assert.True(tiles.GetChild(20).GetChild(0).position.y < -2);
		float y = UserAt.y;
		// A jump tap lifts the player by 0.5 at its height 0.125 s later and lands back 0.25 s
		// after that.
		Do("wait 0.375", "tap", "wait 0.125");
		Assert.Equal(y + 0.5, UserAt.y, 0.1);
		Do("wait 0.25");
		Assert.Equal(y, UserAt.y, 0.05);
	}

	[Fact]
	public void CheckPurchaseAppliesLegacyAndCombinedPacksToTheKeysTheyStandFor()
	{
		// The level keys are those after the first six purchase keys.
		string[] levels = Get<Shop_new>("Canvas")._PurchaseKeys.Skip(6).ToArray();
		foreach (var pack in new[] { ("BuyPackage_0", 1, 1), ("BuyPackage_2", 1, 1), ("Pack_Full", 1, 1), ("Pack_allLevels", 0, 1), ("Pack_NoADS", 1, 0) })
		{
			// Clearing first keeps each pack's effects apart. For each pack, the tuple gives the
			// expected Pack_NoADS flag and the level flags, and item_6 stays buyable only while
			// the levels are still locked.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt(pack.Item1, 1);
			Do("call Canvas CheckPurchase");
			Assert.Equal(pack.Item2, PlayerPrefs.GetInt("Pack_NoADS"));
			Assert.All(levels, key => Assert.Equal(pack.Item3, PlayerPrefs.GetInt(key)));
			Assert.Equal(pack.Item3 == 0, Get<Button>("item_6").enabled);
		}
	}

	[Fact]
	public void TheLaunchOfferOpensTheShopOnRemoveAdsUntilRemoveAdsIsBought()
	{
		Assert.False(Active("shop"));
		Assert.False(Logged("Store: purchase"));
		Action offerOn = () => Get<LaunchScreenControl>("launch")._purchaseLaunch = true;
		// The offer flag is set before the scene starts; it opens the shop on a Pack_NoADS
		// purchase, but not once that pack is saved as bought, even though the static
		// ActivatePurchaseLaunch is still set.
		Launch(offerOn);
		Assert.True(Active("shop"));
		Assert.True(Logged("Store: purchase Pack_NoADS"));
		PlayerPrefs.SetInt("Pack_NoADS", 1);
		PlayerPrefs.Save();
		Launch(offerOn);
		Assert.True(LaunchScreenControl.ActivatePurchaseLaunch);
		Assert.False(Active("shop"));
		Assert.False(Logged("Store: purchase"));
	}

	[Fact]
	public void PricesShowTheLocalizedPlaceholderUntilTheStoreAnswersAndUnknownKeysShowThemselves()
	{
		Func<string> price = () => Named("item_6").transform.FindChild("btn_buy").FindChild("price_inapp").GetComponent<Text>().text;
		// Online, the price starts empty; offline it shows the localized "Buy" with the wifi
		// notice. A key without a translation is shown as the key itself.
		Assert.Equal("", price());
		Launch(() => EngineHost.offline = true);
		Assert.Equal("Buy", price());
		Assert.True(Named("wifi").activeSelf);
		ClassLocalization label = Get<ClassLocalization>("txtRemoveADS");
		label.KEY = "Unknown";
		label.HandlerLanguage();
		Assert.Equal("Unknown", TextOf("txtRemoveADS"));
	}

	[Fact]
	public void WithNoVideoLoadedTheVideoButtonsAreGreyedAndTheCountdownEndsTheRun()
	{
		// With no video loaded, both video buttons take no taps, so a fall can only end by the
		// countdown and no video is shown.
		AMEvents.Ad.RewardedVideo.Loaded = false;
		Do("call Canvas _showReward");
		Assert.False(Get<Image>("rewardBtn").raycastTarget);
		PlaySpring();
		FallAtFirstTurn();
		Assert.False(Get<Image>("watch").raycastTarget);
		Assert.True(RunUntil(() => Active("end"), 6));
		Assert.False(Logged("Ad: rewarded video shown"));
	}

	[Fact]
	public void TheContinueIsOfferedOnceARunCountsDownAfreshAndAClosedCountdownEndsNothingLater()
	{
		PlaySpring();
		FallAtFirstTurn();
		// After the rewarded continue, a second fall in the same run ends it with no alert.
		Do("call alert _setBoolShowReward", "wait 1", "tap");
		Assert.True(RunUntil(() => Active("end"), 5));
		Assert.False(AlertShown);
		EngineHost.log.Clear();
		// Replaying shows an interstitial and offers the continue again, with the countdown
		// restarted at five: 00:04 after a second.
		Do("call Canvas _replayGame", "wait 1", "tap");
		Assert.True(Logged("Ad: interstitial shown"));
		FallAtFirstTurn();
		Assert.True(AlertShown);
		Do("wait 1");
		Assert.Equal("00:04", TextOf("timer"));
		// Closing that alert and replaying must not let the old countdown end the new run: three
		// seconds after the next fall its own alert is still open.
		Do("call alert _closeRewardVideo", "call Canvas _replayGame", "wait 1", "tap");
		FallAtFirstTurn();
		Do("wait 3");
		Assert.True(AlertShown);
		Assert.False(Active("end"));
	}
}
