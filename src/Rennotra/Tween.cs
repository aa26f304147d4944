namespace Rennotra.Tween
{
	/// <summary>
	/// The game names this namespace in a using but takes nothing from it (its tweens are
	/// LeanTween's). A namespace exists only through a type, so this one holds its place.
	/// </summary>
	internal static class TweenNamespace
	{
	}
}
