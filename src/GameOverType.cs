/// <summary>
/// How a run ended. None until the first game over of the scene.
/// </summary>
public enum GameOverType
{
	None,
	Crash,
	LoseRace,
	WinRace
}
