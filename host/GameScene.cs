using UnityEngine;

/// <summary>
/// The scene "Game", built in code as the engine would load it from the scene file: the world first
/// (logic, player, track, camera), then the canvas with its screens, which points at the world's objects.
/// </summary>
public static class GameScene
{
	public static void Register()
	{
		Engine.RegisterScene("Game", Build);
	}

	public static void Build()
	{
		WorldScene.Build();
		UiScene.Build();
	}
}
