using System;
using Xunit;
using Xunit.Abstractions;

public class OptionsSavingTests
{
	readonly ITestOutputHelper o;
	public OptionsSavingTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Scratch()
	{
		using (GameSession game = new GameSession("/tmp/work/d-jobs10p"))
		{
			game.Do("wait 4");
			Var.tutorialCompleted = true; Var.startingLevel = 1; Var.SaveData();
			game.Restart();
			o.WriteLine(game.Do("wait 4", "show"));
			System.IO.Directory.CreateDirectory("/tmp/work/d-jobs10q");
			foreach (var f in System.IO.Directory.GetFiles(game.Data)) System.IO.File.Copy(f, "/tmp/work/d-jobs10q/" + System.IO.Path.GetFileName(f), true);
		}
	}
}
