/*
 * Checks the options screen, the rate-us popup, the back key, saving and resetting progress,
 * remote settings, the debug menu and the cheats. Each test drives its own GameSession through
 * host commands, then reads the game's statics or the printed text. Veteran makes a profile past
 * the tutorial with startingLevel 1, Race plays a god-mode run to its game over, and Screens cuts
 * a batch's output down to its last screens= word. Environment variables and Debug.isDebugBuild
 * are put back in finally blocks because they outlive a session, and the tests run one after
 * another.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsSavingTests
{
	/// <summary> A player past the tutorial at the rate-us level (the save set up, then started again). </summary>
	static GameSession Veteran(int seed = 1) => GameSession.PastTutorial(seed, () => Var.startingLevel = 1);

	/// <summary> A whole race in god mode (it cannot crash), to its game over. </summary>
	static string Race(GameSession game, params string[] cheats)
	{
		// Each named cheat is tapped on with True, and god mode is appended last, so every Race
		// has it whatever cheats are passed; the Crash check below rests on that.
		game.Do(cheats.Select(c => "tap GuiControl " + c + " True").Append("tap GuiControl ToggleGodmodeCheat True").ToArray());
		game.Do("tap GuiControl StartGame", "hold");
		// Sixty seconds gives RunUntil at most 3600 frames, since it runs 60 frames per second of
		// game time.
		Assert.True(game.RunUntil(() => The.gameLogic.gameState == GameState.GameOver, 60));
		Assert.NotEqual(GameOverType.Crash, The.gameLogic.gameOverType);
		// Do returns only what was printed since the previous call, so this is the output of the
		// release and the wait alone.
		return game.Do("release", "wait 2");
	}

	/// <summary>
	/// Appends show and keeps the last word starting with screens=, so output ending in
	/// screens=MainScreen,ExitPopup yields that whole word; Last throws if no such word was
	/// printed.
	/// </summary>
	static string Screens(GameSession game, params string[] commands) => game.Do(commands.Append("show").ToArray()).Split(' ').Last(w => w.StartsWith("screens="));

	[Fact]
	public void OptionsKeepTogglesSaveSensitivityOnCloseAndOpenPrivacy()
	{
		using (GameSession game = new GameSession())
		{
			Assert.Equal("screens=Options", Screens(game, "wait 4", "tap GuiControl OpenOptionsButton", "wait 1"));
			// Sound, vibration and the privacy link are tapped and the slider is set to 5000, all
			// without closing the options.
			string p = game.Do("tap Options SoundButton", "tap Options VibrateButton", "tap GuiControl ShowPrivacyInfo", "tap SensitivitySlider set_value 5000");
			Assert.Contains("OpenURL: " + Var.privacyPolicyLink, p);
			game.Restart();
			// The tuple compares all three at once: the two tapped toggles come back false, while
			// the slider's 5000 is lost.
			Assert.Equal((false, false, 3300f), (Audio.enabled, Vibration.isEnabled, Var.controlSensitivity)); // not closed: not saved
			game.Do("wait 4", "tap GuiControl OpenOptionsButton", "wait 1", "tap SensitivitySlider set_value 5000");
			// The sound toggle's animator is in its Off state after the restart, so the saved
			// toggle also sets how it looks.
			Assert.True(The.guiControl.optionsMenu.soundToggleAnimator.GetCurrentAnimatorStateInfo(0).IsName("Off"));
			Assert.Equal("screens=MainScreen", Screens(game, "tap GuiControl CloseOptionsButton", "wait 1"));
			// With GAME_GDPR_COUNTRY at 1, TelbetorPromo.IsInGDPRCountry returns true and the
			// privacy button shows the consent form instead of opening the link; finally clears
			// the variable so later tests are outside a consent country.
			Environment.SetEnvironmentVariable("GAME_GDPR_COUNTRY", "1");
			try
			{
				p = game.Do("tap GuiControl ShowPrivacyInfo", "wait 1");
				Assert.Contains("Telbetor: consent form shown", p);
				Assert.DoesNotContain("OpenURL", p);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_GDPR_COUNTRY", null);
			}
			game.Restart();
			game.Do("wait 4", "tap GuiControl OpenOptionsButton", "wait 1");
			// The 5000 set before the options were closed survives the restart, both in Var and on
			// the slider.
			Assert.Equal((5000f, 5000f), (Var.controlSensitivity, The.guiControl.optionsMenu.sensitivitySlider.value));
		}
	}

	[Fact]
	public void RateUsOpensAfterARaceAtItsLevelAndFiveStarsOpenTheStore()
	{
		using (GameSession game = Veteran())
		{
			Race(game);
			// If a lucky find opened after the race, it is collected first so that the rate-us
			// check starts from the game over.
			if (The.guiControl.luckyFindScreen.open)
				game.Do("tap LuckyFind Collect", "wait 3");
			Assert.True(Var.needsRateUsPopup);
			string p = game.Do("tap GuiControl CollectPoints false", "wait 5", "show");
			Assert.Contains("rate_visit", p);
			Assert.Contains("screens=RateUs", p);
			// StarClick 4 is reported as stars: 5, so its index counts from 0; StarClick 2 in the
			// next test reports 3.
			p = game.Do("tap RateUs StarClick 4", "tap RateUs OpenStore", "wait 1", "show");
			Assert.Contains("OpenURL: " + Var.playStoreLink, p);
			Assert.Contains("rate_complete {stars: 5}", p);
			Assert.Contains("screens=MainScreen", p);
			Assert.True(Var.rateUsPopUpShown && !Var.needsRateUsPopup);
		}
	}

	[Fact]
	public void RateUsUnratedLogsAFailAndThreeStarsSkipTheStore()
	{
		using (GameSession game = Veteran())
		{
			// Opening RateUs directly skips the race; the cast keeps the instance so its star
			// sprites can be read later.
			RateUs rate = (RateUs)MenuScreen.Open("RateUs");
			Assert.Contains("rate_fail", game.Do("wait 1", "tap RateUs CloseMenu", "wait 1"));
			Assert.Equal("screens=MainScreen", Screens(game));
			MenuScreen.Open("RateUs");
			string p = game.Do("wait 1", "tap RateUs StarClick 2", "tap RateUs OpenStore", "wait 1");
			// Three stars are given, so index 2 (the third star) shows the full sprite and index 3
			// the empty one.
			Assert.Equal((rate.fullStar, rate.emptyStar), (rate.stars[2].icon.sprite, rate.stars[3].icon.sprite));
			Assert.Contains("rate_complete {stars: 3}", p);
			// A three-star rating logs its event but opens no store link, unlike five stars.
			Assert.DoesNotContain("OpenURL", p);
		}
	}

	[Fact]
	public void BackGoesBackAndOpensTheExitPopupAtTheMainMenu()
	{
		using (GameSession game = Veteran())
		{
			// The restart leaves the mission screen open; Escape closes it, and Escape from the
			// store goes back to the main screen.
			Assert.Equal("screens=MissionScreen", Screens(game));
			Assert.Equal("screens=MainScreen", Screens(game, "key Escape", "wait 1", "tap GuiControl OpenStoreButton", "wait 1", "key Escape", "wait 1"));
			// Escape at the main screen opens ExitPopup over it rather than closing anything.
			Assert.Equal("screens=MainScreen,ExitPopup", Screens(game, "key Escape", "wait 1"));
			Assert.Equal("screens=MainScreen", Screens(game, "tap GuiControl CancelQuit", "wait 1"));
			// Closing the popup keeps the menu order: back from the shop opened next returns to the main screen.
			Assert.Equal("screens=MainScreen", Screens(game, "tap GuiControl OpenShopButton", "wait 1", "key Escape", "wait 1"));
		}
	}

	[Fact]
	public void BackAfterAPopupClosedOverTheStoreAndNotWhileLoadingOrRacing()
	{
		using (GameSession game = Veteran())
		{
			// Options, a popup outside the menu order, goes back by itself.
			Assert.Equal("screens=MainScreen", Screens(game, "key Escape", "wait 1", "tap GuiControl OpenOptionsButton", "wait 1", "key Escape", "wait 1"));
			// ShowBlocker puts IntegrationLoading over the store, and Escape while it is up leaves
			// both screens open.
			Assert.Equal("screens=Store,IntegrationLoading", Screens(game, "tap GuiControl OpenStoreButton", "wait 1", "tap GuiControl ShowBlocker x", "key Escape", "wait 1"));
			// After the purchaser's error popup is closed, Escape prints no exception and closes
			// the store.
			Assert.DoesNotContain("Exception", game.Do("tap Purchaser CloseErrorPopup", "wait 1", "key Escape", "wait 1"));
			Assert.False(The.guiControl.storeMenu.open);
			// During a race Escape leaves the InGame screen and the Gameplay state as they were.
			Assert.Equal("screens=InGame", Screens(game, "tap GuiControl StartGame", "hold", "wait 2", "key Escape", "wait 1"));
			Assert.Equal(GameState.Gameplay, The.gameLogic.gameState);
		}
	}

	[Fact]
	public void ProgressOutlivesARestartAndResetClearsIt()
	{
		using (GameSession game = Veteran())
		{
			// The cheats give 6000 coins and 1000 gems, and element 2 of the ship list is selected
			// as the Hovercraft; the same text must return after the restart.
			string saved = "coins=6000 gems=1000 level=1 boat=Hovercraft";
			Assert.Contains(saved, game.Do("key Escape", "wait 1", "tap GuiControl AddCoinsCheat", "tap GuiControl AddSecondCurrencyCheat",
				"tap GuiControl AddAllShips", "tap GuiControl OpenShopButton", "wait 1", "tap ShipList JumpToElement 2", "wait 1",
				"tap Shop SelectBoatToPlay", "wait 1", "show"));
			string[] ships = Var.boughtShips.ToArray();
			// Missions are compared by challenge and target, so the restart must reload the day's
			// set rather than draw a new one.
			Func<string> missions = () => string.Join(",", The.missionScreen.missions.Select(m => m.challenge + ":" + m.challangeCompleteValue));
			string before = missions();
			game.Restart();
			Assert.Contains(saved, game.Do("wait 4", "show"));
			Assert.Equal(ships, Var.boughtShips);
			Assert.True(ships.Length > 1 && Var.tutorialCompleted);
			Assert.Equal(before, missions());
			// ResetProgress returns to the starting profile with one bought ship and the tutorial
			// not done; the second restart shows the reset was saved.
			Assert.Contains("coins=0 gems=0 level=0 boat=Jetski4", game.Do("tap GuiControl ResetProgress", "wait 4", "show"));
			Assert.Equal((1, false), (Var.boughtShips.Count, Var.tutorialCompleted));
			game.Restart();
			Assert.Contains("coins=0 gems=0 level=0 boat=Jetski4", game.Do("wait 4", "show"));
		}
	}

	[Fact]
	public void RemoteSettingsSetTheRulesMissingKeysKeepThem()
	{
		string file = Path.GetTempFileName();
		// Four keys are set; rateUsLevel, gemsForTime and the remove-ads percentage are absent,
		// and the second assert expects their own values.
		File.WriteAllText(file, "{\"lucky_find_max_gems\": 33, \"gems_for_ad\": 44, \"interstitial_total\": 9, \"gameover_offer_a_chance\": 0.5}");
		Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", file);
		try
		{
			// Reloaded before the session starts, and again in finally after the variable is
			// cleared, so later tests read no file.
			RemoteSettings.Reload();
			using (GameSession game = new GameSession())
			{
				game.Do("wait 1");
				// lucky_find_max_gems lands in maxSecondReward, gems_for_ad in gemsForAd,
				// interstitial_total in interstitialFrequency and gameover_offer_a_chance in
				// AdRule_adForGemsPercentage.
				Assert.Equal((33, 44, 9, 0.5f), (Var.maxSecondReward, Var.gemsForAd, Var.interstitialFrequency, Var.AdRule_adForGemsPercentage));
				Assert.Equal((1, 5, 0.13f), (Var.rateUsLevel, Var.gemsForTime, Var.AdRule_removeAdsPercentage));
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", null);
			RemoteSettings.Reload();
			File.Delete(file);
		}
	}

	[Fact]
	public void DebugMenuInADebugBuildAndItsSettersAndCheats()
	{
		using (GameSession game = new GameSession())
		{
			game.Do("wait 4", "tap GuiControl SetupDebugMenu");
			Assert.False(The.guiControl.debugMenu.activeSelf); // a store build has none
			// isDebugBuild is static, so it is reset in finally so that later sessions do not get
			// a debug menu.
			Debug.isDebugBuild = true;
			try
			{
				GuiControl gui = The.guiControl;
				game.Do("tap GuiControl SetupDebugMenu");
				Assert.True(gui.debugMenu.activeSelf);
				// The four debug sliders start at the current tuning values they edit.
				Assert.Equal((Var.airControlSensitivity, Pawn.acceleration, PlayerControl.boostMultiplier, JumpRamp.jumpBoostMultiplier),
					(gui.debugAirSensitivitySlider.value, gui.debugAccelerationSlider.value, gui.debugBoostSlider.value, gui.debugJumpMultiplierSlider.value));
				string p = game.Do("tap DebugDragSlider set_value 2.5", "text DebugDragText", "tap DebugMinSpeedSlider set_value 12",
					"tap GuiControl AddCoinsCheat", "tap GuiControl AddSecondCurrencyCheat", "show");
				Assert.Contains("Drag: 2.50", p);
				// Setting DebugMinSpeedSlider to 12 changes both the starting speed and the
				// player's current normal speed.
				Assert.Equal((2.5f, 12f, 12f), (Pawn.drag, PlayerControl.playerStartingSpeed, The.player.normalSpeed));
				Assert.Contains("coins=6000 gems=1000", p);
				game.Do("tap GuiControl AddAllShips");
				Assert.Equal(The.gameLogic.shipSkins.Length, Var.boughtShips.Count);
				game.Do("tap GuiControl ClearAllShips");
				// ClearAllShips leaves only the default ship, not an empty list.
				Assert.Equal(new[] { Var.defaultAndroidShip }, Var.boughtShips);
				game.Do("tap NoAdsToggle set_isOn True", "tap PerfectToggle set_isOn True", "tap GodmodeToggle set_isOn True");
				Assert.True(Cheats.noAds && Cheats.alwaysPerfect && Cheats.godmode);
				Assert.Contains("level=1", game.Do("tap GuiControl DebugSkipLevel", "wait 2", "show"));
			}
			finally
			{
				Debug.isDebugBuild = false;
			}
		}
	}

	[Fact]
	public void GodModeAlwaysPerfectAndNoAdsDoWhatTheySay()
	{
		// Carries the perfect-landing streak of a plain seed-4 race into the third session, where
		// the always-perfect cheat must beat it.
		int streak;
		using (GameSession game = Veteran(seed: 4))
		{
			game.Do("tap GuiControl ToggleGodmodeCheat True", "tap GuiControl StartGame", "hold", "wait 2");
			// With god mode on, a generic crash leaves the game in Gameplay; once it is toggled
			// off, the same crash ends the run.
			The.player.Crash(Pawn.CrashType.Generic);
			Assert.Equal(GameState.Gameplay, The.gameLogic.gameState);
			game.Do("tap GuiControl ToggleGodmodeCheat False");
			The.player.Crash(Pawn.CrashType.Generic);
			Assert.Equal(GameState.GameOver, The.gameLogic.gameState);
		}
		using (GameSession game = Veteran(seed: 4))
		{
			Race(game);
			streak = Var.perfectLandingStreak;
			// Without the no-ads cheat, doubling the points shows a rewarded ad.
			Assert.Contains("Heyzap: showing incentivized ad", game.Do("tap GuiControl DoublePoints", "wait 3"));
		}
		using (GameSession game = Veteran(seed: 4))
		{
			Race(game, "TogglePerfectCheat", "ToggleAds");
			Assert.True(Var.perfectLandingStreak > streak, Var.perfectLandingStreak + " vs " + streak);
			string p = game.Do("tap GuiControl DoublePoints", "wait 3");
			// With ToggleAds on, no ad is shown, yet the doubling still completes.
			Assert.DoesNotContain("Heyzap: showing", p);
			Assert.Contains("doubleUp_complete", p);
		}
	}
}
