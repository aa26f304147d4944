using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary> Daily missions, boat challenges, days in a row and the lucky find. </summary>
public class MissionChallengeTests
{
	/// <summary> A profile past the tutorial, started again (the missions of the day are then set). </summary>
	static GameSession AfterTutorial(int seed, Action edit = null)
	{
		GameSession game = GameSession.PastTutorial(seed);
		if (edit != null)
		{
			edit();
			Var.SaveData();
			game.Restart(seed);
			game.Do("wait 4");
		}
		return game;
	}

	/// <summary> Closes the menu screens, plays a run holding on, and waits for its game over. </summary>
	static void Race(GameSession game)
	{
		game.Do("tap GuiControl CloseMissionButton", "wait 1", "tap GuiControl StartGame", "hold");
		Assert.True(game.RunUntil(() => The.gameLogic.gameState == GameState.GameOver, 40));
	}

	static string Missions() => string.Join(",", The.missionScreen.missions.Select(m => m.challenge + " " + m.challangeCurrentValue + "/" + m.challangeCompleteValue + (m.complete ? " done" : "")));

	[Fact]
	public void DailyMissionsAreSetFromTheListsKeptForTheDayAndPayTheirGemsOnce()
	{
		using (GameSession game = AfterTutorial(2))
		{
			Assert.Equal("TotalFlips 0/5,DoubleFlips 0/2,Wins 0/2", Missions());
			Assert.True(File.Exists(Path.Combine(game.Data, "MissionSave.dat")));
			Match left = Regex.Match(game.Do("text MissionCountdown"), @"(\d\d):(\d\d):(\d\d)");
			TimeSpan toNext = DateTime.Today.AddDays(1).AddSeconds(-1) - DateTime.Now;
			Assert.InRange(new TimeSpan(int.Parse(left.Groups[1].Value), int.Parse(left.Groups[2].Value), int.Parse(left.Groups[3].Value)), toNext - TimeSpan.FromSeconds(10), toNext + TimeSpan.FromSeconds(2));

			// The same day keeps the set; four flips are already counted, the run brings the rest.
			Var.flipCount = 4;
			Var.SaveData();
			game.Restart(2);
			game.Do("wait 4");
			Assert.Equal(1, Var.missionsSeen);
			Assert.StartsWith("TotalFlips 4/5,", Missions());
			Race(game);
			// The bars fill and pay while the game's time is stopped (as a promotion stops it).
			Assert.True(game.RunUntil(() => The.missionScreen.open, 6));
			UnityEngine.Time.timeScale = 0f;
			game.Do("wait 6");
			UnityEngine.Time.timeScale = 1f;
			Assert.Contains("screens=MissionScreen", game.Do("show"));
			Assert.StartsWith("TotalFlips 5/5 done,", Missions());
			Assert.Equal("5/5", The.missionScreen.missions[0].completionPercent.text);
			Assert.Equal(5, Var.secondCurrency);

			// Neither the next scene nor the menu's mission screen pays it again.
			game.Do("tap GuiControl CloseChallengeCompletePopup false", "wait 1", "tap GuiControl CollectPoints false", "wait 4");
			game.Do("tap GuiControl CloseMissionButton", "tap GuiControl OpenMissionButton", "wait 4");
			Assert.StartsWith("TotalFlips 5/5 done,", Missions());
			Assert.Equal(5, Var.secondCurrency);

			// A new day sets the next missions of the lists, counted from nothing.
			Var.missionDate = DateTime.Today.AddDays(-1).DayOfYear;
			Var.SaveData();
			game.Restart(2);
			game.Do("wait 4");
			Assert.Equal("Jumps 0/3,OvertakeOpponents 0/5,TripleFlips 0/1", Missions());
			Assert.Equal(0, Var.flipCount);
		}
	}

	[Fact]
	public void ACounterBoatUnlocksAtGameOverAndThePopupEquipsIt()
	{
		using (GameSession game = AfterTutorial(2, () => Var.flipCount = 49))
		{
			Race(game);
			Assert.NotNull(The.gameCamera.transform.Find("ChallengeCompleteEffect(Clone)"));
			// FlipperBoat asks for 50 flips; boats without a counter (gems, follows) stay locked.
			Assert.Contains("FlipperBoat", Var.boughtShips);
			Assert.DoesNotContain("TwitterBoat", Var.boughtShips);
			Assert.DoesNotContain("Speedboat", Var.boughtShips);
			Assert.DoesNotContain("GhostShip", Var.boughtShips);
			game.Do("wait 8", "tap GuiControl CloseChallengeCompletePopup false", "wait 1", "tap GuiControl CollectPoints false", "wait 4");
			Assert.Contains("screens=ChallengeCompletePopup", game.Do("show"));
			game.Do("tap GuiControl CloseBoatPopup true", "tap GuiControl CloseChallengeCompletePopup true", "wait 2");
			Assert.Contains("state=MainMenu", game.Do("show"));
			Assert.Equal("FlipperBoat", The.player.currentSkin.name);
		}
	}

	[Fact]
	public void DaysInARowGrowAfterYesterdayRestartAfterAGapAndUnlockTheStreakBoat()
	{
		using (GameSession game = new GameSession())
		{
			game.Do("wait 4");
			Assert.Equal(1, Var.daysInARow);
			DateTime yesterday = DateTime.Today.AddDays(-1), before = DateTime.Today.AddDays(-2);
			NewStart(game, yesterday.DayOfYear, yesterday.Year, 2);
			Assert.Equal(3, Var.daysInARow);
			Assert.Contains("OldFriend", Var.boughtShips);
			Assert.Contains("ChallengeCompletePopup", game.Do("show"));
			game.Restart();
			game.Do("wait 4");
			Assert.Equal(3, Var.daysInARow);
			NewStart(game, before.DayOfYear, before.Year, 5);
			Assert.Equal(1, Var.daysInARow);
			// A day of last year that is not its last day is a gap too.
			NewStart(game, before.DayOfYear, DateTime.Today.Year - 1, 5);
			Assert.Equal(1, Var.daysInARow);
			Assert.Equal(DateTime.Today.Year, Var.currentYear);
		}
	}

	static void NewStart(GameSession game, int lastDay, int year, int days)
	{
		Var.lastDay = lastDay;
		Var.currentYear = year;
		Var.daysInARow = days;
		Var.tutorialCompleted = true;
		Var.SaveData();
		game.Restart();
		game.Do("wait 4");
	}

	[Fact]
	public void ALuckyFindOpensItsScreenFirstAndTheAdDoublesItsReward()
	{
		using (GameSession game = AfterTutorial(1))
		{
			// Played with one flip a jump (RaceTests' pilot), so the run reaches the late track.
			game.Do("tap GuiControl CloseMissionButton", "wait 1", "tap GuiControl StartGame", "hold");
			Assert.True(Pilot.Fly(game, 1, () => The.gameLogic.gameState == GameState.GameOver, 40));
			Assert.Equal(1, Var.luckyFindCount);
			game.Do("wait 3");
			Assert.Contains("screens=LuckyFind", game.Do("show"));
			// The first find pays the first starting reward: 20 gems, 40 for the ad.
			Assert.Equal("20", The.luckyFindScreen.valueText.text);
			game.Do("tap LuckyFind OpenBox", "wait 2", "tap LuckyFind CollectDouble", "wait 3");
			Assert.Equal(40, Var.secondCurrency - The.missionScreen.pointsGained);
			Assert.Contains("screens=MissionScreen", game.Do("show"));
		}
	}

	[Fact]
	public void ALuckyFindWhoseDoubleAdCannotBeShownGivesThePlainCollectBack()
	{
		using (GameSession game = AfterTutorial(1))
		{
			game.Do("tap GuiControl CloseMissionButton", "wait 1", "tap GuiControl StartGame", "hold");
			Assert.True(Pilot.Fly(game, 1, () => The.gameLogic.gameState == GameState.GameOver, 40));
			game.Do("wait 3", "tap LuckyFind OpenBox", "wait 2", "offline", "tap LuckyFind CollectDouble", "wait 1");
			// Collected while the game's time is stopped (as a promotion stops it), the screen still ends.
			UnityEngine.Time.timeScale = 0f;
			game.Do("tap LuckyFind Collect", "wait 3");
			Assert.False(The.luckyFindScreen.open);
			UnityEngine.Time.timeScale = 1f;
			game.Do("wait 3");
			Assert.Equal(20, Var.secondCurrency - The.missionScreen.pointsGained);
			Assert.Contains("screens=MissionScreen", game.Do("show"));
		}
	}
}
