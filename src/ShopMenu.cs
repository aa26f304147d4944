/*
 * Runs the ship shop: builds a scrolling list of entries from The.gameLogic.shipSkins, leaving out
 * secret ships that are not yet bought. Each frame LateUpdate takes the entry nearest the scroll
 * centre as the current ship; when it changes, RefreshShipInfo sets up the main button as Play, a
 * gem price, a real-money price or a social challenge. Pressing the button selects an owned ship,
 * starts a social unlock or buys with gems through BuySkin and UnlockSkin, which adds the name to
 * Var.boughtShips and saves. Open loads shop data before building the list, and Close destroys the
 * entries, saves and updates the main screen's exclamation mark. A ship can also be tried through
 * a rewarded ad, which TryBoatSelected completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System.Linq;
using Rennotra.Math;


public class ShopMenu : MenuScreen
{
    [Header("Shop")]
    public Text shipCountText;
    public Text distanceText;
    public CanvasGroup shipCanvasGroup;
    public UIShipSkin skinTemplate;
    public InfiniScrollRect scrollRect;
    /// <summary>
    /// Counts the entries built by Refresh, with hidden secret ships excluded. It is the total in
    /// the count text and the divisor for position bar spacing.
    /// </summary>
    int shipCount = 0;
    public RectTransform positionBar;
    public RectTransform positionDot;
    public Animator exclamationMark;
    public Text middleText;

    /// <summary>
    /// The ship whose entry is nearest the scroll centre. LateUpdate sets it, and the buy, try and
    /// info methods all act on it.
    /// </summary>
    internal ShipSkin currentSkin;

    UIShipSkin currentUISkin;

    public Material unlockedMaterial, lockedMaterial;

    [Header("Buy button")]
    public Button button;
    public GameObject coinIconHolder;
    public Image coinIcon;
    public Sprite activeCoinSprite, inactiveCoinSprite;
    public Sprite playBtn, playPressedBtn;
    public Text priceText;
    public GameObject playButtonContent;
    public GameObject buyButtonContent;
    public GameObject tryButton;
    public GameObject playButton;

    [Header("Social button")]
    public GameObject socialButtonContent;
    public Text socialText;
    public Image socialIcon;
    public Sprite twitterBtn, twitterPressedBtn;
    public Sprite facebookIcon, twitterIcon, instagramIcon;
    public Sprite facebookBtn, facebookPressedBtn;
    public Sprite instagramBtn, instagramPressedBtn;

    public OfferData[] gemOffers;

    /// <summary>
    /// The bar position the dot eases toward in LateUpdate. UpdatePositionBar sets it.
    /// </summary>
    Vector2 distanceDotTarget;

    List<UIShipSkin> generatedSkins = new List<UIShipSkin>();
    /// <summary>
    /// The list index at the last UpdatePositionBar call. It is used to detect the scroll wrapping
    /// between the last and first entries.
    /// </summary>
    int previousPosition = 1;

    public static bool hasNewShips = false;

    public override void Awake()
    {
        base.Awake();
        // Hides the template so it never shows as an entry; CreateShopObject activates each clone.
        skinTemplate.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (scrollRect.closestElement != null && scrollRect.closestElement.gameObject)
        {
            UIShipSkin skin = scrollRect.closestElement.gameObject.GetComponent<UIShipSkin>();
            // Compares by name, so the rebuilt entries from Refresh do not retrigger the info
            // refresh for the same ship. The rebuild destroys the old entry, though, so
            // currentUISkin reads as missing and the first check still catches that case.
            if (!currentSkin || !currentUISkin || skin.skin.name != currentSkin.name)
            {
                currentUISkin = skin;
                currentSkin = skin.skin;
                RefreshShipInfo();
            }
            // Lerp with t = deltaTime * 7 moves the dot by a fixed share of the remaining distance
            // each frame; at 60 frames per second that share is about 12%.
            positionDot.anchoredPosition = Vector2.Lerp(positionDot.anchoredPosition, distanceDotTarget, Time.deltaTime * 7f);
        }
    }

    public void UpdatePositionBar(UIShipSkin skin)
    {
        int i = generatedSkins.IndexOf(skin);

        // Spreads the entries evenly across the bar with the dot's half-width as margin. For
        // example, with a 500-wide bar, a 20-wide dot and 6 ships, index 2 gives 2 * 480 / 5 + 10
        // = 202.
        distanceDotTarget = new Vector2(i * (positionBar.sizeDelta.x - positionDot.sizeDelta.x) / (shipCount - 1) + positionDot.sizeDelta.x / 2, positionDot.anchoredPosition.y);

        // When the scroll wraps from last to first or first to last, the dot is placed at the
        // matching end at once instead of sliding across the whole bar.
        if (i == 0 && previousPosition == shipCount - 1)
            positionDot.anchoredPosition = new Vector2(positionDot.sizeDelta.x / 2, positionDot.anchoredPosition.y);

        if (i + 1 == shipCount && previousPosition == 0)
            positionDot.anchoredPosition = new Vector2(positionBar.sizeDelta.x - positionDot.sizeDelta.x / 2, positionDot.anchoredPosition.y);

        previousPosition = i;
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        // Sets the menu's labels by hierarchy path before the base Open.
        transform.Find("Title").GetComponent<Text>().text = "船  舰  集";
        transform.Find("ShipContents/MainButton/PlayContent/Text").GetComponent<Text>().text = "开    始";
        transform.Find("ShipContents/TryButton/Contents/IconAd/Watch").GetComponent<Text>().text = "观看";
        transform.Find("ShipContents/TryButton/Contents/IconAd/Text").GetComponent<Text>().text = "试用";
        
        base.Open(useAnimation, setPreviousMenu);

        hasNewShips = false;
        // The bought list must be loaded before Refresh, which uses it to filter secret ships and
        // to mark owned entries.
        Var.LoadShopData();
        Refresh();

        The.guiControl.HideProgressBar();
        exclamationMark.gameObject.SetActive(false);

        AnalyticsEvent.StoreOpened(StoreType.Premium);
        RefreshShipInfo();
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);
        ClearSkins();

        Var.SaveShopData();

        // The main screen's mark is shown when any ship in The.gameLogic.shipSkins that is not yet
        // bought has a price no higher than secondCurrency.
        bool exclamation = false;
        foreach (ShipSkin skin in The.gameLogic.shipSkins)
        {
            if (!Var.boughtShips.Contains(skin.name) && Var.secondCurrency >= skin.price)
            {
                exclamation = true;
                break;
            }
        }
        The.guiControl.mainScreen.shopExclamationMark.SetActive(exclamation);
    }

    /// <summary>
    /// Unlocks without charging gems and plays the social unlock sound.
    /// </summary>
    public void BuySkinAfterSocial(ShipSkin skin)
    {
        Audio.PlayClip(The.sound.socialUnlock);
        UnlockSkin(skin);

        currentUISkin.Unlock();

        RefreshShipInfo();
    }

    public void SelectBoatToPlay()
    {
        SwitchSkin(currentSkin);
        MenuScreen.Open(The.guiControl.mainScreen);
        Vibration.Impact(HapticTypes.LightImpact);

        // An owned ship becomes the saved selection. Otherwise the ship is only a trial, kept in
        // tempSelectedShip.
        if (Var.boughtShips.Contains(currentSkin.name))
            Var.selectedShipName = currentSkin.name;
        else
            Var.tempSelectedShip = currentSkin.name;

        Var.SaveData();
    }

    public void PressBuyButton()
    {
        Audio.PlayClip(The.sound.click);

        if (!currentSkin)
            return;

        // An owned ship goes straight to play. Otherwise the ship's challenge type decides between
        // a social unlock and a gem purchase. Ships sold for real currency take no action here.
        if (Var.boughtShips.Contains(currentSkin.name))
        {
            SelectBoatToPlay();
        }
        else
        {
            switch (currentSkin.challengeType)
            {
                case ChallengeType.Instagram:
                    // Stores the ship so the UnlockSkinSocial callback knows which one to unlock.
                    The.guiControl.skinToUnlock = currentSkin;
                    The.guiControl.UseSocial(Var.instagramWebLink, Var.instagramAppLink, MobileUtility.CheckInstagram(), The.guiControl.UnlockSkinSocial);
                    break;
                case ChallengeType.Facebook:
                    The.guiControl.skinToUnlock = currentSkin;
                    The.guiControl.UseSocial(Var.facebookWebLink, Var.facebookAppLinkAndroid, MobileUtility.CheckFacebook(), The.guiControl.UnlockSkinSocial);
                    break;
                case ChallengeType.Twitter:
                    The.guiControl.skinToUnlock = currentSkin;
                    The.guiControl.UseSocial(Var.twitterWebLink, Var.twitterAppLink, MobileUtility.CheckTwitter(), The.guiControl.UnlockSkinSocial);
                    break;
                default:
                    if (!currentSkin.buyForRealCurrency)
                    {
                        if (Var.secondCurrency >= currentSkin.price)
                        {
                            if (currentUISkin)
                                currentUISkin.Unlock();

                            BuySkin(currentSkin, true);
                        }
                        else
                        {
                            // Remembered so the next Refresh scrolls back to this ship. The amount
                            // missing is passed on; for example, price 300 with 120 gems asks for
                            // 180.
                            selectedShip = currentUISkin.skin.name;
                            ShowGemOffer(currentSkin.price - Var.secondCurrency);
                        }
                    }
                    break;
            }
        }

        RefreshShipInfo();
    }

    string selectedShip = null;

    /// <summary>
    /// Picks the first offer in gemOffers order with at least gemsNeeded gems. If none has enough,
    /// the last offer is used, and if the array is empty a default OfferData is used.
    /// </summary>
    public void ShowGemOffer(int gemsNeeded)
    {
        OfferData currentOffer = new OfferData();
        foreach (OfferData offer in gemOffers)
        {
            currentOffer = offer;
            if (offer.gems >= gemsNeeded)
                break;
        }

        MenuScreen previousMenu = MenuScreen.currentMenu;
        // The first open menu in this order becomes the popup's previous menu; if none is open,
        // the current menu is used.
        if (The.guiControl.shopMenu.open)
            previousMenu = The.guiControl.shopMenu;
        else if (The.guiControl.storeMenu.open)
            previousMenu = The.guiControl.storeMenu;
        else if (The.guiControl.gameOverMenu.open)
            previousMenu = The.guiControl.gameOverMenu;
        else if (The.guiControl.mainScreen.open)
            previousMenu = The.guiControl.mainScreen;
        else if (The.guiControl.specialBoatPopup.open)
            previousMenu = The.guiControl.specialBoatPopup;

        MenuScreen.Open(The.guiControl.offerPopup);

        The.guiControl.offerPopup.previousMenu = previousMenu;
        The.guiControl.offerPopup.Setup(RewardType.secondCurrency, currentOffer.gems, 0, currentOffer.purchaseIdAndroid);
    }

    /// <summary>
    /// Static, so the ship name is kept while the rewarded ad runs. TryBoatSelected then reads it.
    /// </summary>
    public static string tryBoat;
    public ShipSkin trySkin;
    public void TryBoat()
    {
        tryBoat = currentSkin.name;
        trySkin = currentSkin;
        Ads.ShowRewardedAd(adType.tryBoat);
    }

    public void TryBoatSelected()
    {
        // From the main menu, the trial ship is marked and selected directly. After a game over,
        // the ship is found by name and the game is reset so the next run uses it.
        if (The.gameLogic.gameState == GameState.MainMenu)
        {
            trySkin = currentSkin;
            Var.tempSelectedShip = currentSkin.name;
            if (currentUISkin)
                currentUISkin.Unlock();

            // tryShip on the ship's own component lets RefreshShipInfo show the Play button for
            // it.
            trySkin.tryShip = true;
            trySkin = null;

            RefreshShipInfo();
            The.guiControl.shopMenu.SelectBoatToPlay();
            if (The.guiControl.storeMenu.open)
            {
                MenuScreen.Open(The.guiControl.mainScreen);
                The.guiControl.EnableInteractivity();
            }
        }
        else if (The.gameLogic.gameState == GameState.GameOver &&
            tryBoat != null)
        {
            foreach (ShipSkin skin in The.gameLogic.shipSkins)
            {
                if (skin.name == tryBoat)
                {
                    trySkin = skin;
                    break;
                }
            }

            // Trial ships go into tempSelectedShip only, so Var.boughtShips and the saved
            // selection are not changed.
            Var.tempSelectedShip = tryBoat;
            trySkin.tryShip = true;

            // The score from the finished run was banked at game over, so it is only cleared here.
            Var.score = 0;

            tryBoat = null;

            The.guiControl.ShowBlocker("Connecting..");
            The.guiControl.ResetGame();
        }
    }

    public void ShowUnlockEffect()
    {
        if (!currentUISkin)
            return;

        currentUISkin.Unlock();
    }

    /// <summary>
    /// Sound and vibration play only once the tutorial is completed. Gems are deducted only when
    /// boughtForGems is true, and the unlock itself always goes through UnlockSkin.
    /// </summary>
    public void BuySkin(ShipSkin targetSkin, bool boughtForGems)
    {
        if (Var.tutorialCompleted && targetSkin != null)
        {
            Audio.PlayClip(The.sound.perfectSound);
            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
        }

        if (boughtForGems)
        {
            Var.secondCurrency -= targetSkin.price;
            The.guiControl.RefreshCurrency();
        }

        The.guiControl.Refresh();

        UnlockSkin(targetSkin);
    }

    public void UnlockSkin(ShipSkin targetSkin)
    {
        if (targetSkin != null)
        {
            // Adding the same name twice is prevented, so the acquisition event fires only the
            // first time. The save still happens on every call, and a null ship only saves and
            // refreshes.
            if (!Var.boughtShips.Contains(targetSkin.name))
            {
                Var.boughtShips.Add(targetSkin.name);
                AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, targetSkin.shipTitle, 1f, targetSkin.name, null, null, null, null);
            }
        }
        Var.SaveShopData();

        // Entries exist only while the menu is open, because Close destroys them.
        if (open)
        {
            foreach (UIShipSkin skin in generatedSkins)
            {
                skin.Refresh();
            }
        }

        The.guiControl.UpdateOfflineCoinsPerH();
    }

    public UIShipSkin CreateShopObject(Transform parent, ShipSkin ship, CanvasGroup CGroup = null)
    {
        UIShipSkin newSkin = Instantiate(skinTemplate, parent);
        // Resets the local transform so each clone sits at the parent's origin whatever the
        // template's own values are.
        newSkin.transform.localPosition = Vector3.zero;
        newSkin.transform.localRotation = Quaternion.identity;
        newSkin.transform.localScale = Vector3.one;
        newSkin.gameObject.SetActive(true);

        if (CGroup != null)
            newSkin.parentCanvas = CGroup;

        // Names the GameObject after the ship, because Refresh finds the entry to jump to by this
        // name.
        newSkin.gameObject.name = ship.name;
        newSkin.Setup(ship);
        return newSkin;
    }

    public void Refresh()
    {
        ClearSkins();

        shipCount = 0;
        // By default the list opens on the player's current ship; a ship remembered by
        // PressBuyButton overrides that.
        string selectedShipName = The.player.currentSkin.gameObject.name;
        foreach (ShipSkin ship in The.gameLogic.shipSkins)
        {
            if (ship.isSecret && !Var.boughtShips.Contains(ship.name))
                continue;

            shipCount++;
            generatedSkins.Add(CreateShopObject(scrollRect.transform, ship, shipCanvasGroup));
        }
        
        scrollRect.BuildList();
        // Stops any scroll momentum left from before the rebuild.
        scrollRect.scrollSpeed = 0f;
        if (selectedShip != null)
            selectedShipName = selectedShip;

        for (int i = 0; i < 4; i++)
        {
            // Runs four layout passes on the scroll list before jumping to the selected element.
            scrollRect.AdjustElements(false);
        }

        foreach (InfiniScrollRect.ListElement element in scrollRect.listElements)
        {
            // If no entry matches, for example a hidden secret ship, the scroll stays where
            // BuildList left it.
            if (element.gameObject.name == selectedShipName)
            {
                scrollRect.JumpToElement(element);
                break;
            }
        }

        // The remembered ship is used only once.
        selectedShip = null;

        RefreshShipInfo();

        foreach (UIShipSkin skin in generatedSkins)
        {
            skin.Refresh();
        }
    }

    public void RefreshShipInfo()
    {
        // Set before the null check, so the count updates even when no ship is current.
        shipCountText.text = Var.boughtShips.Count + "/" + shipCount;

        if (!currentSkin)
            return;

        The.shopMenu.UpdatePositionBar(currentUISkin);

        description.gameObject.SetActive(false);
        if (Var.boughtShips.Contains(currentSkin.name))
        {
            description.text = "Ship unlocked!";
        }
        else
        {
            description.text = Challenges.GetDescription(currentSkin.challengeType, currentSkin.challengeValue);
        }

        // Every button part is reset first, and each branch below turns on only what its case
        // needs.
        playButtonContent.SetActive(false);
        buyButtonContent.SetActive(false);
        socialButtonContent.SetActive(false);
        button.gameObject.SetActive(true);
        middleText.gameObject.SetActive(false);
        tryButton.SetActive(false);
        playButton.SetActive(false);
        bool canAfford = false;

        if (Var.boughtShips.Contains(currentSkin.name))
        {
            playButtonContent.SetActive(true);
        
            SpriteState spriteState = button.spriteState;
            spriteState.pressedSprite = playPressedBtn;
            button.spriteState = spriteState;

            button.GetComponent<Image>().sprite = playBtn;
        
            button.interactable = true;
        }
        else
        {
            bool socialBtn = currentSkin.challengeType == ChallengeType.Facebook || currentSkin.challengeType == ChallengeType.Twitter || currentSkin.challengeType == ChallengeType.Instagram;

            button.GetComponent<Image>().sprite = GetBtnSprite(currentSkin.challengeType);
            SpriteState spState = button.spriteState;
            spState.pressedSprite = GetPressedBtnSprite(currentSkin.challengeType);
            button.spriteState = spState;
            Debug.Log("name: " + currentSkin.name + " player: " + The.player.currentSkin.name);
            // The Try button shows only for a ship that has powers and canTry set, and that is
            // neither the player's current ship nor the current trial.
            tryButton.SetActive(currentSkin.HasPowers() && currentSkin.canTry && currentSkin.name != The.player.currentSkin.name && currentSkin.name != Var.tempSelectedShip);

            if (tryButton.activeSelf)
                tryButton.GetComponent<Button>().interactable = true;

            // The Play button shows for a trial ship that has already been chosen.
            playButton.SetActive(currentSkin.HasPowers() && currentSkin.tryShip && currentSkin.name == Var.tempSelectedShip);

            if (socialBtn)
            {
                socialButtonContent.SetActive(true);
                socialText.text = GetBtnText(currentSkin.challengeType);
                socialIcon.sprite = GetIcon(currentSkin.challengeType);
                // Social buttons stay disabled without network access.
                button.interactable = Application.internetReachability > NetworkReachability.NotReachable;
            }
            else
            {
                buyButtonContent.SetActive(true);

                // For non-social types, GetBtnText also writes the formatted gem price into
                // priceText.
                priceText.text = GetBtnText(currentSkin.challengeType);

                coinIconHolder.SetActive(!currentSkin.buyForRealCurrency);

                if (currentSkin.buyForRealCurrency)
                {
                    // The store price comes from The.purchaser using the Android id. A null or
                    // blank result is replaced with a fixed label.
                    string strPrice = The.purchaser.GetPrice(currentSkin.androidPurchaseString);
                    if (strPrice == null || strPrice.Trim() == string.Empty)
                        strPrice = "不可购买";
                    priceText.text = strPrice;
                }
                else
                {
                    // Replaces the sprites chosen above: green when the player can afford the
                    // ship, blue otherwise.
                    if (Var.secondCurrency >= currentSkin.price)
                    {
                        canAfford = true;
                        spState.pressedSprite = The.resources.sprites.buttonGreenPressed;
                        button.spriteState = spState;
                        button.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
                    }
                    else
                    {
                        spState.pressedSprite = The.resources.sprites.buttonBluePressed;
                        button.spriteState = spState;
                        button.GetComponent<Image>().sprite = The.resources.sprites.buttonBlue;
                    }
                }

                coinIcon.sprite = activeCoinSprite;

                button.interactable = true;
            }
        }

        // This menu's exclamation mark shows only while the current ship is affordable with gems.
        if (canAfford)
        {
            exclamationMark.gameObject.SetActive(true);
        }
        else
        {
            exclamationMark.gameObject.SetActive(false);
        }
    }

    Sprite GetIcon(ChallengeType type)
    {
        switch (type)
        {
            case ChallengeType.Instagram:
                return instagramIcon;
            case ChallengeType.Facebook:
                return facebookIcon;
            case ChallengeType.Twitter:
                return twitterIcon;
        }
        // Non-social types fall back to the coin sprite.
        return activeCoinSprite;
    }    

    Sprite GetBtnSprite(ChallengeType type)
    {
        switch (type)
        {
            case ChallengeType.Instagram:
                return instagramBtn;
            case ChallengeType.Facebook:
                return facebookBtn;
            case ChallengeType.Twitter:
                return twitterBtn;
        }
        return playBtn;
    }

    string GetBtnText(ChallengeType type)
    {
        switch (type)
        {
            case ChallengeType.Instagram:
                return "FOLLOW";
            case ChallengeType.Facebook:
                return "LIKE";
            case ChallengeType.Twitter:
                return "FOLLOW";
        }
        // Formats the price with the suffix helper and Var.suffixSize.
        string text = Math.GetNumberWithSuffix(currentSkin.price, 1, false, Var.suffixSize);
        priceText.text = text;
        return text;
    }

    Sprite GetPressedBtnSprite(ChallengeType type)
    {
        switch (type)
        {
            case ChallengeType.Instagram:
                return instagramPressedBtn;
            case ChallengeType.Facebook:
                return facebookPressedBtn;
            case ChallengeType.Twitter:
                return twitterPressedBtn;
        }
        return playPressedBtn;
    }

    void SwitchSkin(ShipSkin newSkin)
    {
        The.player.SetSkin(newSkin);

        if (newSkin.GetSpecificPower(BoatPower.Type.LuckyFind) != null)
        {
            // Var.mysteryBoxPowerChance acts as a percentage checked against Random.value * 100.
            // For example, a chance of 25 gives a mystery box run when the roll is 25 or less.
            Var.mysteryBoxRun = Var.mysteryBoxPowerChance >= Random.value * 100;
            Debug.LogError("Mystery box run: " + Var.mysteryBoxRun);
        }

        // Puts the player at height 2 before the Appear animation trigger.
        Vector3 newpos = The.player.transform.position;
        newpos.y = 2f;
        The.player.transform.position = newpos;

        The.player.currentSkin.animator.SetTrigger("Appear");
    }

    public void ClearSkins()
    {
        // Returns early when there is nothing to destroy. Otherwise it destroys each entry's
        // GameObject, then clears the list and the scroll rect's elements.
        if (generatedSkins == null || generatedSkins.Count == 0)
            return;

        foreach (UIShipSkin element in generatedSkins)
        {
            Destroy(element.gameObject);
        }

        generatedSkins.Clear();
        scrollRect.RemoveAllElements();
    }
}
