using UnityEngine;
using Heyzap;

/// <summary>
/// The game's side of the ad SDK: starts it with its listeners, shows rewarded ads and gives what a
/// watched one stands for, and lets the game over that waited for an interstitial go on once it closes.
/// </summary>
public static class Ads
{
	public const string HeyzapPublisherId = "HEYZAP_PUBLISHER_ID";
	/// <summary> Key of the attribution SDK that the purchases are reported to. </summary>
	public const string TenjinApiKey = "TENJIN_API_KEY";

	/// <summary>
	/// Set by GuiControl.ShowGameOver while an interstitial plays. When the ad closes, the game over that
	/// waited for it is shown; if the ad never reports back, GuiControl shows it after 3 seconds.
	/// </summary>
	public static bool waititngForAd = false;

	/// <summary> What the rewarded ad on screen stands for; rewardPending while it still has to pay. </summary>
	static adType rewardType;
	static bool rewardPending;

	/// <summary>
	/// Starts the SDK (after the consent was passed to it), sets the listeners and fetches the ads. The
	/// interstitial is only fetched while ads are not removed; rewarded ads stay either way.
	/// </summary>
	public static void StartAds()
	{
		Debug.Log("Ads: starting, consent " + Var.telbetorGdprOptIn);
		HeyzapAds.Start(HeyzapPublisherId, HeyzapAds.FLAG_NO_OPTIONS);
		SetListeners();
		HZIncentivizedAd.Fetch();
		if (Var.adsEnabled)
			HZInterstitialAd.Fetch();
	}

	/// <summary>
	/// Shows a rewarded ad for the given reward. A loaded ad that is watched to the end gives the reward;
	/// an ad that isn't loaded, fails or is left early gives nothing and gives the screen back. Either
	/// answer comes on a later frame, after the caller has locked the screen.
	/// </summary>
	public static void ShowRewardedAd(adType type)
	{
		SetListeners();
		rewardType = type;
		if (!HZIncentivizedAd.IsAvailable() || Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("Ads: no rewarded ad ready for " + type);
			rewardPending = false;
			HZIncentivizedAd.Fetch();
			LeanTween.delayedCall(0f, RewardedAdFailed).setUseEstimatedTime(true);
			return;
		}
		Debug.Log("Ads: rewarded ad for " + type);
		rewardPending = true;
		HZIncentivizedAd.Show();
	}

	static void SetListeners()
	{
		HZIncentivizedAd.SetDisplayListener(OnRewardedAdEvent);
		HZInterstitialAd.SetDisplayListener(OnInterstitialEvent);
	}

	static void OnRewardedAdEvent(string state, string tag)
	{
		switch (state)
		{
			case "incentivized_result_complete":
				GiveReward();
				break;
			case "incentivized_result_incomplete":
			case "failed":
				RewardedAdFailed();
				break;
			case "hide":
				// A closed ad without a result gives the screen back too; then the next ad is loaded.
				if (rewardPending)
					RewardedAdFailed();
				HZIncentivizedAd.Fetch();
				break;
		}
	}

	static void GiveReward()
	{
		if (!rewardPending)
			return;
		rewardPending = false;
		Debug.Log("Ads: reward for " + rewardType);
		// A watched rewarded ad takes its share off the count toward the next interstitial.
		Var.interstitialCount = Mathf.Max(0, Var.interstitialCount - Var.interstitialRewardedReduction);
		switch (rewardType)
		{
			case adType.doublePoints:
				The.guiControl.DoDoublePoints();
				break;
			case adType.revive:
				The.guiControl.DoRevive();
				break;
			case adType.tryBoat:
				The.shopMenu.TryBoatSelected();
				break;
			case adType.gemsForAd:
				The.guiControl.GemsForAdsCallback();
				break;
			case adType.freeUpgrade:
				Var.upgradeForAdUsed = true;
				if (UpgradeButton.freeUpgBtn != null)
				{
					UpgradeButton.freeUpgBtn.AddUpgrade(true);
					UpgradeButton.freeUpgBtn = null;
				}
				Var.SaveData();
				break;
			case adType.luckyDouble:
				The.luckyFindScreen.CollectDoubleConfirmed();
				break;
			case adType.offlineDouble:
				The.offlineBonus.AddDoublePoints();
				break;
		}
	}

	static void RewardedAdFailed()
	{
		rewardPending = false;
		Debug.Log("Ads: rewarded ad not completed, no reward");
		if (The.guiControl != null)
			The.guiControl.EnableInteractivity();
		// The lucky find waits for its double; without it the plain Collect is given back.
		if (rewardType == adType.luckyDouble && The.luckyFindScreen != null)
			The.luckyFindScreen.collecting = false;
	}

	static void OnInterstitialEvent(string state, string tag)
	{
		switch (state)
		{
			case "hide":
			case "failed":
				if (Var.adsEnabled)
					HZInterstitialAd.Fetch();
				if (waititngForAd)
				{
					waititngForAd = false;
					// The game over already counted this run toward the interstitial, so it is shown
					// without asking for another.
					if (The.guiControl != null && The.gameLogic != null)
						The.guiControl.ShowGameOver(The.gameLogic.gameOverType, false);
				}
				break;
		}
	}
}
