/*
 * Reward screen for a lucky find. Opening it picks a reward, which is either a scripted early
 * reward, gems within a daily cap, or coins. Collect plays a particle and counter animation,
 * credits the currency in Var, then closes the screen and moves on to game over. CollectDouble
 * shows a rewarded ad, and CollectDoubleConfirmed doubles the reward and collects it. The
 * collecting flag keeps these paths from overlapping.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Rennotra.Math;

public class LuckyFindScreen : MenuScreen {

	public Text valueText;
	public Text doubleValueText;
	public Image[] currencyIcons;
	public CanvasGroup boxLayer;
	public GameObject doubleBtn;
	public Transform currencyHolder;

	[Header("Rewards")]
	[Reorderable]
	public LuckyFindReward[] startingRewards;
	private RewardType rewardType;

	public float minCoinReward = 50;
	public float maxCoinReward = 200;

	internal bool collecting;
	private bool openingBox;

	private int reward = 10;

	public override void Awake () {
		base.Awake ();
		The.luckyFindScreen = this;
	}

	public void CloseButton () {
		Close (true);
	}

	public override void Start () {
		base.Start();
	
	}

	public override void Open (bool useAnimation = true, bool setPreviousMenu = true) {
		// Each Open rewrites fixed label texts on named children. Those paths must exist under
		// this screen, or Find returns null and GetComponent throws.
		transform.Find ("Title").GetComponent<Text> ().text = "幸运的发现!";
		transform.Find("FullscreenBox/TutText").GetComponent<Text>().text = "点击打开";
		transform.Find("Contents/CollectButtons/Reset/Text").GetComponent<Text>().text = "确    定";
		transform.Find("Contents/CollectButtons/Double/IconAd/Watch").GetComponent<Text>().text = "<size=80>观看</size>";
		transform.Find ("Contents/CollectButtons/Double/BottomTexts/Text").GetComponent<Text> ().text = "获得";

		boxLayer.alpha = 1;
		boxLayer.gameObject.SetActive (true);
		base.Open (useAnimation, setPreviousMenu);
		doubleBtn.SetActive (true);
		The.guiControl.UnhideCurrency ();
		The.guiControl.RefreshCurrency ();


		// A reward is chosen on every Open. Reopening rerolls it, and a gem reward adds to the
		// daily tally again.
		SetReward ();

		// The currency was refreshed above and is hidden again here. OpeningBoxCoroutine unhides
		// it 1.5 s after the box is opened.
		The.guiControl.HideProgressBar ();
		The.guiControl.HideCurrency();
	}

	public override void Close (bool useAnimation = true) {
		base.Close (useAnimation);
	}

	void SetReward () {

		// luckyFindCountTotal is used as a 1-based index and must be at least 1 here. Counts from
		// 1 up to Length take the scripted startingRewards in order.
		if (Var.luckyFindCountTotal <= startingRewards.Length) {
			rewardType = startingRewards [Var.luckyFindCountTotal - 1].type;
			reward = startingRewards [Var.luckyFindCountTotal - 1].amount;
		} else if (Var.secondCurrencyRecievedDaily + Var.minSecondReward < Var.maxDailySecondCurrency && Random.value > .5f) {
			// This branch is reached when more than minSecondReward of the daily gem allowance
			// remains and a 50% roll passes.
			rewardType = RewardType.secondCurrency;
			// The roll is rounded to tens and capped by what remains for the day. For example, 37
			// becomes 40, but with only 30 left, 30 is given.
			reward = (int)Mathf.Min (Var.maxDailySecondCurrency - Var.secondCurrencyRecievedDaily, Mathf.Round (Random.Range (Var.minSecondReward, Var.maxSecondReward) / 10f) * 10);

			Analytics.CustomEvent ("doubleUp_shown", new Dictionary<string, object> {
				{ "currency", "gems" }
			});

		} else if (Var.secondCurrencyRecievedDaily + Var.minSecondReward > Var.maxDailySecondCurrency && Random.value * 100f < Var.luckyFindExtraGemsChance) {
			// This branch applies only once the allowance can't fit a minimum reward. If the total
			// exactly equals the daily maximum, neither gem branch applies and coins are given.
			rewardType = RewardType.secondCurrency;
			// The int roll is 5 to 10, and the cast truncates the fifth. A roll of 8 gives 1.6,
			// which becomes 1, so 5 gems; only a roll of 10 gives 10.
			reward = (int)(Mathf.Round (UnityEngine.Random.Range (5, 11)) / 5f) * 5;

			Analytics.CustomEvent ("doubleUp_shown", new Dictionary<string, object> {
				{ "currency", "gems" }
			});

		} else {
			rewardType = RewardType.coins;
			// The coin amount is truncated to tens after the multiplier. For example, 123.4 × 2 =
			// 246.8, which becomes 24.68, then 24, then 240.
			reward = (int)(UnityEngine.Random.Range (minCoinReward, maxCoinReward) * Var.GetEarningsMultiplier (Var.earningLevel) / 10f) * 10;

			Analytics.CustomEvent ("doubleUp_shown", new Dictionary<string, object> {
				{ "currency", "coins" }
			});

		}

		if (rewardType == RewardType.secondCurrency) {
			SetIcons (false);
			// The daily gem tally grows when the reward is offered, not when it is collected, and
			// by the undoubled amount.
			Var.secondCurrencyRecievedDaily += reward;
		} else {
			SetIcons (true);
		}

        valueText.text = ((double)reward).GetNumberWithSuffix(1, false, Var.suffixSize) ;
		doubleValueText.text = "GET " + (reward*2d).GetNumberWithSuffix(1, false, Var.suffixSize) ;
	}

	void SetIcons (bool isCoins) {
		foreach (Image icon in currencyIcons) {
			if (isCoins) {
				icon.sprite = The.guiControl.activeCoinSprite;
			} else {
				icon.sprite = The.guiControl.activeGemSprite;
			}
		}
	}

	public void Collect () {
		if (collecting) {
			return;
		}
		collecting = true;
		if (rewardType == RewardType.coins) {
			// The counter starts from totalScore minus score. That argument is evaluated before
			// totalScore is raised on the next line.
			StartCoroutine (CoinFlyEffect (currencyHolder.position, The.guiControl.currencyParticle, (int)(Var.totalScore - Var.score), reward, The.guiControl.primaryCurrencyText, The.guiControl.primaryCurencyImage.transform, CurrencyType.Primary));
			Var.totalScore += reward;
		} else {
			StartCoroutine (CoinFlyEffect (currencyHolder.position, The.guiControl.currencyParticle, Var.secondCurrency, reward, The.guiControl.secondaryCurrencyText, The.guiControl.SecondaryCurrencyImage.transform, CurrencyType.Secondary));
			Var.secondCurrency += reward;
		}
	}

	public void CollectDouble () {
		if (collecting) {
			return;
		}
		// Collecting is set before the ad so the plain collect button can't run meanwhile;
		// CollectDoubleConfirmed clears it, or Ads when the ad fails.
		collecting = true;
		Ads.ShowRewardedAd (adType.luckyDouble);
	}

	public void CollectDoubleConfirmed () {
		// Doubling happens after the ad, so the value label is refreshed to show the doubled
		// amount.
		reward *= 2;
        valueText.text = ((double)reward).GetNumberWithSuffix(1, false, Var.suffixSize) ;

		if (rewardType == RewardType.coins) {
			Analytics.CustomEvent ("doubleUp_complete", new Dictionary<string, object> {
				{ "currency", "coins" }
			});
		} else {
			Analytics.CustomEvent ("doubleUp_complete", new Dictionary<string, object> {
				{ "currency", "gems" }
			});
		}

		// CollectDouble set collecting, so it must be cleared here or Collect would return at
		// once.
		collecting = false;

		Collect ();

	}

	public IEnumerator CoinFlyEffect (Vector3 origin, CurrencyParticle particle, double current, double toAdd, Text currencyText, Transform target, CurrencyType type) {
		Audio.PlayClip (The.sound.coinExplosion);

		// At most 20 particles are spawned whatever the amount. A reward of 5 spawns 5.
		for (int j = 0; j < System.Math.Min (toAdd, 20); j++) {
			CurrencyParticle c = The.guiControl.CreateCurrencyParticle (origin, target, type);
			// The int Range gives a speed of 7 to 13. z is then forced negative and tripled, and y
			// gains 0 to 14.
			c.velocity = Random.insideUnitSphere.normalized * Random.Range (7, 14);
			c.velocity.z = -Mathf.Abs (c.velocity.z);
			c.velocity.z *= 3;
			c.velocity.y += UnityEngine.Random.Range (0, 15);
		}

		// Realtime waits and unscaledDeltaTime keep the animation running even when Time.timeScale
		// is 0.
		yield return new WaitForSecondsRealtime (1);
		float t = 0;
		double add = current;

		while (t < 1) {

			// t passes 1 after about 0.5 s. Lerp clamps the overshoot, so the text ends on current
			// + toAdd.
			t += Time.unscaledDeltaTime / .5f ;

			add = System.Math.Round (Mathf.Lerp ((float)current, (float)(toAdd + current), t));

			currencyText.text = add.GetNumberWithSuffix(2, false, Var.suffixSize) ;

			yield return null;
		}
		yield return new WaitForSecondsRealtime (.25f);
		// Closing happens without animation, then hands on to the game-over flow with the stored
		// game-over type.
		Close (false);
		The.guiControl.GameOver(The.gameLogic.gameOverType, 0);
	}

	public void OpenBox () {
		// openingBox stops repeated taps from retriggering the animation and the coroutine.
		if (openingBox) {
			return;
		}
		openingBox = true;
		anim.SetTrigger ("OpenBox");

		StartCoroutine (OpeningBoxCoroutine ());
	}

	IEnumerator OpeningBoxCoroutine () {
		yield return new WaitForSecondsRealtime (1.5f);
		The.guiControl.UnhideCurrency ();
	}

}

/// <summary>
/// One scripted reward. The entries in startingRewards are used in order for the first lucky finds.
/// </summary>
[System.Serializable]
public class LuckyFindReward {
	public RewardType type = RewardType.secondCurrency;
	public int amount = 20;
}
