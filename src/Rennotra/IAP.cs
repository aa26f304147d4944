namespace Rennotra.IAP
{
	/// <summary>
	/// The game names this namespace in a using but takes nothing from it (its purchases go through
	/// Purchaser). A namespace exists only through a type, so this one holds its place.
	/// </summary>
	internal static class IAPNamespace
	{
	}
}
