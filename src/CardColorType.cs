/// <summary>
/// The colour of a store card; StoreScreen.cardBackgrounds holds the sprites for each.
/// </summary>
public enum CardColorType
{
	Blue,
	Purple,
	Gold
}
