/*
 * Each test drives a `GameSession` through scripted commands, then checks the printed screen
 * state, the static `Var` values and live scene objects. The first test starts on a fresh profile
 * and looks at the loading screen, the save files and the tutorial. It then saves chosen values
 * and restarts to see them shown. The second test steers the tutorial run with `Pilot.Fly`,
 * follows its hints, forces a crash and its reset, and ends on the game over that completes the
 * tutorial.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary> The start (first and later) and the first run's tutorial. </summary>
public class StartTests
{
	[Fact]
	public void FirstStartSavesANewProfileAndOpensTheTutorialALaterOneShowsTheSave()
	{
		using (GameSession game = new GameSession())
		{
			GuiControl gui = The.guiControl;
			// An empty bar's right offset is minus the parent's width, so for a width of 500 the
			// check below needs an offset between -499 and -1: partly filled one second in.
			float empty = -((RectTransform)gui.loadingBar.parent).sizeDelta.x;
			game.Do("wait 1");
			Assert.True(gui.loadingScreen.activeSelf);
			Assert.InRange(gui.loadingBar.offsetMax.x, empty + 1f, -1f);
			string printed = game.Do("wait 3", "show", "text TutorialText");
			Assert.False(gui.loadingScreen.activeSelf);
			Assert.True(File.Exists(Path.Combine(game.Data, "saveData.bin")));
			Assert.True(File.Exists(Path.Combine(game.Data, "ShopSave.dat")));
			Assert.Contains("Heyzap: started", game.Log);
			Assert.Contains("state=MainMenu screens= coins=0 gems=0 level=0", printed);
			Assert.Contains("TutorialText: 保持速度", printed);
			Assert.True(The.tutorial.tutorialObject.activeSelf && The.tutorial.tutorialHandHold.gameObject.activeSelf);

			// These values are saved with `SaveData` before `Restart`, so the second start has to
			// show them from the save.
			Var.tutorialCompleted = true;
			Var.totalScore = 345;
			Var.secondCurrency = 7;
			Var.startingLevel = 3;
			Var.SaveData();
			game.Restart();
			printed = game.Do("wait 4", "show", "text Coins", "text Gems");
			Assert.Contains("state=MainMenu screens=MissionScreen coins=345 gems=7 level=3", printed);
			Assert.Contains("Coins: 345", printed);
			Assert.Contains("Gems: 7", printed);
			Assert.False(The.tutorial.tutorialObject.activeSelf);
		}
	}

	[Fact]
	public void TheTutorialRunShowsItsHintsResetsACrashAndItsFirstGameOverCompletesIt()
	{
		using (GameSession game = new GameSession())
		{
			game.Do("wait 4", "tap GuiControl StartGame", "hold");
			Tutorial tutorial = The.tutorial;
			PlayerControl player = The.player;
			Animator line = tutorial.TutorialLine;
			// `tutorialHandEnabled` is private, so it is read through reflection: false before the
			// guide line is followed, true after.
			FieldInfo hand = typeof(Tutorial).GetField("tutorialHandEnabled", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.False((bool)hand.GetValue(tutorial));
			Assert.True(tutorial.tutorialHandHold.GetBool("Disable"));

			// Following the line: right of the first buoys, left of the second ones.
			bool right = false, left = false, hidden = false;
			Assert.True(Pilot.Fly(game, 1, () =>
			{
				float z = player.transform.position.z, x = player.transform.position.x;
				// The flags are OR-ed every frame, so each one stays true once its zone has been
				// seen. `hidden` counts only after both `right` and `left`.
				right |= z > 40f && z < 150f && x < 2f && line.GetBool("Visible") && line.GetBool("Right");
				left |= z > 150f && z < 330f && x > -2f && line.GetBool("Visible") && line.GetBool("Left");
				hidden |= right && left && z > 330f && !line.GetBool("Visible");
				return z > 400f;
			}, 30f, () => line.GetBool("Visible") ? (float?)(player.transform.position.z < 150f ? 4f : -4f) : null));
			Assert.True(right && left && hidden);
			Assert.True((bool)hand.GetValue(tutorial));

			// The first jump held: the flip prompt stops time until the touch is let go.
			Assert.True(game.RunUntil(() => Time.timeScale < 0.01f, 10f));
			Assert.True(tutorial.flipTutorialAnimator.gameObject.activeSelf);
			game.Do("release");

			// Holding on again for three flips lands the boat on its back: it is put back after the delay.
			Assert.True(Pilot.Fly(game, 3, () => player.crashed, 5f));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(Pawn.CrashType.Sinking, player.crashType);
			Assert.Equal(1, tutorial.jumpsFailed);
			// The crash time and the reset point are read before waiting, so the delay and the
			// position are checked against them.
			float crashed = Time.time, resetZ = tutorial.GetResetPoint();
			Assert.True(game.RunUntil(() => !player.crashed, 5f));
			Assert.InRange(Time.time - crashed, 2.15f, 2.3f);
			Assert.Equal(new Vector3(0f, 5f, resetZ), player.transform.position);
			Assert.Equal(GameState.Gameplay, The.gameLogic.gameState);

			Assert.True(Pilot.Fly(game, 1, () => The.gameLogic.gameState == GameState.GameOver, 60f));
			string printed = game.Do("wait 2", "show", "text TutDesc");
			Assert.Contains("screens=GameOver", printed);
			Assert.Contains("TutDesc: 练习结束", printed);
			Assert.True(The.guiControl.gameOverTutorialHolder.activeSelf);
			Assert.True(Var.tutorialCompleted);
			Assert.True(Var.totalFlips > 0);
			// The tutorial run adds to `totalFlips` but leaves the flip, jump and win counters at
			// zero.
			Assert.Equal(0, Var.flipCount + Var.jumps + Var.timesWon);
			// The restart checks that completion was saved, not just held in memory.
			game.Restart();
			Assert.True(Var.tutorialCompleted);
		}
	}
}
