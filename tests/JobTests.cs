/*
 * Drives the example the way a player would, one feature per test, using the helpers inherited
 * from GameTest: menu commands, taps and waits go through Do, and assertions read UI texts, active
 * flags, the spring level's state, PlayerPrefs and the engine log. Each test starts from a fresh
 * launch with PlayerPrefs.txt deleted. Waits are in seconds of game time, so positions and timers
 * can be checked against exact numbers. UnityPurchasing.TestAccepts, EngineHost.offline and
 * EngineHost.deviceModel are set inside a test to switch the store, network or device before the
 * steps that depend on them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job, driven as a player drives the example.</summary>
public class JobTests : GameTest
{
	/// <summary>
	/// Reads the in-game progress label, which ends in a percent sign, as a whole number.
	/// </summary>
	static int Progress { get { return int.Parse(TextOf("progress").TrimEnd('%')); } }

	[Fact]
	public void CarouselWrapsNamesItsCardsLocksPaidOnesAndSnapsAfterADrag()
	{
		Assert.Equal("Spring", TextOf("sceneName"));
		Assert.Equal("1/19", TextOf("numScene"));
		Assert.Equal("Play", TextOf("progressText"));
		// Going back from the first card wraps to the last, 19 of 19, which is locked and offers
		// "Buy level" in place of "Remove ads"; going forward from it wraps back to card 1.
		Do("call Canvas GoToButton false", "wait 2");
		Assert.Equal("USA", TextOf("sceneName"));
		Assert.Equal("19/19", TextOf("numScene"));
		Assert.True(Active("lock"));
		Assert.Equal("Buy level", TextOf("txtRemoveADS"));
		Do("call Canvas GoToButton true", "wait 2");
		Assert.Equal("1/19", TextOf("numScene"));
		Assert.False(Active("lock"));
		Assert.Equal("Remove ads", TextOf("txtRemoveADS"));
		// A drag of 1000 pixels is not where the panel stays: after it settles, the panel has
		// snapped to the second card at -1080.
		Do("drag -1000", "wait 3");
		Assert.Equal("Summer", TextOf("sceneName"));
		Assert.Equal(-1080, Get<scroll_myNew>("Canvas").panel.anchoredPosition.x, 1.0);
	}

	[Fact]
	public void AFreeLevelBuildsOneTileAMapCharacterWhereTheMapPutsIt()
	{
		Do("call _scrollRect _loadLevel", "wait 1");
		Transform tiles = Spring._parentClones;
		// The map file holds one character per tile, so the tile count equals the file's length.
		Assert.Equal(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources/maps/state_ground_scene_spring.txt")).Length, tiles.childCount);
		Assert.Equal(new Vector3(5, -2, 0), tiles.GetChild(5).localPosition);
		Assert.Equal(new Vector3(6, -2, 1), tiles.GetChild(7).localPosition);
		Assert.Equal(new Vector3(4, -2, 5), tiles.GetChild(11).localPosition);
		// Tile 11 starts at x 4 although its target is x 6; it slides in later in play. Tile 15
		// likewise starts away from the 270 degree tilt it ends at.
		Assert.Equal(new Vector3(6, -2, 5), tiles.GetChild(11).GetChild(0).GetComponent<state_ground>()._posTo);
		Assert.Equal(new Vector3(8, -2, 6), tiles.GetChild(12).localPosition);
		Assert.Equal(new Vector3(6, -2, 7), tiles.GetChild(13).localPosition);
		Assert.NotEqual(270, tiles.GetChild(15).GetChild(0).localRotation.eulerAngles.x);
		Assert.True(Spring._inGame);
	}

	[Fact]
	public void TheFirstTapStartsMusicAndMovementATapOnATurnTurnsAndProgressRises()
	{
		Do("call _scrollRect _loadLevel", "wait 1");
		Assert.False(Spring._player.isPlaying);
		// The first tap starts the music as well as the movement; 0.75 s later the player has
		// reached the turn at x 6.
		Do("tap", "wait 0.75");
		Assert.True(Spring._player.isPlaying);
		Assert.Equal(6, UserAt.x, 1);
		int progress = Progress;
		// A tap on the turn switches the heading from x to z, so x stays at 6 while z advances to
		// 4, and y above -2 shows the player is still on the path.
		Do("tap", "wait 0.5");
		Assert.Equal(6, UserAt.x, 1);
		Assert.Equal(4, UserAt.z, 1);
		Assert.True(UserAt.y > -2);
		Assert.True(Progress > progress);
	}

	[Fact]
	public void AMissedTurnFallsTheAlertCountsDownThenTheEndPanelShowsTheScore()
	{
		PlaySpring();
		FallAtFirstTurn();
		Assert.True(UserAt.y < -4);
		// The continue countdown starts at five seconds and reads 00:03 two seconds later; the end
		// panel waits until it has run out, 5.5 s in all.
		Assert.Equal("00:05", TextOf("timer"));
		Do("wait 2");
		Assert.Equal("00:03", TextOf("timer"));
		Assert.False(Active("end"));
		Do("wait 3.5");
		Assert.False(AlertShown);
		Assert.True(Active("end"));
		// A run that fell part-way has a score strictly between 0 and 100, and the end panel shows
		// it with a percent sign.
		Assert.InRange(Spring._progressInt, 1, 99);
		Assert.Equal(Spring._progressInt + "%", TextOf("progressEndGame"));
	}

	[Fact]
	public void AWatchedVideoPutsThePlayerBackOnThePathAndASecondFallEndsTheRun()
	{
		PlaySpring();
		Do("wait 0.75", "tap");
		FallAtFirstTurn();
		// Rewarding the video puts the player back on the path at x 6, still in game, and a tap
		// resumes movement at 8 units per second, 2 units in 0.25 s.
		Do("call alert _setBoolShowReward", "wait 1");
		Assert.False(AlertShown);
		Assert.True(Spring._inGame);
		Assert.Equal(6, UserAt.x, 1);
		Assert.True(UserAt.y > -2);
		float z = UserAt.z;
		Do("tap", "wait 0.25");
		Assert.Equal(z + 2, UserAt.z, 1);
		Assert.True(Spring._player.isPlaying);
		// The music position follows the distance travelled: each unit of x + z is 0.125 s of
		// 44100 Hz audio, so x 6 and z 8 expect 1.75 s.
		Assert.Equal((UserAt.x + UserAt.z) * 0.125, Spring._player.timeSamples / 44100.0, 0.05);
		// The second fall goes straight to the end panel with no alert.
		Assert.True(RunUntil(() => Active("end"), 5));
		Assert.False(AlertShown);
		EngineHost.log.Clear();
		// With the alert destroyed, a rewarded video that completes must not grant a reward.
		Object.Destroy(Named("alert"));
		Do("wait 0.1");
		AMEvents.Ad.RewardedVideo.Show();
		Assert.False(Logged("Success Reward"));
	}

	[Fact]
	public void TheBestScoreIsStoredShownOnItsCardAndReadBackFromItsFile()
	{
		PlaySpring();
		FallAtFirstTurn();
		// Closing the alert ends the run at once, and the score is stored as best_spring.
		Do("call alert _closeRewardVideo");
		int best = Spring._progressInt;
		Assert.Equal(best, PlayerPrefs.GetInt("best_spring"));
		Do("call Canvas homeBtn", "wait 1");
		Assert.False(Active("end"));
		Assert.Equal(best + "%", TextOf("progressText"));
		// Escape saves PlayerPrefs to its file, and Launch without the constructor's delete reads
		// the best score back onto the card.
		Do("key Escape");
		Launch();
		Assert.Equal(best + "%", TextOf("progressText"));
	}

	[Fact]
	public void FocusLossAndThePauseButtonPauseResumeGoesOnReplayRestartsAndHomeGoesBackToTheCard()
	{
		PlaySpring();
		// Losing focus opens the pause panel and stops both music and movement: x is unchanged a
		// second later.
		Do("wait 0.25", "focus off");
		Assert.True(Active("pause"));
		Assert.False(Spring._player.isPlaying);
		float x = UserAt.x;
		Do("wait 1");
		Assert.Equal(x, UserAt.x);
		// Resuming needs a tap before the player moves on.
		Do("call Canvas resumeGame", "tap", "wait 0.25");
		Assert.False(Active("pause"));
		Assert.True(Spring._player.isPlaying);
		Assert.Equal(x + 2, UserAt.x, 1);
		Do("call Canvas setPause true");
		Assert.True(Active("pause"));
		// Replay puts the player back at the start, x 0.
		Do("call Canvas replayGame", "wait 1");
		Assert.False(Active("pause"));
		Assert.Equal(0, UserAt.x, 1);
		Do("tap", "wait 0.05");
		// A tap in play creates an object with the engine's default name.
		Assert.NotNull(Named("New Game Object"));
		// Home leaves the level for the menu on the Spring card and restarts the menu music.
		Do("call Canvas homeBtn", "wait 1");
		Assert.False(Active("level_spring"));
		Assert.True(Active("menu"));
		Assert.Equal("Spring", TextOf("sceneName"));
		Assert.True(Get<AudioSource>("_scrollRect").isPlaying);
	}

	[Fact]
	public void SettingsKeepTheSlidersInStepApplyTheVolumeAndStoreVibration()
	{
		// The settings and pause sliders mirror each other, and the value set is the volume of the
		// menu music and, later, of the level music.
		Do("set sliderSettings value 0.25", "call Canvas _setVolume true");
		Assert.Equal(0.25f, Get<Slider>("sliderPause").value);
		Assert.Equal(0.25f, Get<AudioSource>("_scrollRect").volume);
		Do("set sliderPause value 0.75", "call Canvas _setVolume false", "call Canvas _setVib");
		Assert.Equal(0.75f, Get<Slider>("sliderSettings").value);
		// Starting from a fresh PlayerPrefs, one _setVib call turns vibration on, so playing makes
		// the device vibrate.
		Assert.Equal(1, PlayerPrefs.GetInt("isVibrate"));
		Assert.Equal("on", Get<Image>("vibratePause").sprite.name);
		PlaySpring();
		Assert.Equal(0.75f, Spring._player.volume);
		Assert.True(Logged("Handheld: vibrate"));
		// On an iPad, _setVib only shows the noVibrate notice and leaves the stored setting at 1.
		EngineHost.deviceModel = "iPad";
		Do("call Canvas _setVib");
		Assert.True(Active("noVibrate"));
		Assert.Equal(1, PlayerPrefs.GetInt("isVibrate"));
	}

	[Fact]
	public void ALockedLevelStartsAPurchaseThatUnpaidFailsAndShowsAnInterstitial()
	{
		// Card 19 is locked; loading it opens the blocking panel while the Pack_lev_13 purchase
		// runs, and the refused purchase closes it, shows an interstitial and leaves the level
		// closed.
		Do("call Canvas GoToButton false", "wait 2");
		EngineHost.log.Clear();
		Do("call _scrollRect _loadLevel");
		Assert.True(RunUntil(() => Active("block"), 1));
		Do("wait 0.5");
		Assert.True(Logged("Purchase failed: Pack_lev_13"));
		Assert.True(Logged("Ad: interstitial shown"));
		Assert.False(Active("block"));
		Assert.True(Active("lock"));
		Assert.False(Active("level_usa"));
	}

	[Fact]
	public void ALevelBoughtThroughTheAcceptingStoreOpensAndItsItemShowsBought()
	{
		// An accepting store makes the first load buy Pack_lev_13 and unlock the card, marking
		// item_18 bought and disabling its button; only the second load opens the level.
		UnityPurchasing.TestAccepts = true;
		Do("call Canvas GoToButton false", "wait 2", "call _scrollRect _loadLevel", "wait 0.5");
		Assert.Equal(1, PlayerPrefs.GetInt("Pack_lev_13"));
		Assert.False(Active("lock"));
		Assert.True(Named("item_18").transform.FindChild("btn_buy").GetChild(1).gameObject.activeSelf);
		Assert.False(Get<Button>("item_18").enabled);
		Do("call _scrollRect _loadLevel", "wait 0.5");
		Assert.True(Active("level_usa"));
	}

	[Fact]
	public void OfflineTheShopShowsWifiItsTabsSwitchAndRestoreAnswers()
	{
		// Offline, buying item_6 shows the wifi notice in place of a store purchase; the tab
		// switch and restore still answer.
		EngineHost.offline = true;
		Do("call Canvas _opneCloseShop true", "click item_6", "wait 0.5");
		Assert.True(Active("wifi"));
		Assert.False(Logged("Store: purchase"));
		Do("call Canvas _setState true");
		Assert.True(Active("panel1"));
		Assert.False(Active("panel0"));
		Do("call Canvas RestorePurchase");
		Assert.True(Logged("Transactions restored."));
	}

	[Fact]
	public void AnInterstitialMutesWhatPlayedAndUnmutesOnlyThatGAndHDoItByHand()
	{
		AudioSource menu = Get<AudioSource>("_scrollRect");
		// An AudioSource muted beforehand must stay muted after the ad, while the menu music,
		// muted during the impression, is unmuted.
		AudioSource muted = new GameObject("muted").AddComponent<AudioSource>();
		muted.mute = true;
		bool mutedDuringAd = false;
		AMEvents.Ad.Interstitial.Impression += () => mutedDuringAd = menu.mute;
		Do("click btn_interstitial");
		Assert.True(mutedDuringAd);
		Assert.False(menu.mute);
		Assert.True(muted.mute);
		// G and H mute and unmute by hand.
		Do("key G");
		Assert.True(menu.mute);
		Do("key H");
		Assert.False(menu.mute);
		Assert.True(muted.mute);
	}

	[Fact]
	public void TheCrossPromotionOffersRemoveAdsAndRemoveAdsBoughtTurnsTheBannerOff()
	{
		// A cross-promotion click opens the shop on a Pack_NoADS purchase that the default store
		// refuses; once the store accepts, buying it turns the banner and the remove-ads lock and
		// button off.
		AMEvents.Ad.ClickCross();
		Do("wait 0.5");
		Assert.True(Active("shop"));
		Assert.True(Logged("Purchase failed: Pack_NoADS"));
		UnityPurchasing.TestAccepts = true;
		Do("call Canvas BuyNoAds", "wait 0.5");
		Assert.True(Logged("Ad: banner off"));
		Assert.False(Active("lockNoAds"));
		Assert.False(Active("RemoveAdsBtn"));
	}

	[Fact]
	public void EscapeQuitsAndKeepsPlayerPrefs()
	{
		// Quitting leaves the PlayerPrefs file behind.
		Do("key Escape");
		Assert.True(EngineHost.quit);
		Assert.True(File.Exists("PlayerPrefs.txt"));
	}

	[Fact]
	public void DecorationsAnimateWithinTheirRanges()
	{
		// Twenty seconds of pulsing keep the button scale within 0.9 to 1.1 and the icon within
		// 0.8 to 1. Its tilt stays within 10 degrees either way, which Euler angles read as 350 to
		// 360 on the negative side, and the island rocks within 15 degrees of 270.
		Transform button = Named("RemoveAdsBtn").transform, icon = Named("_iconRwewardAfterDie").transform;
		float scale = button.localScale.x;
		Do("wait 20");
		Assert.NotEqual(scale, button.localScale.x);
		Assert.InRange(button.localScale.x, 0.9f, 1.1f);
		Assert.InRange(icon.localScale.x, 0.8f, 1f);
		Assert.True(icon.localRotation.eulerAngles.z <= 10 || icon.localRotation.eulerAngles.z >= 350);
		Assert.InRange(Named("island").transform.localRotation.eulerAngles.x, 255f, 285f);
	}

	[Fact]
	public void TheRobotFlagPlaysALevelToOneHundredPercentAfterTheFirstTap()
	{
		// Vibration is on, yet a robot run that reaches 100% does not vibrate after it ends.
		Do("call Canvas _setVib", "set level_spring _isRobot true");
		PlaySpring();
		Assert.True(RunUntil(() => Active("end"), 8));
		Assert.Equal("100%", TextOf("progressEndGame"));
		Assert.Equal(100, PlayerPrefs.GetInt("best_spring"));
		EngineHost.log.Clear();
		Do("wait 1");
		Assert.False(Logged("Handheld: vibrate"));
	}

	[Fact]
	public void TheNoLivesAlertOpensAndCloses()
	{
		// Opening the no-lives alert clears the static menu flag, and closing it sets the flag
		// again.
		Do("call Canvas _openAlert true");
		Assert.True(Active("noLives"));
		Assert.False(core_panel._onMenuPanel);
		Do("call Canvas _openAlert false");
		Assert.False(Active("noLives"));
		Assert.True(core_panel._onMenuPanel);
	}
}
