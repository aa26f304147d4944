using UnityEngine;

/// <summary>
/// The developers' hidden settings: the remote settings version, and the frame rate of each run.
/// </summary>
public static class SecretMenu
{
	/// <summary>
	/// Set from remote settings ("settings_version"), so a test can tell which settings it got.
	/// </summary>
	public static int settingsVersion = 0;

	private static bool counting;
	private static int startFrame;
	private static float startTime;

	/// <summary>
	/// Starts counting frames when a run starts.
	/// </summary>
	public static void StartFpsCount()
	{
		counting = true;
		startFrame = Time.frameCount;
		startTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Logs the run's average frame rate: the frames counted over the real time they took. A game
	/// over without a started count (the tutorial's restarts) logs nothing.
	/// </summary>
	public static void StopFpsCount()
	{
		if (!counting)
		{
			return;
		}
		counting = false;

		int frames = Time.frameCount - startFrame;
		float seconds = Time.realtimeSinceStartup - startTime;
		if (seconds <= 0f)
		{
			return;
		}
		Debug.Log("FPS: " + (frames / seconds).ToString("F1") + " (" + frames + " frames in " + seconds.ToString("F1") + " s)");
	}
}
