/*
 * Drives one shop upgrade button of a given UpgradeType: Refresh shows the level's bonus as a
 * percent and its price, greying the button through the animator when Var.totalScore falls short.
 * Buying with score deducts the price and calls AddUpgrade, which raises the matching Var level
 * and refreshes every UpgradeButton in the scene. With a free upgrade flagged, the button shows
 * rewarded-ad graphics and starts an ad instead; a shortfall opens an offer popup sized to the
 * missing score.
 */
using System.Collections.Generic;
using Rennotra.Math;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UpgradeButton : MonoBehaviour
{
    /// <summary>
    /// Set by BuyUpgrade to the button whose rewarded ad was last started.
    /// </summary>
    public static UpgradeButton freeUpgBtn;

    public UpgradeType type;
    public Text levelText;
    public Text priceText;
    public CanvasGroup contentsGroup;
    public Image buttonImage;

    [Header("Graphics")]
    public GameEffect upgradeEffect;
    public Animator iconAnimator;
    public Animator arrowsAnimator;
    public GameObject normalGraphics;
    public GameObject freeAdGraphics;

    Button button;
    Animator anim;
    double price;
    bool hasFreeUpgrade;
    bool hasUpgradeGraphic;
    bool isOpenShop = true;

    void Awake()
    {
        button = GetComponent<Button>();
        anim = GetComponent<Animator>();
    }
    void OnEnable()
    {
        Refresh();
    }
    void Start()
    {
        // && binds before ||: pulses when the button is interactable after a lost race, or
        // whenever a free upgrade is flagged.
        if (button.interactable && Var.lastRaceWasLost || hasFreeUpgrade)
            StartPulsing();
    }

    public void EnableFreeGraphics()
    {
        // hasUpgradeGraphic makes this run once until DisableFreeGraphics clears it.
        if (hasUpgradeGraphic) return;
        hasUpgradeGraphic = true;
        button.interactable = true;
        anim.SetTrigger("Normal");
        hasFreeUpgrade = true;
        normalGraphics.SetActive(false);
        freeAdGraphics.SetActive(true);
        anim.SetBool("Disabled", false);
        StartPulsing();
        contentsGroup.gameObject.SetActive(false);
        Refresh();
    }

    public void DisableFreeGraphics()
    {
        if (normalGraphics.activeSelf) return;
        hasUpgradeGraphic = false;
        normalGraphics.SetActive(true);
        freeAdGraphics.SetActive(false);
        contentsGroup.gameObject.SetActive(true);
        Refresh();
    }

    void StartPulsing()
    {
        anim.SetFloat("PulsingAmount", 1);
        if (type == UpgradeType.Earnings)
            anim.Play("Normal", 0, 0.5f);
    }

    public int GetLevel()
    {
        switch (type)
        {
            case UpgradeType.FuelCapacity:
                return Var.boostLevel;
            case UpgradeType.FlipBoost:
                return Var.boostLevel;
            case UpgradeType.Earnings:
                return Var.earningLevel;
            case UpgradeType.OfflineEarnings:
                return Var.offlinePointLevel;
        }
        // Types outside the four cases count as level 1.
        return 1;
    }

    public void Refresh()
    {
        price = Var.GetUpgradePrice(GetLevel());
        var multiplier = 1f;
        // FlipBoost shows 0.9 + 0.1 × level, so level 3 reads 120%; Earnings uses
        // Var.GetEarningsMultiplier, and other types keep 1, shown as 100%.
        switch (type)
        {
            case UpgradeType.FlipBoost:
                multiplier = 0.9f + 0.1f * GetLevel();
                break;

            case UpgradeType.Earnings:
                multiplier = Var.GetEarningsMultiplier(GetLevel());
                break;
        }
        levelText.text = Math.GetNumberWithSuffix((multiplier * 100), 1, false) + "%";
        priceText.text = Math.GetNumberWithSuffix(price, 2, false, Var.suffixSize, true);

        iconAnimator.SetBool("Active", true);
        // The button stays interactable when score is short; only the Disabled animator flag greys
        // it, so a press still reaches the offer popup in BuyUpgrade.
        button.interactable = true;
        anim.SetBool("Disabled", Var.totalScore < price);
        anim.SetTrigger("Normal");
        arrowsAnimator.enabled = false;
        LeanTween.delayedCall(0.1f, () => arrowsAnimator.enabled = true);
    }

    public void Update()
    {
        // While a free upgrade is flagged, the ad graphics show only when a rewarded ad is ready.
        if (hasFreeUpgrade)
        {
            var adAvailable = Heyzap.HZIncentivizedAd.IsAvailable();
            normalGraphics.SetActive(!adAvailable);
            freeAdGraphics.SetActive(adAvailable);
        }

    }

    public void BuyUpgrade()
    {
        StartCoroutine(The.guiControl.TempDisableInteractivity(0.25f));

        // The free path needs a ready ad and a connection; hasFreeUpgrade is cleared before the ad
        // is shown, and the level is not raised here.
        if (hasFreeUpgrade)
        {
            if (!Heyzap.HZIncentivizedAd.IsAvailable()) return;
            if (!The.guiControl.CheckInternetConnection())
            {
                The.purchaser.ShowError("Could not connect");
                return;
            }
            hasFreeUpgrade = false;
            freeUpgBtn = this;
            Ads.ShowRewardedAd(adType.freeUpgrade);
        }
        else
        {
            if (Var.totalScore >= price)
            {
                Var.totalScore -= price;

                AddUpgrade();
            }
            else
            {
                if (isOpenShop)
                {
                    The.guiControl.offerPopup.Open(true);
                    SetupCoinsForGemOffer();
                }
            }
        }

        The.guiControl.Refresh();
    }

    /// <summary>
    /// coinAmount is the shortfall divided by coins per jump, rounded up, and the other amount is
    /// that count times coins per jump, truncated. For example price 1000, score 750 and 30 per
    /// jump give 250 / 30 = 8.33, so 9 and 270.
    /// </summary>
    void SetupCoinsForGemOffer()
    {
        var shortBy = price - Var.totalScore;
        var coinsPerJump = Var.GetEarningsMultiplier(Var.earningLevel) * Var.coinsConversionFactor;
        var coinAmount = (int)Mathf.Ceil((float)shortBy / coinsPerJump);
        var gemAmount = (int)(coinAmount * coinsPerJump);
        The.guiControl.offerPopup.Setup(RewardType.coins, gemAmount, coinAmount, string.Empty);
    }

    //regardless of free upgrade button pressed or upgarade with points
    public void AddUpgrade(bool fromAd = false)
    {
        // Stops the pulse, then raises the level for this type; only Earnings and FlipBoost send
        // analytics, with the event name chosen by fromAd.
        anim.SetFloat("PulsingAmount", 0);
        switch (type)
        {
            case UpgradeType.Earnings:
                Audio.PlayClip(The.sound.upgradeSounds[0]);
                Var.earningLevel++;
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,"Coin Value Upgraded", Var.earningLevel);
                if (fromAd) Analytics.CustomEvent("upgradeAd_complete", new Dictionary<string, object> { { "type", "coin value" }, { "level", Var.earningLevel } });
                else Analytics.CustomEvent("upgrade_purchased", new Dictionary<string, object> { { "type", "coin value" }, { "level", Var.earningLevel } });
                break;
            case UpgradeType.FuelCapacity:
                Audio.PlayClip(The.sound.upgradeSounds[0]);
                Var.boostLevel++;
                break;
            case UpgradeType.FlipBoost:
                Audio.PlayClip(The.sound.upgradeSounds[0]);
                Var.boostLevel++;
                Var.timesUpgradedInLevel = Mathf.Min(Var.timesUpgradedInLevel + 1, 5);
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,"Flip Boost Upgraded", Var.boostLevel);
                if (fromAd) Analytics.CustomEvent("upgradeAd_complete", new Dictionary<string, object> { { "type", "flip boost" }, { "level", Var.boostLevel } });
                else Analytics.CustomEvent("upgrade_purchased", new Dictionary<string, object> { { "type", "flip boost" }, { "level", Var.boostLevel } });
                break;
            case UpgradeType.OfflineEarnings:
                Audio.PlayClip(The.sound.upgradeSounds[0]);
                Var.offlinePointLevel++;
                break;
        }
        Vibration.Impact();
        // Buttons with a free upgrade flagged are skipped in this pass; the loop below refreshes
        // them all.
        foreach (var upg in FindObjectsOfType<UpgradeButton>())
        {
            if (upg.hasFreeUpgrade) continue;
            upg.Refresh();
        }

        {
            The.guiControl.primaryCurrencyText.text = Math.GetNumberWithSuffix(Var.totalScore, 2, false, Var.suffixSize);
            // Spawned under the GUI root, moved to the level text, then reparented to this button;
            // the random name suffix keeps clone names distinct.
            var effect = Instantiate(upgradeEffect, The.guiControl.transform);
            effect.name += Random.value;
            effect.transform.position = this.levelText.transform.position;
            effect.transform.parent = this.transform;
            effect.gameObject.SetActive(true);
            DisableFreeGraphics();
            foreach (var upg in FindObjectsOfType<UpgradeButton>())
            {
                upg.Refresh();
            }
        }

    }
}
