/// <summary>
/// What a rewarded ad gives once it has been watched to the end.
/// </summary>
public enum adType
{
	doublePoints,
	revive,
	tryBoat,
	gemsForAd,
	freeUpgrade,
	luckyDouble,
	offlineDouble
}
