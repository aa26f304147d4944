/// <summary>
/// What an upgrade button raises.
/// </summary>
public enum UpgradeType
{
	Earnings,
	FuelCapacity,
	FlipBoost,
	OfflineEarnings
}
