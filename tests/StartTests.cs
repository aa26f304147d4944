using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartSavesANewProfileAndOpensTheTutorial()
	{
		using (GameSession game = new GameSession())
		{
			string printed = game.Do("wait 4", "show");
			Assert.True(File.Exists(Path.Combine(game.Data, "saveData.bin")));
			Assert.True(File.Exists(Path.Combine(game.Data, "ShopSave.dat")));
			Assert.Contains("Heyzap: started", printed);
			Assert.Contains("state=MainMenu", printed);
			Assert.False(Var.tutorialCompleted);
		}
	}
}
