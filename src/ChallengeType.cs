/// <summary>
/// What a boat challenge or a mission counts. Saves (MissionSaveData) and boats store the number of
/// the value, so the values are only added at the end and never reordered.
/// </summary>
public enum ChallengeType
{
	None = 0,
	Wins = 1,
	TotalFlips = 2,
	CoinsTotal = 3,
	CoinsOnTrack = 4,
	CoinsFromFlips = 5,
	DoubleFlips = 6,
	TripleFlips = 7,
	Jumps = 8,
	WaveJumps = 9,
	RampJumps = 10,
	OvertakeOpponents = 11,
	BumpOpponents = 12,
	CollectXLuckyFinds = 13,
	PlayDaysInARow = 14,
	GetCrownsXTimes = 15,
	ReachFinishXTimes = 16,
	CrashOutXTimes = 17,
	Facebook = 18,
	Instagram = 19,
	Twitter = 20
}
