using Xunit;
using Xunit.Abstractions;
public class ZzJobs8Probe
{
	readonly ITestOutputHelper o; public ZzJobs8Probe(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Probe()
	{
		using (GameSession game = new GameSession(seed: 1))
		{
			game.Do("wait 4");
			Var.tutorialCompleted = true; Var.SaveData(); game.Restart(1); game.Do("wait 4");
			o.WriteLine("run " + Var.mysteryBoxRun + " rnd " + UnityEngine.Random.value + " skin " + The.player.currentSkin.name);
			game.Do("tap GuiControl CloseMissionButton", "tap GuiControl CloseBoatPopup false", "tap GuiControl CloseChallengeCompletePopup false", "wait 1", "tap GuiControl StartGame", "hold");
			game.RunUntil(() => The.gameLogic.gameState == GameState.GameOver, 40);
			o.WriteLine("after " + Var.luckyFindCount + " spawned " + Var.mysteryBoxSpawned + " z " + The.player.transform.position.z);
		}
	}
}
