/*
 * Carries Var's lasting progress as one serializable object: CreateSaveData copies Var's static
 * fields into it before it is written, and ApplyData copies them back after it is read. Both
 * methods name the same fields in the same groups, so a new saved value needs a field here and a
 * line in each method. A value left out of CreateSaveData is written with the object's own value
 * instead of Var's, and one left out of ApplyData is read but never reaches Var. BinaryFormatter
 * keeps each field under its name and runs no field initializers when it reads, so a loaded object
 * holds only what the file had, and a renamed field no longer matches what older files stored
 * under the old name.
 */
using System;

/// <summary>
/// The progress that outlives a start, as Var.SaveData writes it to the save file with
/// BinaryFormatter. The fields keep Var's names; the starting values are those of a new profile
/// (Var's own), so Var.ResetData can write a fresh one with new SaveData(). Bought ships and
/// missions have their own files, and the sound and vibration options live in PlayerPrefs.
/// </summary>
[Serializable]
public class SaveData
{
	// currencies and totals
	public double totalScore = 0;
	/// <summary>
	/// Gems are a whole number, while coins (totalScore) and the distances are doubles. Each type
	/// here matches Var's, since both methods assign without any conversion.
	/// </summary>
	public int secondCurrency = 0;
	public double totalDistance = 0;
	public double bestDistance = 0;
	public double bestTravelDistance = 0;
	public double bestEndOfRunScore = 0;
	public int bestFlipsInRun = 0;
	public int bestRacePosition = 1000;
	public int perfectLandingStreak = 0;

	// level and upgrades
	public int startingLevel = 0;
	public int speedLevel = 1;
	public int boostLevel = 1;
	public int earningLevel = 1;
	public int offlinePointLevel = 1;
	public int timesUpgradedInLevel = 0;

	// boats
	public string selectedShipName = Var.defaultAndroidShip;
	/// <summary>
	/// Starts null and is copied both ways as it is, null included, unlike selectedShipName, which
	/// ApplyData replaces with the default ship when it is null or empty.
	/// </summary>
	public string triedShipName = null;

	// first-run and tutorial flags
	public bool tutorialCompleted = false;
	public bool firstRunEver = true;
	public bool recievedUpdate2 = false;

	// runs and ads
	public int gameCount = 0;
	public int lostRaceCount = 0;
	public bool lastRaceWasLost = false;
	public int sinkInARow = 0;
	public int interstitialCount = 0;
	public int telbetorSquareWaits = 0;
	public bool adsEnabled = true;
	public bool telbetorGdprOptIn = false;
	public bool hadSuccessfulLogin = false;
	public float controlSensitivity = 3300;

	// days, missions and daily limits
	public int lastDay = 0;
	public int currentYear = 2018;
	public int daysInARow = 0;
	public int missionDate = 500;
	public int missionsSeen = 0;
	public int gemsForAdsToday = 0;
	public int secondCurrencyRecievedDaily = 0;

	// popups and offers
	public bool needsSpecialBoatPopup = false;
	public bool needsRateUsPopup = false;
	public bool rateUsPopUpShown = false;
	public int timesRateUsShown = 0;
	public int upgradeForAdNotificationCount = 0;
	public bool upgradeForAdUsed = false;

	// follows
	public bool rennotraFbFollow = false;
	public bool rennotraInstagramFollow = false;
	public bool rennotraTwitterFollow = false;
	public bool telbetorFbFollow = false;
	public bool telbetorInstagramFollow = false;
	public bool telbetorTwitterFollow = false;

	// counters that boat challenges and missions read (reset by Challenges.ResetChallenges)
	public int crownRecievedTimes = 0;
	public int flipCount = 0;
	public int timesWon = 0;
	public int timesFinished = 0;
	public int timesCrashed = 0;
	public int coinsEarned = 0;
	public int coinsCollectedOnTrack = 0;
	public int coinsFromFlips = 0;
	public int doubleFlips = 0;
	public int tripleFlips = 0;
	public int jumps = 0;
	public int waveJumps = 0;
	public int rampJumps = 0;
	public int overtakes = 0;
	public int timesBumpedOppenent = 0;
	public int luckyFindCount = 0;

	// lifetime counters
	public int crownRecievedTotal = 0;
	public int totalFlips = 0;
	public int timesWonTotal = 0;
	public int timesFinishedTotal = 0;
	public int timesCrashedTotal = 0;
	public int coinsEarnedTotal = 0;
	public int coinsCollectedOnTrackTotal = 0;
	public int coinsFromFlipsTotal = 0;
	public int doubleFlipsTotal = 0;
	public int tripleFlipsTotal = 0;
	public int jumpsTotal = 0;
	public int waveJumpsTotal = 0;
	public int rampJumpsTotal = 0;
	public int overtakesTotal = 0;
	public int timesBumpedOppenentTotal = 0;
	public int luckyFindCountTotal = 0;

	/// <summary>
	/// Copies the current values from Var.
	/// </summary>
	public void CreateSaveData()
	{
		// Copies without checking or clamping, so whatever Var holds goes to the file as it is.
		// The object keeps no link to Var, so its values stay those of the last copy until this
		// runs again; call it right before the object is serialized.
		totalScore = Var.totalScore;
		secondCurrency = Var.secondCurrency;
		totalDistance = Var.totalDistance;
		bestDistance = Var.bestDistance;
		bestTravelDistance = Var.bestTravelDistance;
		bestEndOfRunScore = Var.bestEndOfRunScore;
		bestFlipsInRun = Var.bestFlipsInRun;
		bestRacePosition = Var.bestRacePosition;
		perfectLandingStreak = Var.perfectLandingStreak;

		startingLevel = Var.startingLevel;
		speedLevel = Var.speedLevel;
		boostLevel = Var.boostLevel;
		earningLevel = Var.earningLevel;
		offlinePointLevel = Var.offlinePointLevel;
		timesUpgradedInLevel = Var.timesUpgradedInLevel;

		selectedShipName = Var.selectedShipName;
		triedShipName = Var.triedShipName;

		tutorialCompleted = Var.tutorialCompleted;
		firstRunEver = Var.firstRunEver;
		recievedUpdate2 = Var.recievedUpdate2;

		gameCount = Var.gameCount;
		lostRaceCount = Var.lostRaceCount;
		lastRaceWasLost = Var.lastRaceWasLost;
		sinkInARow = Var.sinkInARow;
		interstitialCount = Var.interstitialCount;
		telbetorSquareWaits = Var.telbetorSquareWaits;
		adsEnabled = Var.adsEnabled;
		telbetorGdprOptIn = Var.telbetorGdprOptIn;
		hadSuccessfulLogin = Var.hadSuccessfulLogin;
		controlSensitivity = Var.controlSensitivity;

		lastDay = Var.lastDay;
		currentYear = Var.currentYear;
		daysInARow = Var.daysInARow;
		missionDate = Var.missionDate;
		missionsSeen = Var.missionsSeen;
		gemsForAdsToday = Var.gemsForAdsToday;
		secondCurrencyRecievedDaily = Var.secondCurrencyRecievedDaily;

		needsSpecialBoatPopup = Var.needsSpecialBoatPopup;
		needsRateUsPopup = Var.needsRateUsPopup;
		rateUsPopUpShown = Var.rateUsPopUpShown;
		timesRateUsShown = Var.timesRateUsShown;
		upgradeForAdNotificationCount = Var.upgradeForAdNotificationCount;
		upgradeForAdUsed = Var.upgradeForAdUsed;

		rennotraFbFollow = Var.rennotraFbFollow;
		rennotraInstagramFollow = Var.rennotraInstagramFollow;
		rennotraTwitterFollow = Var.rennotraTwitterFollow;
		telbetorFbFollow = Var.telbetorFbFollow;
		telbetorInstagramFollow = Var.telbetorInstagramFollow;
		telbetorTwitterFollow = Var.telbetorTwitterFollow;

		crownRecievedTimes = Var.crownRecievedTimes;
		flipCount = Var.flipCount;
		timesWon = Var.timesWon;
		timesFinished = Var.timesFinished;
		timesCrashed = Var.timesCrashed;
		coinsEarned = Var.coinsEarned;
		coinsCollectedOnTrack = Var.coinsCollectedOnTrack;
		coinsFromFlips = Var.coinsFromFlips;
		doubleFlips = Var.doubleFlips;
		tripleFlips = Var.tripleFlips;
		jumps = Var.jumps;
		waveJumps = Var.waveJumps;
		rampJumps = Var.rampJumps;
		overtakes = Var.overtakes;
		timesBumpedOppenent = Var.timesBumpedOppenent;
		luckyFindCount = Var.luckyFindCount;

		crownRecievedTotal = Var.crownRecievedTotal;
		totalFlips = Var.totalFlips;
		timesWonTotal = Var.timesWonTotal;
		timesFinishedTotal = Var.timesFinishedTotal;
		timesCrashedTotal = Var.timesCrashedTotal;
		coinsEarnedTotal = Var.coinsEarnedTotal;
		coinsCollectedOnTrackTotal = Var.coinsCollectedOnTrackTotal;
		coinsFromFlipsTotal = Var.coinsFromFlipsTotal;
		doubleFlipsTotal = Var.doubleFlipsTotal;
		tripleFlipsTotal = Var.tripleFlipsTotal;
		jumpsTotal = Var.jumpsTotal;
		waveJumpsTotal = Var.waveJumpsTotal;
		rampJumpsTotal = Var.rampJumpsTotal;
		overtakesTotal = Var.overtakesTotal;
		timesBumpedOppenentTotal = Var.timesBumpedOppenentTotal;
		luckyFindCountTotal = Var.luckyFindCountTotal;
	}

	/// <summary>
	/// Puts the saved values back into Var.
	/// </summary>
	public void ApplyData()
	{
		// Writes every saved field back into Var with no checks, so afterwards the listed Var
		// values are exactly the object's, while Var fields not named here keep what they had.
		// Applying a new SaveData() this way gives Var a new profile's starting values, the
		// default ship included.
		Var.totalScore = totalScore;
		Var.secondCurrency = secondCurrency;
		Var.totalDistance = totalDistance;
		Var.bestDistance = bestDistance;
		Var.bestTravelDistance = bestTravelDistance;
		Var.bestEndOfRunScore = bestEndOfRunScore;
		Var.bestFlipsInRun = bestFlipsInRun;
		Var.bestRacePosition = bestRacePosition;
		Var.perfectLandingStreak = perfectLandingStreak;

		Var.startingLevel = startingLevel;
		Var.speedLevel = speedLevel;
		Var.boostLevel = boostLevel;
		Var.earningLevel = earningLevel;
		Var.offlinePointLevel = offlinePointLevel;
		Var.timesUpgradedInLevel = timesUpgradedInLevel;

		// A save without a ship name keeps the default ship.
		Var.selectedShipName = string.IsNullOrEmpty(selectedShipName) ? Var.defaultAndroidShip : selectedShipName;
		Var.triedShipName = triedShipName;

		Var.tutorialCompleted = tutorialCompleted;
		Var.firstRunEver = firstRunEver;
		Var.recievedUpdate2 = recievedUpdate2;

		Var.gameCount = gameCount;
		Var.lostRaceCount = lostRaceCount;
		Var.lastRaceWasLost = lastRaceWasLost;
		Var.sinkInARow = sinkInARow;
		Var.interstitialCount = interstitialCount;
		Var.telbetorSquareWaits = telbetorSquareWaits;
		Var.adsEnabled = adsEnabled;
		Var.telbetorGdprOptIn = telbetorGdprOptIn;
		Var.hadSuccessfulLogin = hadSuccessfulLogin;
		Var.controlSensitivity = controlSensitivity;

		Var.lastDay = lastDay;
		Var.currentYear = currentYear;
		Var.daysInARow = daysInARow;
		Var.missionDate = missionDate;
		Var.missionsSeen = missionsSeen;
		Var.gemsForAdsToday = gemsForAdsToday;
		Var.secondCurrencyRecievedDaily = secondCurrencyRecievedDaily;

		Var.needsSpecialBoatPopup = needsSpecialBoatPopup;
		Var.needsRateUsPopup = needsRateUsPopup;
		Var.rateUsPopUpShown = rateUsPopUpShown;
		Var.timesRateUsShown = timesRateUsShown;
		Var.upgradeForAdNotificationCount = upgradeForAdNotificationCount;
		Var.upgradeForAdUsed = upgradeForAdUsed;

		Var.rennotraFbFollow = rennotraFbFollow;
		Var.rennotraInstagramFollow = rennotraInstagramFollow;
		Var.rennotraTwitterFollow = rennotraTwitterFollow;
		Var.telbetorFbFollow = telbetorFbFollow;
		Var.telbetorInstagramFollow = telbetorInstagramFollow;
		Var.telbetorTwitterFollow = telbetorTwitterFollow;

		Var.crownRecievedTimes = crownRecievedTimes;
		Var.flipCount = flipCount;
		Var.timesWon = timesWon;
		Var.timesFinished = timesFinished;
		Var.timesCrashed = timesCrashed;
		Var.coinsEarned = coinsEarned;
		Var.coinsCollectedOnTrack = coinsCollectedOnTrack;
		Var.coinsFromFlips = coinsFromFlips;
		Var.doubleFlips = doubleFlips;
		Var.tripleFlips = tripleFlips;
		Var.jumps = jumps;
		Var.waveJumps = waveJumps;
		Var.rampJumps = rampJumps;
		Var.overtakes = overtakes;
		Var.timesBumpedOppenent = timesBumpedOppenent;
		Var.luckyFindCount = luckyFindCount;

		Var.crownRecievedTotal = crownRecievedTotal;
		Var.totalFlips = totalFlips;
		Var.timesWonTotal = timesWonTotal;
		Var.timesFinishedTotal = timesFinishedTotal;
		Var.timesCrashedTotal = timesCrashedTotal;
		Var.coinsEarnedTotal = coinsEarnedTotal;
		Var.coinsCollectedOnTrackTotal = coinsCollectedOnTrackTotal;
		Var.coinsFromFlipsTotal = coinsFromFlipsTotal;
		Var.doubleFlipsTotal = doubleFlipsTotal;
		Var.tripleFlipsTotal = tripleFlipsTotal;
		Var.jumpsTotal = jumpsTotal;
		Var.waveJumpsTotal = waveJumpsTotal;
		Var.rampJumpsTotal = rampJumpsTotal;
		Var.overtakesTotal = overtakesTotal;
		Var.timesBumpedOppenentTotal = timesBumpedOppenentTotal;
		Var.luckyFindCountTotal = luckyFindCountTotal;
	}
}
