/*
 * Holds the game's shared state as static fields of one class: player progress, per-run and
 * lifetime counters, upgrade levels, tunable economy and ad values, and social link strings. It
 * also turns upgrade levels into gameplay numbers. It persists state with BinaryFormatter to files
 * under Application.persistentDataPath, using three files: the main save goes through a SaveData
 * object that is prepared by CreateSaveData before writing and applied with ApplyData after
 * reading, owned ships go to a shop file through ShopData, and the three current missions go
 * through CurrentMissions and MissionSaveData. When no main save file exists, LoadData falls back
 * to PlayerPrefs keys and then writes one, so later loads read the file. GetRemoteSettings is a
 * coroutine that waits briefly for RemoteSettings, then overwrites the tunables, using each
 * field's current value as the default for a missing key.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Collections;
using System.Collections.Generic;
using Rennotra;

/// <summary>
/// Every member is static, so all callers share one copy of these values for the life of the
/// process, and no instance is ever needed.
/// </summary>
public class Var
{
    public static bool lastRaceWasLost;
    public static double levelCompleteDistance;
    public static float levelDistanceStart;

    public static float coinsConversionFactor = 10;
    /// <summary>
    /// Replaced from the remote key free_gems_wait_hours when that key is set, so the value is
    /// taken as a number of hours; 4 is used otherwise.
    /// </summary>
    public static float freeGemsWaitTime = 4f;
    public static int gamesToFreeUpgrade = 3;
    public static int missionDate = 500;
    public static float coinsPerFlip = 10;
    public static bool adsEnabled = true;
    public static int bestRacePosition = 1000;

    public static int interstitialCount = 0;

    public static float trackWidth = 14;

    public static double totalDistance = 0;

    /// <summary>
    /// Starts at 5 in a fresh process, but ResetData sets it to 0.
    /// </summary>
    public static double score = 5;


    public static int secondCurrency = 0;

    public static double totalScore = 0;
    public static int speedLevel = 1;
    /// <summary>
    /// The formulas further down take these levels as input; a level of 1 gives multipliers of
    /// exactly 1 from GetEarningsMultiplier and GetSpeedMultiplier. In the PlayerPrefs fallback,
    /// boostLevel is read from the key fuelTankLevel and earningLevel from flipPointLevel.
    /// </summary>
    public static int boostLevel = 1;
    public static int earningLevel = 1;
    public static int offlinePointLevel = 1;

    public static int sinkInARow = 0;
    public static bool firstRunInSession = true;
    public static bool analyticsInit = true;
    public static bool adsInit = false;
    public static bool tutorialCompleted=false;
    public static bool firstRunEver = true;

    public static bool telbetorGdprOptIn = false;


    public static bool needsSpecialBoatPopup = false;
    public static bool needsRateUsPopup = false;
    public static bool rateUsPopUpShown=false;
    public static bool mysteryBoxSpawned = false;
    public static bool mysteryBoxRun = false;
    public static bool mysteryBoxCollected = false;
    public static bool unsinkableActive = false;

    public static double bestDistance = 0;
    public static double bestTravelDistance = 0;
    public static int rampSpawnGap = 7;
    public static int startingLevel = 0;

    public static string defaultiOSShip = "Jetski4";
    public static string defaultAndroidShip = "Jetski4";
    /// <summary>
    /// Initialised from the iOS default, but ClearShips and the PlayerPrefs fallback use the
    /// Android default; both fields hold the same name here.
    /// </summary>
    public static string selectedShipName = defaultiOSShip;
    public static string tempSelectedShip = null;
    public static string triedShipName = null;

    public static int missionsSeen = 0;
    public static int gameCount = 0;
    public static int lostRaceCount = 0;
    public static int perfectLandingStreak = 0;
    public static int bestFlipsInRun = 0;
    public static double bestEndOfRunScore = 0;
    public static bool recievedUpdate2 = false;

    /// <summary>
    /// Stays null until LoadShopData or ClearShips assigns it. SaveShopData writes whatever list
    /// this field references at that moment.
    /// </summary>
    public static List<string> boughtShips;
    /// <summary>
    /// These two names begin with a slash because they are appended to
    /// Application.persistentDataPath at each use. savePath, by contrast, is built once, when the
    /// class is first initialised.
    /// </summary>
    public static string shopSaveString = "/ShopSave.dat";
    public static string missionSaveString = "/MissionSave.dat";
    public static string savePath = Application.persistentDataPath + "/saveData.bin";

    public static int telbetorSquareWaitTime = 6;
    public static int telbetorSquareWaits = 0;

    public static float tileLength = 28f;
    public static float controlSensitivity = 3300;
    public static float airControlSensitivity = 1000f;
    public static float boostTime = 4;

    public static int lastDay = 0;
    public static int daysInARow = 0;

    public static int currentYear = 2018;

    public static int secondCurrencyRecievedDaily = 0;
    public static int crownRecievedTimes = 0;
    /// <summary>
    /// In the PlayerPrefs fallback this is read from the key totalFlips, not from a key named
    /// flipCount.
    /// </summary>
    public static int flipCount = 0;

    /// <summary>
    /// Every counter from here to luckyFindCount has a matching field with a Total suffix below.
    /// </summary>
    public static int timesWon = 0;
    public static int timesFinished = 0;
    public static int timesCrashed = 0;
    public static int coinsEarned = 0;
    public static int coinsCollectedOnTrack = 0;
    public static int coinsFromFlips = 0;
    public static int doubleFlips = 0;
    public static int tripleFlips = 0;
    public static int jumps = 0;
    public static int waveJumps = 0;
    public static int rampJumps = 0;
    public static int overtakes = 0;
    public static int timesBumpedOppenent = 0;
    public static int luckyFindCount = 0;
    public static int gemsForAdsToday = 0;
    public static int crownRecievedTotal = 0;
    public static int totalFlips = 0;
    public static int timesWonTotal = 0;
    public static int timesFinishedTotal = 0;
    public static int timesCrashedTotal = 0;
    public static int coinsEarnedTotal = 0;
    public static int coinsCollectedOnTrackTotal = 0;
    public static int coinsFromFlipsTotal = 0;
    public static int doubleFlipsTotal = 0;
    public static int tripleFlipsTotal = 0;
    public static int jumpsTotal = 0;
    public static int waveJumpsTotal = 0;
    public static int rampJumpsTotal = 0;
    public static int overtakesTotal = 0;
    public static int timesBumpedOppenentTotal = 0;
    public static int luckyFindCountTotal = 0;

    /// <summary>
    /// GetRemoteSettings may replace every value from here to minSecondReward except
    /// mysteryBoxPowerChance and minSecondReward. Each field is passed as its own fallback, so a
    /// key missing from RemoteSettings keeps the value set here.
    /// </summary>
    public static int luckyFindExtraGemsChance = 25;
    public static int maxSecondReward = 10;
    public static int maxDailySecondCurrency = 100;
    public static int interstitialFrequency = 6;
    public static int interstitialSmallGain = 1;
    public static int interstitialBigRaceBonus = 1;
    public static int interstitialRewardedReduction = 1;
    public static int sinksNeededForDucky = 2;
    public static int maxUpgradeForAdNotifications = 3;
    public static int rateUsLevel = 1;
    public static int mysteryBoxChance = 50;
    public static int mysteryBoxPowerChance = 100;
    public static int interstitialGain0to20 = 3;
    public static int intersitialGain20to40 = 3;
    public static int interstitialGain40to60 = 7;
    public static int interstitialGain60to80 = 7;
    public static int interstitialGain80to100 = 7;
    public static int interstitialGain100 = 5;
    public static int gemsForAd = 20;
    public static int gemsForTime = 5;
    public static int gemsForFollow = 10;
    public static int gemsForAdsDayMax = 10;
    public static bool remove_ads_with_purchase = false;
    /// <summary>
    /// These five are read from the keys gameover_offer_a_chance through gameover_offer_e_chance,
    /// in that order. The defaults add up to 1.53, so they are not shares of a single whole.
    /// </summary>
    public static float AdRule_adForGemsPercentage = 0.2f;
    public static float AdRule_removeAdsPercentage = 0.13f;
    public static float AdRule_tryBoatPercentage = 0.7f;
    public static float AdRule_gemsForSocialPercentage = 0f;
    public static float AdRule_boatsForGemsPercentage = 0.5f;
    public static float minSecondReward = 10f;
    public static int upgradeForAdNotificationCount = 0;
    public static bool upgradeForAdUsed = false;
    public static int timesUpgradedInLevel = 0;
    public static int timesRateUsShown = 0;
    public static bool loggedIn = false;
    public static bool hadSuccessfulLogin = false;
    public static string leaderboardAndroid = "LEADERBOARD_ID_ANDROID";
    public static string leaderboardIOS = "LEADERBOARD_ID_IOS";
    public static float suffixSize = 50f;
    public static string privacyPolicyLink = "https://legal.publisher.example/privacypolicy";
    /// <summary>
    /// SaveSocialFollow compares its argument with the six web-link fields by string equality. The
    /// app-link fields are never compared, so only a web link records a follow.
    /// </summary>
    public static string instagramWebLink = "http://www.instagram.com/example_publisher/";
    public static string instagramAppLink = "instagram://user?username=example_publisher";
    public static string facebookWebLink = "http://www.facebook.com/example_publisher/";
    public static string facebookAppLinkIOS = "fb://profile/PUBLISHER_FACEBOOK_PAGE_ID";
    public static string facebookAppLinkAndroid = "fb://page/PUBLISHER_FACEBOOK_PAGE_ID";
    public static string twitterWebLink = "http://twitter.com/example_publisher";
    public static string twitterAppLink = "twitter://user?user_id=PUBLISHER_TWITTER_USER_ID";
    public static string instagramWebLinkRennotra = "http://www.instagram.com/example_studio/";
    public static string instagramAppLinkRennotra = "instagram://user?username=example_studio";
    public static string facebookWebLinkRennotra = "http://www.facebook.com/example_studio/";
    public static string facebookAppLinkIOSRennotra = "fb://profile/STUDIO_FACEBOOK_PAGE_ID";
    public static string facebookAppLinkAndroidRennotra = "fb://page/STUDIO_FACEBOOK_PAGE_ID";
    public static string twitterWebLinkRennotra = "https://twitter.com/example_studio";
    public static string twitterAppLinkRennotra = "twitter://user?user_id=STUDIO_TWITTER_USER_ID";
    /// <summary>
    /// SaveSocialFollow sets these flags, and the two FollowAvailable checks read them.
    /// </summary>
    public static bool rennotraFbFollow = false;
    public static bool rennotraInstagramFollow = false;
    public static bool rennotraTwitterFollow = false;
    public static bool telbetorFbFollow = false;
    public static bool telbetorInstagramFollow = false;
    public static bool telbetorTwitterFollow = false;
    public static string playStoreLink = "https://play.google.com/store/apps/details?id=com.example.flippyboat";
    public static string appStoreLink = "https://itunes.apple.com/us/app/flippy-boat/idAPP_STORE_ID?mt=8";

    /// <summary>
    /// The expression rounds 200·lvl/5 to a whole number and multiplies by 5. Because the exponent
    /// is 1 and lvl is an int, the quotient is already whole, so the price equals 200 × lvl. For
    /// example, level 3 gives 120 × 5 = 600, and level 0 gives 0.
    /// </summary>
    public static double GetUpgradePrice(int lvl)
    {
        double price = System.Math.Round(200 * System.Math.Pow(lvl, 1) / 5) * 5;
        return price;
    }

    /// <summary>
    /// Grows more slowly at each level: level 1 gives 1.5 and level 10 gives about 0.5 + 3.98 =
    /// 4.48.
    /// </summary>
    public static float GetStrength(int lvl)
    {
        return 0.5f + Mathf.Pow(lvl, 0.6f);
    }

    /// <summary>
    /// Level 1 gives 80 + 5 × 10^0.65, about 102.3, and level 10 gives 80 + 5 × 100^0.65, about
    /// 179.8. The base of 80 is the floor as the level approaches 0.
    /// </summary>
    public static float GetFuelSize(int lvl)
    {
        return 80 + 5 * Mathf.Pow(10 * lvl, 0.65f);
    }

    /// <summary>
    /// Uses two curves that meet at the switch point: level 49 gives 10 × 49^0.2, about 21.78, and
    /// level 50 gives 10 × (50^0.15 + 0.38), also about 21.78. Above that the 0.15 exponent
    /// flattens further growth. Level 1 gives 10. The level curve is computed first and the skin's
    /// Boost power, if any, is then applied to it.
    /// </summary>
    public static float GetBoostVal(int lvl)
    {
        float power = 0;
        if (lvl < 50)
        {
            power = 10f * Mathf.Pow(lvl, 0.2f);
        }
        else
        {
            power = 10f * (Mathf.Pow(lvl, 0.15f) + 0.38f);
        }

        //increaces the max speed that you can reach via boost
        if (The.player && The.player.currentSkin)
        {

            BoatPower boostPower = The.player.currentSkin.GetSpecificPower(BoatPower.Type.Boost);
            if (boostPower != null)
            {
                power = boostPower.ModifyValue(power);
            }
        }
        return power;
    }

    /// <summary>
    /// Each level adds 0.1: level 1 gives 1.0 and level 5 gives 1.4.
    /// </summary>
    public static float GetEarningsMultiplier(int lvl)
    {
        return 0.9f + lvl * 0.1f;
    }

    /// <summary>
    /// Level 1 gives 0.5 × 1 + 0.5 = 1.0, and level 10 gives 0.5 × 10^0.45 + 0.5, about 1.91.
    /// </summary>
    public static float GetSpeedMultiplier(int lvl)
    {
        float mod = 0.5f * Mathf.Pow(lvl, 0.45f) + 0.5f;
        return mod;
    }

    public static float GetOfflineCoinAmount()
    {
        float amount = 0;
        return amount;
    }
    /// <summary>
    /// The order matters: ClearShips must run before SaveShopData so the shop file gets the
    /// default-only list. PlayerPrefs.DeleteAll then erases every stored pref. The main save file
    /// is truncated and overwritten with a SaveData object as constructed, without CreateSaveData.
    /// Only score and the ship fields are changed in memory, and the mission file is left
    /// untouched.
    /// </summary>
    public static void ResetData()
    {
        ClearShips();
        SaveShopData();

        PlayerPrefs.DeleteAll();

        using (Stream stream = File.Open(savePath, FileMode.Create))
		{
			BinaryFormatter bformatter = new BinaryFormatter();
			SaveData data = new SaveData();
			bformatter.Serialize(stream, data);
		}
        score = 0;
    }

    public static void ClearShips()
    {
        // Builds a new list instead of clearing the existing one, so any other reference to the
        // old list keeps its contents. The selection is reset to that same ship, so the selected
        // ship is always one the player owns.
        boughtShips = new List<string> { defaultAndroidShip };
        selectedShipName = defaultAndroidShip;
    }

    /// <summary>
    /// FileMode.Create replaces any existing file. Inside Var the name SaveData is both this method
    /// and the serialized type; in the declaration below, C# resolves it as the type.
    /// </summary>
    public static void SaveData()
	{
        using (Stream stream = File.Open(savePath, FileMode.Create))
            {

                BinaryFormatter bformatter = new BinaryFormatter();

                SaveData data = new SaveData();
                data.CreateSaveData();
                bformatter.Serialize(stream, data);
            }
    }

    /// <summary>
    /// With a file present, a readable save is applied through ApplyData, and any exception is
    /// swallowed. Without a file, values are read from PlayerPrefs with the defaults shown, then
    /// written out by SaveData. boughtShips is not touched here; LoadShopData loads it.
    /// </summary>
    public static void LoadData()
	{
        if (File.Exists(savePath))
        {
            BinaryFormatter bformatter = new BinaryFormatter();


            FileStream file = File.Open(savePath, FileMode.Open);
            try
            {
                SaveData data = (SaveData)bformatter.Deserialize(file);
                data.ApplyData();
            }
            catch
            {
                // An unreadable save keeps the values in memory; the next save replaces it.
            }
            // Reached on both success and failure, because the catch block does not return.
            file.Close();
        }
        else
        {
            // When the key is missing, the Android default ship is selected.
            selectedShipName = PlayerPrefs.GetString("selectedShipName", defaultAndroidShip);

            recievedUpdate2 = Rennotra.Prefs.GetBool("recievedUpdate2", false);

            bestEndOfRunScore = Rennotra.Prefs.GetDouble("bestEndOfRunScore", 0);
            bestFlipsInRun = PlayerPrefs.GetInt("bestFlipsInRun", 0);
            perfectLandingStreak = PlayerPrefs.GetInt("perfectLandingStreak", 0);
            gameCount = PlayerPrefs.GetInt("gameCount", 0);
            missionsSeen = PlayerPrefs.GetInt("missionsSeen", 0);
            flipCount = PlayerPrefs.GetInt("totalFlips", 0);

            startingLevel = PlayerPrefs.GetInt("startingLevel", 0);

            totalScore = Rennotra.Prefs.GetDouble("totalScore", 0);

            secondCurrency = PlayerPrefs.GetInt("secondCurrency", 0);
            totalDistance = Rennotra.Prefs.GetDouble("totalDistance", 0);

            speedLevel = PlayerPrefs.GetInt("speedLevel", 1);
            // The stored key names differ from the field names. Renaming a key would lose values
            // already saved under the old name.
            boostLevel = PlayerPrefs.GetInt("fuelTankLevel", 1);
            earningLevel = PlayerPrefs.GetInt("flipPointLevel", 1);
            offlinePointLevel = PlayerPrefs.GetInt("offlinePointLevel", 1);

            bestDistance = Rennotra.Prefs.GetDouble("bestDistance", 0);
            bestTravelDistance = Rennotra.Prefs.GetDouble("bestTravelDistance", 0);
            tutorialCompleted = Rennotra.Prefs.GetBool("tutorialCompleted", false);

            // Writes the values just read into a save file, so the next LoadData call takes the
            // file branch and skips these PlayerPrefs keys.
            SaveData();
        }
    }

    /// <summary>
    /// True while at least one of the three follows is unrecorded; it becomes false only once all
    /// three flags are set.
    /// </summary>
    public static bool TelbetorFollowAvailable(){
        return !telbetorFbFollow || !telbetorInstagramFollow || !telbetorTwitterFollow;
    }
    public static bool RennotraFollowAvailable()
    {
        return !rennotraFbFollow || !rennotraInstagramFollow || !rennotraTwitterFollow;
    }

    /// <summary>
    /// Each comparison is separate, so one argument can set more than one flag if two fields hold
    /// equal strings. The method calls SaveData even when nothing matched.
    /// </summary>
    public static void SaveSocialFollow(string webLink){
        if(webLink == facebookWebLinkRennotra){
            rennotraFbFollow = true;
        }
        if (webLink == instagramWebLinkRennotra)
        {
            rennotraInstagramFollow = true;
        }
        if (webLink == twitterWebLinkRennotra)
        {
            rennotraTwitterFollow = true;
        }


        if (webLink == facebookWebLink){
            telbetorFbFollow = true;
        }
        if (webLink == instagramWebLink)
        {
            telbetorInstagramFollow = true;
        }
        if (webLink == twitterWebLink)
        {
            telbetorTwitterFollow = true;
        }
        SaveData();
    }

    // Timeout to allow multiple loop to use
	static float Timeout = 8;
	// Function to apply the settings obtained from RemoteSettings to game play
	public static IEnumerator GetRemoteSettings (float startTime)
	{
            //A small amount of time is given to fetech the settings as it runs in parallel
            while (RemoteSettings.GetCount () == 0 && Time.time - startTime < Timeout)
		{
			// Resumes on the next frame. The loop ends as soon as RemoteSettings holds any value
			// or Time.time is 8 seconds past startTime. A startTime taken earlier than the call
			// shortens the wait.
			yield return null;
		}

			// Runs whether or not settings arrived. After a timeout, each lookup returns the
			// fallback passed in, which is the field's current value, so the field stays
			// unchanged.
			maxSecondReward = RemoteSettings.GetInt ("lucky_find_max_gems", maxSecondReward);
			maxDailySecondCurrency = RemoteSettings.GetInt ("lucky_find_daily_gems", maxDailySecondCurrency);
			sinksNeededForDucky = RemoteSettings.GetInt ("ducky_fail_count", sinksNeededForDucky);
			maxUpgradeForAdNotifications = RemoteSettings.GetInt ("free_upgrade_wait_time", maxUpgradeForAdNotifications);
			rateUsLevel = RemoteSettings.GetInt ("rate_us_level", rateUsLevel);
			luckyFindExtraGemsChance = RemoteSettings.GetInt ("lucky_find_extra_gems_chance", luckyFindExtraGemsChance);
			// This also writes a field of another class, SecretMenu, with the same fallback rule.
			SecretMenu.settingsVersion = RemoteSettings.GetInt ("settings_version", SecretMenu.settingsVersion);

			mysteryBoxChance = RemoteSettings.GetInt ("mystery_box_chance", mysteryBoxChance);
			gemsForAd = RemoteSettings.GetInt ("gems_for_ad", gemsForAd);
			gemsForTime = RemoteSettings.GetInt ("gems_for_time", gemsForTime);
			gemsForFollow = RemoteSettings.GetInt ("gems_for_follow", gemsForFollow);
			gemsForAdsDayMax = RemoteSettings.GetInt ("gems_for_ads_day_total", gemsForAdsDayMax);

			// The keys contain hyphens and must match the remote names exactly.
			interstitialGain0to20 = RemoteSettings.GetInt ("interstitial_gain_0-20", interstitialGain0to20);
			intersitialGain20to40 = RemoteSettings.GetInt ("interstitial_gain_20-40", intersitialGain20to40);
			interstitialGain40to60 = RemoteSettings.GetInt ("interstitial_gain_40-60", interstitialGain40to60);
			interstitialGain60to80 = RemoteSettings.GetInt ("interstitial_gain_60-80", interstitialGain60to80);
			interstitialGain80to100 = RemoteSettings.GetInt ("interstitial_gain_80-100", interstitialGain80to100);
			interstitialGain100 = RemoteSettings.GetInt ("interstitial_gain_100", interstitialGain100);
			// interstitialFrequency is filled from the key interstitial_total.
			interstitialFrequency = RemoteSettings.GetInt ("interstitial_total", interstitialFrequency);
			interstitialRewardedReduction = RemoteSettings.GetInt ("interstitial_rewarded_subtraction", interstitialRewardedReduction);

			AdRule_adForGemsPercentage = RemoteSettings.GetFloat ("gameover_offer_a_chance", AdRule_adForGemsPercentage);
			AdRule_removeAdsPercentage = RemoteSettings.GetFloat ("gameover_offer_b_chance", AdRule_removeAdsPercentage);
			AdRule_tryBoatPercentage = RemoteSettings.GetFloat ("gameover_offer_c_chance", AdRule_tryBoatPercentage);
			AdRule_gemsForSocialPercentage = RemoteSettings.GetFloat ("gameover_offer_d_chance", AdRule_gemsForSocialPercentage);
			AdRule_boatsForGemsPercentage = RemoteSettings.GetFloat ("gameover_offer_e_chance", AdRule_boatsForGemsPercentage);

			remove_ads_with_purchase = RemoteSettings.GetBool ("remove_ads_with_purchase", remove_ads_with_purchase);

            freeGemsWaitTime = RemoteSettings.GetFloat("free_gems_wait_hours", freeGemsWaitTime);

			// The keys ending in _android are read on every platform, because nothing here checks
			// the platform.
			interstitialSmallGain = RemoteSettings.GetInt ("interstitial_short_run_android", interstitialSmallGain);
			interstitialBigRaceBonus = RemoteSettings.GetInt ("interstitial_long_run_bonus_android", interstitialBigRaceBonus);
	}

    public static void LoadShopData()
    {
        // The stored list replaces boughtShips as it is. Without a file, or with one that cannot be
        // read, only the default ship is owned.
        if (File.Exists(Application.persistentDataPath + shopSaveString))
        {
            BinaryFormatter bformatter = new BinaryFormatter();


            // The same concatenated path is built separately in LoadShopData and in SaveShopData,
            // so both must keep using shopSaveString.
            FileStream file = File.Open(Application.persistentDataPath + shopSaveString, FileMode.Open);
            try
            {
                ShopData data = (ShopData)bformatter.Deserialize(file);
                boughtShips = data.boughtShips;
            }
            catch
            {
                ClearShips();
            }
            file.Close();
        }
        else
        {
            ClearShips();
        }
    }

    /// <summary>
    /// File.Create overwrites any previous shop file. The list is written as it stands, so callers
    /// update boughtShips first.
    /// </summary>
    public static void SaveShopData()
    {
        BinaryFormatter bformatter = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + shopSaveString);
        ShopData data = new ShopData();

        data.boughtShips = boughtShips;

        bformatter.Serialize(file, data);
        file.Close();
    }

    /// <summary>
    /// Returns null both when the file is missing and when it cannot be read, so callers must
    /// handle null. The file is closed on both paths.
    /// </summary>
    public static CurrentMissions LoadMissionData()
    { // missions
        if (File.Exists(Application.persistentDataPath + missionSaveString))
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + missionSaveString, FileMode.Open);
            CurrentMissions data;
            try
            {
                data = (CurrentMissions)bformatter.Deserialize(file);
            }
            catch
            {
                file.Close();
                return null;
            }
            file.Close();
            return data;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The count of 3 is fixed: The.missionScreen must be set and hold at least three missions, or
    /// the indexing fails. Any existing mission file is overwritten.
    /// </summary>
    public static void SaveMissionData()
    { // missions
        BinaryFormatter bformatter = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + missionSaveString);
        MissionSaveData[] missions = new MissionSaveData[3];
        for (int i = 0; i < 3; i++)
        {
            // Copies four values from each on-screen mission into a serializable record, keeping
            // the mission order.
            missions[i] = new MissionSaveData(The.missionScreen.missions[i].challenge, The.missionScreen.missions[i].challangeCompleteValue, The.missionScreen.missions[i].complete, The.missionScreen.missions[i].reward);
        }
        CurrentMissions data = new CurrentMissions(missions);
        bformatter.Serialize(file, data);
        file.Close();
    }
}

/// <summary>
/// BinaryFormatter stores the type and field names, so renaming this class or its field, or
/// removing [Serializable], stops older shop files from being read. The same applies to the two
/// mission types below.
/// </summary>
[Serializable]
public class ShopData
{
    public List<string> boughtShips;
}

    /// <summary>
    /// Wraps the mission array so it is written as one object; LoadMissionData casts the
    /// deserialized result back to this type.
    /// </summary>
    [Serializable]
    public class CurrentMissions
    {
        public MissionSaveData[] missions;
        public CurrentMissions(MissionSaveData[] missions)
        {
            this.missions = missions;
        }
    }

    /// <summary>
    /// Holds, per mission, the same four values that SaveMissionData passes to the constructor, in
    /// the same order.
    /// </summary>
    [Serializable]
    public class MissionSaveData
    {
        public ChallengeType challenge;
        public double challangeCompleteValue;
        public bool complete;
        public int reward;

        public MissionSaveData(ChallengeType challenge, double challangeCompleteValue, bool complete, int reward)
        {
            this.challenge = challenge;
            this.challangeCompleteValue = challangeCompleteValue;
            this.complete = complete;
            this.reward = reward;
        }
    }
