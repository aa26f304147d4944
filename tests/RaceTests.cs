/*
 * Plays races to their game over and checks places, bonuses, flips, crashes, obstacle pushes,
 * interstitials and the doubled payout. Finished builds a profile past the tutorial and closes its
 * popup, and Over, Bonus and Coins are small readers the asserts share. Pilot plays inside
 * GameSession.RunUntil, one frame per step. From the player's state it decides each frame whether
 * the button should be down and how far to drag, then sends the host a hold, release or drag
 * command.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary> A race, its crashes and its game over. </summary>
public class RaceTests
{
	/// <summary> A profile past the tutorial (and edited), started again, at the main menu. </summary>
	static GameSession Finished(int seed, Action edit = null)
	{
		// PastTutorial runs the edit before it saves and restarts, so the edited values are the
		// ones loaded.
		GameSession game = GameSession.PastTutorial(seed, edit);
		game.Do("tap GuiControl CloseChallengeCompletePopup false", "wait 1");
		return game;
	}

	static bool Over() => The.gameLogic.gameState == GameState.GameOver;

	/// <summary>
	/// placeBonuses is indexed from 0, so place 1 reads index 0; the bonus is scaled by the
	/// multiplier of the current earning level.
	/// </summary>
	static float Bonus(int place) => The.gameLogic.placeBonuses[place - 1] * Var.GetEarningsMultiplier(Var.earningLevel);

	/// <summary>
	/// F0 with the invariant culture gives a whole number with no separators, and the trailing
	/// space keeps coins=1500 from matching coins=15000.
	/// </summary>
	static string Coins(double coins) => coins.ToString("F0", CultureInfo.InvariantCulture) + " ";

	[Fact]
	public void ARaceWonAtTheFinishLinePaysItsBonusAndItsCollectRaisesTheLevelAndLengthensTheTrack()
	{
		using (GameSession game = Finished(5, () => Var.totalScore = 1000))
		{
			PlayerControl player = The.player;
			game.Do("tap GuiControl StartGame", "wait 0.5");
			// Without a hold the player runs at normal speed and every pawn moves; holding for 0.1
			// s switches to fast speed.
			Assert.Equal(player.normalSpeed, player.speed);
			Assert.All(The.gameLogic.pawns, p => Assert.True(p.speed > 0f));
			game.Do("hold", "wait 0.1");
			Assert.Equal(player.fastSpeed, player.speed);

			// Places follow the order on the track (racers not yet spawned count as ahead).
			bool inOrder = true, crowned = true;
			float boost = 0f;
			double lastScore = 0;
			Assert.True(Pilot.Fly(game, 1, () =>
			{
				if (Over())
					return true;
				RacingControl racing = The.racingControl;
				// Order is checked only while every spawned racer plus the player is a pawn, that
				// is, when the pawn count is racersSpawned + 1.
				if (The.gameLogic.pawns.Count == racing.racersSpawned + 1)
					inOrder &= player.racePosition == 1 + racing.racerCount - racing.racersSpawned + The.gameLogic.pawns.Count(p => p.transform.position.z > player.transform.position.z);
				crowned &= player.racePosition != 1 || player.crown.gameObject.activeSelf;
				boost = Mathf.Max(boost, player.perfectBoost);
				// Holds the score of the last frame before game over, so the finish bonus shows as
				// the difference below.
				lastScore = Var.score;
				return false;
			}));
			Assert.True(inOrder && crowned && Var.crownRecievedTimes > 0);
			Assert.Equal(GameOverType.WinRace, The.gameLogic.gameOverType);
			Assert.Equal(The.racingControl.racerCount, The.racingControl.racersSpawned);
			Assert.Equal(lastScore + Bonus(1), Var.score);
			Assert.True(player.totalFlipCount > 0 && boost > 0f);
			// The per-flip rate is multiplied and cast to int before the flip count multiplies it,
			// so fractions are dropped once per flip.
			Assert.Equal(player.totalFlipCount * (int)(Var.coinsPerFlip * Var.GetEarningsMultiplier(Var.earningLevel)), Var.coinsFromFlips);
			game.Do("wait 1");
			Assert.True(Var.coinsCollectedOnTrack > 0);

			double score = Var.score, length = Var.levelCompleteDistance;
			string printed = game.Do("wait 3", "tap GuiControl CloseChallengeCompletePopup false", "wait 3", "show");
			Assert.Contains("state=GameOver/WinRace screens=GameOver", printed);
			Assert.Contains("level=1", printed);
			printed = game.Do("tap GuiControl CollectPoints false", "wait 4", "show");
			// Collecting adds the run's score to the edit's 1000 coins, so a score of 500 reads
			// coins=1500.
			Assert.Contains("state=MainMenu screens=MainScreen coins=" + Coins(1000 + score), printed);
			Assert.True(Var.levelCompleteDistance > length);
		}
	}

	[Fact]
	public void AnObstacleHitPushesTheBoatBackHarderTheFasterItWasGoing()
	{
		using (GameSession game = new GameSession(seed: 2))
		{
			// The first run held straight on rams a buoy, fast and then slowly; each hit stops the boat, and the next step pushes it back and aside.
			game.Do("wait 3", "tap GuiControl StartGame", "hold");
			Rigidbody rb = The.player.GetComponent<Rigidbody>();
			Vector3 last = rb.velocity;
			float hit = 0f, fast = 0f, slow = 0f;
			Assert.True(game.RunUntil(() =>
			{
				// hit holds the speed of the frame before a dead stop, so these reads take the
				// velocity one step after it: fast after a hit above 25, slow after one between 3
				// and 12.
				if (hit > 25f && fast == 0f)
					fast = Mathf.Abs(rb.velocity.x);
				else if (hit > 3f && hit < 12f && slow == 0f)
					slow = Mathf.Abs(rb.velocity.x);
				// Only an exactly zero velocity counts as the stop; any other frame resets hit to
				// 0.
				hit = rb.velocity == Vector3.zero ? last.magnitude : 0f;
				last = rb.velocity;
				// Through the clamp a slow hit counts as 12 and a fast one as 25, so slow/fast is
				// expected near 0.48.
				return fast > 0f && slow > 0f;
			}, 15f));
			// The push's power is the hit's speed held between 12 and 25.
			Assert.Equal(12f / 25f, slow / fast, 2);
		}
	}

	[Fact]
	public void ABoatWithoutAMidAirSoundStillSpeedsUpAndFlips()
	{
		using (GameSession game = Finished(5))
		{
			PlayerControl player = The.player;
			// With the mid-air audio source cleared, the boat must still speed up and flip.
			player.midAirSource.source = null;
			game.Do("tap GuiControl StartGame", "hold", "wait 0.1");
			Assert.Equal(player.fastSpeed, player.speed);
			Assert.True(Pilot.Fly(game, 1, () => player.totalFlipCount > 0, 20f));
		}
	}

	[Fact]
	public void ARaceFinishedBehindALeaderIsLostWithThatPlacesBonusAndKeepsTheLevel()
	{
		using (GameSession game = Finished(2))
		{
			// The player starts without a hold and waits 12 s before the pilot takes over.
			game.Do("tap GuiControl StartGame", "wait 12");
			double lastScore = 0;
			// The comparison with 0 serves to record lastScore on every frame; it ends the loop
			// only if the score drops below zero.
			Assert.True(Pilot.Fly(game, 1, () => Over() || (lastScore = Var.score) < 0));
			int place = The.player.racePosition;
			Assert.Equal(GameOverType.LoseRace, The.gameLogic.gameOverType);
			Assert.True(place > 1);
			// A lost race still adds the bonus of the place reached.
			Assert.Equal(lastScore + Bonus(place), Var.score);
			string printed = game.Do("wait 4", "tap GuiControl CloseChallengeCompletePopup false", "wait 3", "show");
			Assert.Contains("state=GameOver/LoseRace screens=GameOver", printed);
			Assert.Contains("level=0", printed);
		}
	}

	[Fact]
	public void HittingARockCrashesTheRunWithTheSolidCrashText()
	{
		using (GameSession game = Finished(1))
		{
			game.Do("tap GuiControl StartGame");
			// With flips 0 the pilot lets go before each take-off, and NextRockX steers toward the
			// nearest rock ahead.
			Assert.True(Pilot.Fly(game, 0, Over, 40f, NextRockX));
			Assert.Equal(Pawn.SpecificCrashType.SolidCrash, The.gameLogic.initialCrashType);
			Assert.Equal(1, Var.timesCrashed);
			string printed = game.Do("wait 4", "tap GuiControl CloseChallengeCompletePopup false", "wait 3", "show", "text GameOverCrashText");
			Assert.Contains("state=GameOver/Crash screens=GameOver", printed);
			Assert.Contains("GameOverCrashText: 拖动以控制空中的船", printed);
		}
	}

	/// <summary>
	/// Looks for Transforms named Rock between 0 and 60 units ahead on z and returns the world x of
	/// the nearest; with none it returns null, and Pilot then stops steering.
	/// </summary>
	static float? NextRockX() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Rock")
		.Select(t => t.position - The.player.transform.position).Where(d => d.z > 0f && d.z < 60f)
		.OrderBy(d => d.z).Select(d => (float?)(d.x + The.player.transform.position.x)).FirstOrDefault();

	[Fact]
	public void LandingOnItsBackSinksTheBoatButAnUnsinkableOneFlipsBack()
	{
		using (GameSession game = Finished(1))
		{
			game.Do("tap GuiControl StartGame", "hold");
			// Holding from the start on seed 1 keeps the boat flipping until it lands on its back
			// and sinks.
			Assert.True(game.RunUntil(() => The.player.crashed, 30f));
			Assert.Equal(Pawn.CrashType.Sinking, The.player.crashType);
			Assert.Equal(Pawn.SpecificCrashType.Sinking, The.gameLogic.initialCrashType);
			string printed = game.Do("wait 4", "tap GuiControl CloseChallengeCompletePopup false", "wait 3", "show", "text GameOverCrashText");
			Assert.Contains("state=GameOver/Crash screens=GameOver", printed);
			Assert.Contains("GameOverCrashText: 释放以停止翻转", printed);
		}
		using (GameSession game = Finished(1, () => { Var.boughtShips.Add("Submarine"); Var.selectedShipName = "Submarine"; }))
		{
			PlayerControl player = The.player;
			game.Do("tap GuiControl StartGame", "hold");
			// canBob goes false when the boat tips over; the Submarine must not crash, must get
			// canBob back, and must end upright more than 10 units further on.
			Assert.True(game.RunUntil(() => !player.canBob || player.crashed, 30f));
			Assert.False(player.crashed);
			float z = player.transform.position.z;
			Assert.True(game.RunUntil(() => player.canBob, 5f));
			Assert.Contains("state=Gameplay", game.Do("wait 1", "show"));
			Assert.True(player.transform.up.y > 0.9f && player.transform.position.z > z + 10f);
		}
	}

	[Fact]
	public void AfterEnoughRunsTheGameOverWaitsForOneInterstitialAndDoublePaysTwiceTheRun()
	{
		// With interstitialCount at 3, this game over shows an interstitial, and the count then
		// goes back to 0.
		using (GameSession game = Finished(2, () => { Var.interstitialCount = 3; Var.bestDistance = 40; }))
		{
			game.Do("tap GuiControl StartGame", "hold");
			Assert.True(game.RunUntil(Over, 30f));
			double total = Var.totalScore, score = Var.score;
			string printed = game.Do("wait 4", "tap GuiControl CloseChallengeCompletePopup false");
			Assert.Contains("Heyzap: showing interstitial ad", printed);
			// The game-over screen is not open while the ad shows; it opens once the ad closes.
			Assert.DoesNotContain("screens=GameOver", game.Do("show"));
			printed = game.Do("wait 1", "show");
			Assert.Contains("Heyzap: interstitial ad closed", printed);
			Assert.Contains("state=GameOver/Crash screens=GameOver", printed);
			Assert.Equal(0, Var.interstitialCount);
			Assert.True(The.guiControl.GameOverDoubleButton.gameObject.activeSelf);
			// Coins that fly without a shadow (which they may) still reach the total.
			The.guiControl.currencyParticle.shadowImage = null;
			printed = game.Do("tap GuiControl DoublePoints", "wait 5", "show");
			Assert.Contains("Ads: reward for doublePoints", printed);
			// Split gives two parts when the phrase appears once, so the doubling added no second
			// interstitial.
			Assert.Equal(2, game.Log.Split("showing interstitial").Length);
			// totalScore already held the run's score at game over, so adding the score once more
			// is the doubled payout.
			Assert.Contains("state=MainMenu screens=MainScreen coins=" + Coins(total + score), printed);
		}
	}

	[Fact]
	public void TheDoubleOfARunUnderItsFloorPaysTheFloorThatItsButtonShows()
	{
		using (GameSession game = Finished(1))
		{
			Var.AdRule_adForGemsPercentage = Var.AdRule_tryBoatPercentage = 0f;
			game.Do("tap GuiControl StartGame");
			Assert.True(Pilot.Fly(game, 0, Over, 40f, NextRockX));
			game.Do("wait 4", "tap GuiControl CloseChallengeCompletePopup false", "wait 3");
			// The top bar shows the coins before the run until they are collected.
			double total = Var.totalScore - Var.score;
			// The doubled score stays under 50 times the multiplier, so the floor applies and the
			// button shows 50.
			Assert.True(Var.score * 2 < 50 * Var.GetEarningsMultiplier(Var.earningLevel), "score " + Var.score);
			Assert.Contains("DoubleAmountText: 50", game.Do("text DoubleAmountText"));
			game.Do("tap GuiControl DoublePoints", "wait 5");
			// The floor pays exactly 50 on top of the coins held before the run.
			Assert.Equal(total + 50, Var.totalScore);
		}
	}
}

/// <summary> Plays the boat as a player would. </summary>
static class Pilot
{
	const float DegreesPerPixel = 0.7425f;

	/// <summary>
	/// Until `until` holds (false after about `seconds`): holds on the water and, after a held take-off, in
	/// the air until the jump made `flips` flips (with none, lets go before take-off); lets go at the
	/// tutorial's flip prompt, in a crash or a reset; steers toward steerX's x, if any.
	/// </summary>
	internal static bool Fly(GameSession game, int flips, Func<bool> until, float seconds = 60f, Func<float?> steerX = null)
	{
		// down mirrors the button as the last command set it; launched records whether the button
		// was down when the boat left the water.
		bool down = Input.GetMouseButton(0), launched = true;
		return game.RunUntil(() =>
		{
			PlayerControl p = The.player;
			if (until())
				return true;
			// On the water launched follows down on every frame, so at take-off it keeps the
			// button state; a stop or a crash clears it.
			if (!p.canMove || p.crashed)
				launched = false;
			else if (!p.inAir)
				launched = down;
			// In the air the button is wanted only after a held take-off and until flipCount
			// reaches flips. On the water it is wanted when flips is above 0, and otherwise only
			// below y 0.9. A nearly stopped timeScale lets go.
			bool want = p.canMove && !p.crashed && Time.timeScale > 0.05f
				&& (p.inAir ? launched && p.flipCount < flips : flips > 0 || p.transform.position.y < 0.9f);
			float? x = steerX?.Invoke();
			// Aims five degrees per unit of x offset, clamped to ±25, less the current direction;
			// a rock 2 units right with direction 4 gives 10 - 4 = 6.
			float turn = x.HasValue ? Mathf.Clamp((x.Value - p.transform.position.x) * 5f, -25f, 25f) - p.direction : 0f;
			if (want != down)
			{
				// One command per frame at most: a button change goes first, otherwise a drag.
				game.Do(want ? "hold" : "release");
				down = want;
			}
			else if (down && Mathf.Abs(turn) > DegreesPerPixel)
			{
				// The drag is in pixels: turn 6 over DegreesPerPixel gives 8, and turns under one
				// pixel's worth are skipped.
				game.Do("drag " + (turn / DegreesPerPixel).ToString("F0", CultureInfo.InvariantCulture));
			}
			return until();
		}, seconds);
	}
}
