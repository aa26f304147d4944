/// <summary>
/// Where the game is: the menu before a run, the run itself, the game over screen, and the game
/// over once its coins are collected and the scene is about to reload.
/// </summary>
public enum GameState
{
	MainMenu,
	Gameplay,
	GameOver,
	GameOverCoinsCollected
}
