using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MissionChallengeTests
{
	readonly ITestOutputHelper output;
	public MissionChallengeTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Probe()
	{
		for (int seed = 1; seed <= 1; seed++)
		using (GameSession game = new GameSession(seed: seed))
		{
			game.Do("wait 4");
			Var.tutorialCompleted = true;
			Var.SaveData();
			game.Restart(seed);
			game.Do("wait 4", "tap GuiControl CloseMissionButton", "wait 1", "tap GuiControl StartGame", "hold");
			bool run = Var.mysteryBoxRun;
			game.RunUntil(() => The.gameLogic.gameState != GameState.Gameplay, 40);
			output.WriteLine(seed + " run=" + run + " spawned=" + Var.mysteryBoxSpawned + " lucky=" + Var.luckyFindCount + " " + game.Do("wait 1", "show"));
			output.WriteLine(game.Do("wait 2", "show", "text LuckyValue", "tap LuckyFind OpenBox", "wait 2", "show", "tap LuckyFind Collect", "wait 3", "show", "wait 3", "show"));
		}
	}
}
