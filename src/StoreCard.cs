/*
 * Drives one store offer card. Refresh reads the assigned offer data and rebuilds the card from
 * it: reward texts, currency piles, background, the layout for its Design, the visible purchase
 * button and a 3D preview of any boat skin in the offer. Update fades that preview's materials in
 * step with the store menu's canvas alpha. LateUpdate gates timed free offers and starts a
 * countdown coroutine that refreshes the card when the wait ends. Click sends a press, by
 * ButtonType, to a real-money purchase, a free claim, an ad or a purchase with the second
 * currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreCard : MonoBehaviour
{
    /// <summary>
    /// Chooses the card's size and where the rewards, boat preview and buy button sit; each value
    /// has its own branch in Refresh.
    /// </summary>
    public enum Design
    {
        Small,
        Medium,
        Wide
    }

    /// <summary>
    /// Matched against the store menu's cardBackgrounds to choose the background and border
    /// sprites. The first matching entry wins, and with no match the sprites stay as they are.
    /// </summary>
    public CardColorType colorType;
    /// <summary>
    /// Index into coinPiles or gemPiles when only one currency is rewarded, so it must stay below
    /// the length of whichever array is used.
    /// </summary>
    public int level = 0;
    /// <summary>
    /// Turns on the small popular badge for Small cards and the big one for Medium and Wide cards.
    /// </summary>
    public bool isPopular;
    public RectTransform rect;

    /// <summary>
    /// Mesh renderers of the spawned boat preview. Update fades their materials, and Refresh
    /// destroys their material copies before replacing the boat.
    /// </summary>
    private readonly List<MeshRenderer> rends = new();

    [Header("Design")]
    public Design design;

    /// <summary>
    /// Placement targets: SetRectHolder moves buttonHolder onto one of these, depending on design.
    /// </summary>
    public RectTransform underButtonRect;
    public RectTransform insideButtonRect;
    public RectTransform rewardRect;
    public HorizontalLayoutGroup rewardHorLayoutGroup;
    public HorizontalLayoutGroup rewardTextHorLayoutGroup;

    [Header("Buy Button")]
    public ButtonType buttonType;

    public RectTransform buttonHolder;
    /// <summary>
    /// Its interactable state is set alongside the visible button in the ad, gem and timed free
    /// paths.
    /// </summary>
    public Button invisibleBuyButton;
    public Button normalBuyButton;
    public Button watchAdButton;
    public Button buyWithGemsButton;
    public Button tryNowButton;
    public Button freeButton;
    public Image gemIconImage;

    [Header("Info")]
    public Text boatNameText;
    public Text gemsRewardText;
    public GameObject gemsRewardHolder;
    public GameObject rewardSeperator;
    public GameObject rewardBoatSeperator;
    public Text coinsRewardText;
    public GameObject coinsRewardHolder;
    public PowerDescription powerDescription;
    public GameObject exclamationCircle;
    public GameObject timerHolder;
    public Text timerText;

    [Header("Graphics")]
    public Transform boatGraphics;

    public Transform boatHolder;
    public RectTransform boatContents;
    public Text gemsPriceText;
    public Text priceText;
    public Image backgroundImage;
    public Image borderImage;
    public GameObject removeAdsGraphics;
    public GameObject[] coinPiles;
    public GameObject[] gemPiles;
    public GameObject gemsAndCoinsPile;
    public GameObject popularGraphics;
    public GameObject bigPopularGraphics;

    /// <summary>
    /// The offer being shown; Refresh returns early while it is null.
    /// </summary>
    internal OfferData data;
    /// <summary>
    /// Boat preview instance created by Refresh and destroyed on the next Refresh.
    /// </summary>
    private Transform spawnedBoat;

    /// <summary>
    /// Static, so it is shared by all cards: set to this card's buttonHolder just before a free or
    /// ad reward is granted.
    /// </summary>
    public static Transform currentOffer;

    public enum ButtonType
    {
        Normal,
        Free,
        WatchAd,
        BuyWithGems,
    }

    /// <summary>
    /// Handle of the running countdown, kept so that LateUpdate starts only one and Click can stop
    /// it.
    /// </summary>
    private Coroutine timerCoroutine;

    /// <summary>
    /// Mesh renderers ignore a CanvasGroup's alpha, so each frame the menu's alpha is copied into
    /// every preview material's _Visibility property to fade the boat with the rest of the store.
    /// </summary>
    private void Update()
    {
        var alpha = The.guiControl.storeMenu.canvasGroup.alpha;
        foreach (var rend in rends)
        {
            foreach (var material in rend.materials)
            {
                material.SetFloat("_Visibility", alpha);
            }
        }
    }

    /// <summary>
    /// Every optional element is first hidden and then turned back on from the offer's coins, gems
    /// and skin. Calling it again after data changes therefore leaves nothing over from the
    /// previous offer.
    /// </summary>
    public void Refresh()
    {
        if (data == null)
        {
            return;
        }

        // The copies that materials made for the old boat's renderers go with that boat.
        foreach (var rend in rends)
        {
            foreach (var material in rend.materials)
            {
                Destroy(material);
            }
        }
        rends.Clear();
        gemsRewardHolder.gameObject.SetActive(false);
        rewardSeperator.SetActive(false);
        rewardBoatSeperator.SetActive(false);
        coinsRewardHolder.gameObject.SetActive(false);

        boatNameText.gameObject.SetActive(false);
        timerHolder.SetActive(false);
        exclamationCircle.gameObject.SetActive(false);
        foreach (var coinPile in coinPiles)
        {
            coinPile.SetActive(false);
        }

        foreach (var gemPile in gemPiles)
        {
            gemPile.SetActive(false);
        }

        gemsAndCoinsPile.SetActive(false);

        var symbol = string.Empty;

        // Free and ad rewards read as gains, e.g. 50 coins shows "+50"; bought amounts show the
        // bare number.
        if (buttonType == ButtonType.Free || buttonType == ButtonType.WatchAd)
        {
            symbol = "+";
        }

        if (data.coins > 0 && coinsRewardText && coinsRewardHolder)
        {
            coinsRewardHolder.gameObject.SetActive(true);
            coinsRewardText.text = symbol + data.coins;
        }

        if (data.gems > 0 && gemsRewardText && gemsRewardHolder)
        {
            gemsRewardHolder.gameObject.SetActive(true);
            gemsRewardText.text = symbol + data.gems;
        }

        if (data.skin != null)
        {
            boatNameText.text = data.skin.shipTitle.ToUpper();
            boatNameText.gameObject.SetActive(true);
            // The boat separator sits between the boat name and the currency rewards, so it
            // appears only when both are present.
            if (data.coins > 0 || data.gems > 0)
            {
                rewardBoatSeperator.SetActive(true);
            }
        }

        // With both currencies, one combined pile replaces the per-level piles.
        if (data.gems > 0 && data.coins > 0)
        {
            if (rewardSeperator)
            {
                rewardSeperator.SetActive(true);
            }

            if (gemsAndCoinsPile)
            {
                gemsAndCoinsPile.gameObject.SetActive(true);
            }
        }
        else
        {
            // With a single currency, level picks the pile, e.g. level 2 shows coinPiles[2].
            if (data.coins > 0 && coinPiles is { Length: > 0 })
            {
                coinPiles[level].SetActive(true);
            }

            if (data.gems > 0 && gemPiles is { Length: > 0 })
            {
                gemPiles[level].SetActive(true);
            }
        }

        removeAdsGraphics.SetActive(false);

        foreach (var r in The.guiControl.storeMenu.cardBackgrounds)
        {
            if (r.color == colorType)
            {
                backgroundImage.sprite = r.backgroundSprite;
                borderImage.sprite = r.borderSprite;

                break;
            }
        }

        popularGraphics.SetActive(false);
        bigPopularGraphics.SetActive(false);
        // Each design sets the card size, the reward area's insets and alignment, and the
        // preview's offset and scale. It also moves the shared button holder to the under-card or
        // inside-card target.
        switch (design)
        {
            case Design.Medium:
            {
                if (isPopular)
                {
                    bigPopularGraphics.SetActive(true);
                }

                rect.sizeDelta = new Vector2(x: 474, y: 303);
                rewardRect.offsetMin = Vector2.zero;
                rewardRect.offsetMax = new Vector2(x: 0, y: -68);
                rewardHorLayoutGroup.childAlignment = TextAnchor.LowerLeft;

                boatContents.anchoredPosition = new Vector2(x: 0, y: -15);
                boatContents.localScale = Vector3.one * 0.8f;

                SetRectHolder(sourceRect: buttonHolder, targetRect: underButtonRect);
                break;
            }
            case Design.Wide:
            {
                if (isPopular)
                {
                    bigPopularGraphics.SetActive(true);
                }

                rect.sizeDelta = new Vector2(x: 722, y: 321);
                rewardRect.offsetMin = new Vector2(x: 34, y: 0);
                rewardRect.offsetMax = new Vector2(x: -261, y: -26);
                rewardHorLayoutGroup.childAlignment = TextAnchor.LowerLeft;

                boatContents.anchoredPosition = Vector2.zero;
                boatContents.localScale = Vector3.one;

                SetRectHolder(sourceRect: buttonHolder, targetRect: insideButtonRect);
                break;
            }
            case Design.Small:
            {
                if (isPopular)
                {
                    popularGraphics.SetActive(true);
                }

                rect.sizeDelta = new Vector2(x: 226, y: 303);
                rewardRect.offsetMin = Vector2.zero;
                rewardRect.offsetMax = new Vector2(x: 0, y: -46);
                rewardHorLayoutGroup.childAlignment = TextAnchor.LowerCenter;
                rewardTextHorLayoutGroup.padding.right = 35;

                boatContents.anchoredPosition = Vector2.zero;
                boatContents.localScale = Vector3.one;

                SetRectHolder(sourceRect: buttonHolder, targetRect: underButtonRect);
                break;
            }
        }

        // The four switchable buttons are hidden first so only the one for buttonType ends up
        // visible; tryNowButton and invisibleBuyButton are handled apart from these.
        normalBuyButton.gameObject.SetActive(false);
        watchAdButton.gameObject.SetActive(false);
        buyWithGemsButton.gameObject.SetActive(false);
        freeButton.gameObject.SetActive(false);
        switch (buttonType)
        {
            case ButtonType.Normal:
            {
                normalBuyButton.gameObject.SetActive(true);
                priceText.text = GetPriceText();

                break;
            }
            case ButtonType.Free:
            {
                freeButton.gameObject.SetActive(true);

                break;
            }
            case ButtonType.WatchAd:
            {
                watchAdButton.gameObject.SetActive(true);
                watchAdButton.interactable = true;
                invisibleBuyButton.interactable = watchAdButton.interactable;

                break;
            }
            case ButtonType.BuyWithGems:
            {
                buyWithGemsButton.gameObject.SetActive(true);
                // Green when the held second currency covers the skin price, blue otherwise; Click
                // repeats the same comparison to choose between buying and offering more currency.
                if (Var.secondCurrency >= data.skin.price)
                {
                    buyWithGemsButton.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
                    var spriteState = buyWithGemsButton.spriteState;
                    spriteState.pressedSprite = The.resources.sprites.buttonGreenPressed;
                    buyWithGemsButton.spriteState = spriteState;
                }
                else
                {
                    buyWithGemsButton.GetComponent<Image>().sprite = The.resources.sprites.buttonBlue;
                    var spriteState = buyWithGemsButton.spriteState;
                    spriteState.pressedSprite = The.resources.sprites.buttonBluePressed;
                    buyWithGemsButton.spriteState = spriteState;
                }

                gemsPriceText.text = GetPriceText();
                if (data.skin)
                {
                    buyWithGemsButton.interactable = true;
                    invisibleBuyButton.interactable = true;
                    gemIconImage.sprite = The.guiControl.activeGemSprite;
                }

                break;
            }
        }

        boatGraphics.gameObject.SetActive(false);
        // The previous preview is removed even when the new offer has no skin, so a card never
        // keeps a stale boat.
        if (spawnedBoat != null)
        {
            Destroy(spawnedBoat.gameObject);
        }

        // The preview area's parent is shown only when there is a skin to preview.
        boatHolder.parent.gameObject.SetActive(data.skin != null);

        // Try now is offered unless this skin is the one the player already uses, compared by
        // object name.
        tryNowButton.gameObject.SetActive(!data.skin || data.skin && data.skin.name != The.player.currentSkin.name);
        powerDescription.gameObject.SetActive(false);
        if (data.skin != null)
        {
            boatGraphics.gameObject.SetActive(true);

            // Copies the skin's whole object under boatHolder, then places it at the skin's
            // uiOffset with unit scale and no rotation.
            spawnedBoat = Instantiate(data.skin, boatHolder).transform;
            spawnedBoat.localPosition = data.skin.uiOffset;
            spawnedBoat.localScale = Vector3.one;
            spawnedBoat.localRotation = Quaternion.identity;

            foreach (var rend in spawnedBoat.GetComponentsInChildren<MeshRenderer>())
            {
                this.rends.Add(rend);

                // Layer 5 is Unity's built-in UI layer.
                rend.gameObject.layer = 5;

                // Reading materials gives this renderer its own copies, so the shader swap and
                // render queue change only the preview and not the prefab's shared materials.
                // These are the copies Refresh later destroys. Queue 3100 draws after Unity's
                // transparent queue of 3000.
                foreach (var mat in rend.materials)
                {
                    mat.shader = The.resources.shaders.standardOpaque;
                    mat.SetFloat("_Curve", 0);
                    mat.renderQueue = 3100;
                }
            }

            // Only the first power is described, and only when it exists and its type is not None.
            if (data.skin.powers != null && data.skin.powers.Count > 0 && data.skin.powers[0].type != BoatPower.Type.None)
            {
                powerDescription.gameObject.SetActive(true);
                powerDescription.SetPower(data.skin.powers[0]);
            }
        }
    }

    /// <summary>
    /// For timed offers, compares the store menu's TimedGemsWaitTimeHours with
    /// data.offerWaitTimeHours each frame. With a wait of 4, a value of 5 unlocks the claim, while
    /// 4 or 3 keep it locked and show the countdown.
    /// </summary>
    private void LateUpdate()
    {
        if (data.timedOffer)
        {
            if (The.guiControl.storeMenu.TimedGemsWaitTimeHours() > data.offerWaitTimeHours)
            {
                exclamationCircle.SetActive(true);
                timerHolder.SetActive(false);

                freeButton.interactable = true;
                invisibleBuyButton.interactable = true;
            }
            else
            {
                timerHolder.SetActive(true);

                freeButton.interactable = false;
                invisibleBuyButton.interactable = false;

                // The null check keeps a single countdown running instead of starting a new one
                // every frame.
                if (timerCoroutine == null)
                {
                    timerCoroutine = StartCoroutine(TimerCoroutine());
                }
            }
        }
    }

    private void OnDisable()
    {
        // Disabling the card stops the countdown, so LateUpdate starts it again once enabled.
        timerCoroutine = null;
    }

    /// <summary>
    /// Normal offers get the purchaser's price, with a fixed fallback label when that price is null
    /// or blank. Free offers get a fixed label and ads get nothing. Gem purchases get the skin's
    /// price, or "???" without a skin.
    /// </summary>
    private string GetPriceText()
    {
        switch (buttonType)
        {
            case ButtonType.Normal:
            {
                var p = The.purchaser.GetPrice(data.purchaseIdAndroid);
                if (p == null || p.Trim() == string.Empty)
                {
                    p = "购买";
                }

                return p;
            }
            case ButtonType.Free:
            {
                return "领取";
            }
            case ButtonType.WatchAd:
                return string.Empty;
            case ButtonType.BuyWithGems:
            {
                return data.skin != null ? data.skin.price.ToString() : "???";
            }
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Puts sourceRect in targetRect's place by moving it under the same parent. Anchors are copied
    /// before offsets because offsets are measured from the anchors, and the anchored position,
    /// including z, is copied last.
    /// </summary>
    private void SetRectHolder(RectTransform sourceRect, RectTransform targetRect)
    {
        sourceRect.SetParent(targetRect.parent);
        sourceRect.anchorMax = targetRect.anchorMax;
        sourceRect.anchorMin = targetRect.anchorMin;
        sourceRect.offsetMax = targetRect.offsetMax;
        sourceRect.offsetMin = targetRect.offsetMin;
        sourceRect.anchoredPosition3D = targetRect.anchoredPosition3D;
    }

    /// <summary>
    /// Sends a press, by buttonType, to the purchaser, the free-claim flow, WatchAd or a purchase
    /// with the second currency.
    /// </summary>
    public void Click()
    {
        string purchaseId;

        switch (buttonType)
        {
            case ButtonType.Normal:
            {
                var purchaseIdAndroid = data.purchaseIdAndroid;
                // A skin that is not flagged buyForRealCurrency makes this press do nothing.
                // removeAds and consumable are checked only when there is no skin, in that order.
                if (data.skin != null)
                {
                    if (data.skin.buyForRealCurrency)
                    {
                        The.purchaser.BuyBoat(purchaseIdAndroid, data.coins, data.gems, buttonHolder);
                    }
                }
                else if (data.removeAds)
                {
                    The.purchaser.BuyRemoveAds(data.coins, data.gems, buttonHolder);
                }
                else if (data.consumable)
                {
                    The.purchaser.BuyConsumable(purchaseIdAndroid, data.coins, data.gems, buttonHolder);
                }

                break;
            }
            case ButtonType.Free:
            {
                // Set before the grant calls below, so the shared currentOffer points at this
                // card's button while they run.
                currentOffer = buttonHolder.transform;

                The.guiControl.GemsForTimeComplete();

                The.guiControl.storeMenu.SetGemTime();

                Refresh();

                freeButton.interactable = false;
                invisibleBuyButton.interactable = false;

                timerHolder.SetActive(true);
                exclamationCircle.SetActive(false);

                // The old countdown belongs to the previous claim. Stopping it and clearing the
                // handle lets LateUpdate start a fresh one, which reads the saved claim time
                // again.
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = null;
                }

                The.guiControl.storeMenu.Refresh(false);

                break;
            }
            case ButtonType.WatchAd:
            {
                WatchAd();

                break;
            }
            case ButtonType.BuyWithGems:
            {
                // Same affordability test that picks the button color in Refresh.
                if (Var.secondCurrency >= data.skin.price)
                {
                    The.guiControl.shopMenu.BuySkin(data.skin, true);
                    The.guiControl.shopMenu.currentSkin = data.skin;
                    The.guiControl.shopMenu.SelectBoatToPlay();
                }
                else
                {
                    // Otherwise the offer is for the shortfall, e.g. a price of 500 with 320 held
                    // asks for 180.
                    StoreScreen.shouldRefreshBoatOffer = false;
                    The.shopMenu.ShowGemOffer(data.skin.price - Var.secondCurrency);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Needs a connection; without one it shows an error and stops. An offer without a skin grants
    /// the ad reward and rebuilds the card, while a skin offer becomes the shop's current skin and
    /// is passed to TryBoat.
    /// </summary>
    public void WatchAd()
    {
        print("system.out StoreCard WatchAd...............");

        if (!The.guiControl.CheckInternetConnection())
        {
            The.purchaser.ShowError("Could not connect");

            return;
        }

        if (data.skin == null)
        {
            currentOffer = buttonHolder.transform;
            The.guiControl.GemsForAds();

            Refresh();

            return;
        }
        The.guiControl.shopMenu.currentSkin = data.skin;
        The.guiControl.shopMenu.TryBoat();
    }

    /// <summary>
    /// Counts down to the saved lastGemsTime plus data.offerWaitTimeHours. The saved value is read
    /// as a file time in local time, like DateTime.Now. The default "0" lies far in the past, so
    /// the loop then ends at once.
    /// </summary>
    private IEnumerator TimerCoroutine()
    {
        var lastGemsTime = long.Parse(PlayerPrefs.GetString("lastGemsTime", "0"));
        var endTime = DateTime.FromFileTime(lastGemsTime);
        endTime = endTime.AddHours(data.offerWaitTimeHours);

        // Real-time waits keep the countdown ticking even at a time scale of zero; e.g. 2 h 5 min
        // 9 s remaining shows 02:05:09.
        while (DateTime.Now.CompareTo(endTime) < 0)
        {
            timerText.text = endTime.Subtract(DateTime.Now).Hours.ToString("00") + ":" + endTime.Subtract(DateTime.Now).Minutes.ToString("00") + ":" + endTime.Subtract(DateTime.Now).Seconds.ToString("00");
            yield return new WaitForSecondsRealtime(1);
        }

        // Once the wait has passed, clears the saved time and rebuilds the card.
        PlayerPrefs.SetString("lastGemsTime", "0");
        Refresh();
    }
}
