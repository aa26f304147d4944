/*
 * Builds the game's UI hierarchy in code, as one canvas object carrying Canvas and GuiControl, and
 * fills the fields of GuiControl and each screen component with the objects it creates. Build must
 * run after the world exists, because it looks up GameLogic, Purchaser, OfflineBonus and Tutorial
 * with FindObjectOfType and wires their fields and button listeners to the new UI. Each Build*
 * method adds one screen or panel under the canvas, and the order of the calls in Build is the
 * sibling order, so later parts draw over earlier ones. The small helpers at the end (Img, Btn,
 * Label, Rect, Stretch and others) wrap SceneKit.Ui so every UI object gets a RectTransform. Every
 * sprite comes from Art, which makes one blank 4×4 sprite per name and keeps it in the static
 * sprites cache that Build replaces on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The UI side of the scene "Game", built as the engine would load it from the scene file: the canvas
/// with GuiControl, the top panel (coins, gems, level, distance bar), the in-game texts and effects,
/// the tutorial's UI, the loading screen, the debug menu, and every menu screen that
/// MenuScreen.SetupMenuScreens finds under the canvas by name, with the children that the scripts look
/// up by path. The world is built first (WorldScene), so its objects are found here and the references
/// between the two sides are set. Placeholder content, blank art.
/// </summary>
public static class UiScene
{
	/// <summary>
	/// Cache of blank sprites keyed by art name, so every request for the same name (for example
	/// "Coin" on the top panel, the game over screen and the lucky find) gets the same Sprite
	/// instance; Art uses it, so it must be set before any builder runs.
	/// </summary>
	static Dictionary<string, Sprite> sprites;

	public static void Build()
	{
		// Replaced on every Build, so a rebuilt scene gets new sprites and none from an earlier
		// build.
		sprites = new Dictionary<string, Sprite>();
		GameLogic logic = UnityEngine.Object.FindObjectOfType<GameLogic>();
		// With no GameLogic or no skin list, the skins are an empty array, so DailyOffers returns
		// no offers, SpecialBoat returns null and testSkin stays null instead of throwing.
		ShipSkin[] skins = logic != null && logic.shipSkins != null ? logic.shipSkins : new ShipSkin[0];

		// The canvas: GuiControl lives on it, finds the screens under it and puts its coin particles in it.
		GameObject canvasObject = SceneKit.Obj("GuiControl", null, typeof(RectTransform));
		// Screen-space overlay: the canvas draws over the camera image and needs no camera
		// reference.
		Canvas canvas = canvasObject.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		GuiControl gui = canvasObject.AddComponent<GuiControl>();
		Transform root = canvasObject.transform;
		// The canvas component is created before GuiControl gets it, so mainCanvas is never null
		// after Build.
		gui.mainCanvas = canvas;

		// Each currency has an active and an inactive sprite; the names are the cache keys, so the
		// same names elsewhere share these sprites.
		gui.activeCoinSprite = Art("Coin");
		gui.inactiveCoinSprite = Art("Coin inactive");
		gui.activeGemSprite = Art("Gem");
		gui.inactiveGemSprite = Art("Gem inactive");

		// Added first under the canvas, so the half-transparent black (alpha 0.5) fade sits under
		// every screen built after it; Img with a null sprite leaves the image without art.
		Image backgroundFade = Img("BackgroundFade", root, null);
		Stretch(backgroundFade.rectTransform);
		backgroundFade.color = new Color(0f, 0f, 0f, 0.5f);
		gui.backgroundFadeAnimator = backgroundFade.gameObject.AddComponent<Animator>();

		// Screens, in the order the scene lists them (all start hidden: SetupMenuScreens hides them).
		BuildMainScreen(root, gui);
		// The store is built before the shop because BuildShop takes the store's regular offers
		// for its gem offers; the other calls only set the sibling order.
		BuildInGame(root);
		BuildGameOver(root, gui);
		StoreScreen store = BuildStore(root, gui, skins);
		BuildShop(root, gui, store);
		BuildMissionScreen(root, gui);
		BuildOptions(root, gui);
		BuildLuckyFind(root);
		BuildChallengeCompletePopup(root, gui);
		BuildSpecialBoatPopup(root, skins);
		BuildOfferPopup(root);
		BuildIntegrationLoading(root, gui);
		BuildErrorPopup(root, gui);
		BuildExitPopup(root, gui);
		BuildRateUs(root);
		BuildRevivePopup(root, gui);
		BuildPowerUpPopup(root, gui);
		BuildOfflineCoins(root, gui);

		// These are built after all the screens, so they are later siblings and draw over them;
		// the overlays come last so the fade, loading screen and input blocker cover everything
		// else.
		BuildTopPanel(root, gui);
		BuildInGameEffects(root, gui);
		BuildTutorialUi(root, gui);
		BuildDebugMenu(root, gui);
		BuildOverlays(root, gui);

		// The particle object is made at the scene root and turned into a prefab, not placed under
		// the canvas.
		gui.currencyParticle = BuildCurrencyParticle();
		// The first skin or null; an empty skin list leaves testSkin null.
		gui.testSkin = skins.Length > 0 ? skins[0] : null;

		// An EventSystem at the scene root routes pointer input to the UI buttons; without one no
		// button receives clicks.
		SceneKit.Obj("EventSystem", null, typeof(EventSystem));
	}

	// ------------------------------------------------------------------ main menu

	static MainMenu BuildMainScreen(Transform root, GuiControl gui)
	{
		// A full screen: it closes the screen that was open and takes part in the menu order.
		MainMenu screen = MakeScreen<MainMenu>("MainScreen", root, true, true);
		Transform t = screen.transform;
		screen.title = Label("MainTitle", t, "Flippy Race");

		// The paths MenuScreen.Start asks for: the bottom buttons, the upgrade titles, the tap-to-start
		// line and the booster button.
		RectTransform buttons = Rect("Buttons", t);
		// Each bottom button calls a GuiControl method through onClick; HolderContents then adds
		// the Contents/Icon and Contents/Text children under it.
		Button leaderboard = Btn("LeaderboardHolder", buttons, gui.ShowLeaderboard);
		HolderContents(leaderboard.transform, "Leaderboard");
		Button storeButton = Btn("StoreButtonHolder", buttons, gui.OpenStoreButton);
		HolderContents(storeButton.transform, "Store");
		// The exclamation marks are children of their buttons, so hiding a button also hides its
		// mark.
		screen.storeExclamationMark = Img("StoreExclamation", storeButton.transform, "Exclamation").gameObject;
		Button missionButton = Btn("MissionButtonHolder", buttons, gui.OpenMissionButton);
		HolderContents(missionButton.transform, "Missions");
		Button shipButton = Btn("ShipButtonHolder", buttons, gui.OpenShopButton);
		HolderContents(shipButton.transform, "Boats");
		screen.shopExclamationMark = Img("ShopExclamation", shipButton.transform, "Exclamation").gameObject;
		Btn("OptionsButton", buttons, gui.OpenOptionsButton);

		RectTransform upgrades = Rect("UpgradesPanel", t);
		// Earnings comes first in upgradeButtons; the object names are derived from the first
		// argument, so the two buttons get distinct child names such as EarningsPrice and
		// BoostPrice.
		UpgradeButton earnings = BuildUpgradeButton("Earnings", upgrades, UpgradeType.Earnings, "Coin value");
		UpgradeButton boost = BuildUpgradeButton("Boost", upgrades, UpgradeType.FlipBoost, "Flip boost");
		screen.upgradeButtons = new UpgradeButton[] { earnings, boost };
		gui.offlineCoinsPerH = Label("OfflineCoinsPerHour", upgrades, "+0/h");
		// Only the earnings button's free-ad group is given to GuiControl; the boost button's
		// group is held by its own UpgradeButton alone.
		gui.freeUpgradeButton = earnings.freeAdGraphics;

		// The object name contains a space, and the Line/Text path under it holds the prompt; the
		// bar starts inactive.
		RectTransform tutorialBar = Rect("ingame tutorial", t);
		Label("Text", Rect("Line", tutorialBar), "Tap to start");
		tutorialBar.gameObject.SetActive(false);
		screen.tutorialBar = tutorialBar.gameObject;

		// Sits directly under the screen, not under Buttons, so its path differs from the other
		// holders.
		Button booster = Btn("BoosterButtonHolder", t, gui.UnsinkablePopupButton);
		HolderContents(booster.transform, "Safe race");
		return screen;
	}

	/// <summary> A bottom-bar button's "Contents/Text" and icon. </summary>
	static void HolderContents(Transform holder, string text)
	{
		// Icon is given a sprite named after the holder, e.g. "StoreButtonHolder", so each bottom
		// button has its own blank art.
		RectTransform contents = Rect("Contents", holder);
		Img("Icon", contents, holder.name);
		Label("Text", contents, text);
	}

	static UpgradeButton BuildUpgradeButton(string name, Transform parent, UpgradeType type, string title)
	{
		// Created with no listener because BuyUpgrade belongs to the UpgradeButton component that
		// is only added two lines later.
		Button button = Btn(name, parent, null);
		GameObject go = button.gameObject;
		// The Animator is on the same object as the Button and UpgradeButton.
		go.AddComponent<Animator>();
		UpgradeButton upgrade = go.AddComponent<UpgradeButton>();
		// Added only now that the component exists; clicking the button calls BuyUpgrade on that
		// same component.
		button.onClick.AddListener(upgrade.BuyUpgrade);
		upgrade.type = type;
		upgrade.buttonImage = button.GetComponent<Image>();
		Label("Title", go.transform, title);

		// Names are built from the button name: for "Boost" this makes BoostNormal, BoostContents,
		// BoostLevel, BoostPrice, BoostCoinIcon, BoostIcon and BoostArrows.
		GameObject normal = Group(name + "Normal", go.transform);
		upgrade.normalGraphics = normal;
		// The CanvasGroup holds the level, price and coin icon, so all three can be faded
		// together.
		CanvasGroup contents = Ui<CanvasGroup>(name + "Contents", normal.transform);
		upgrade.contentsGroup = contents;
		upgrade.levelText = Label(name + "Level", contents.transform, "100%");
		upgrade.priceText = Label(name + "Price", contents.transform, "0");
		Img(name + "CoinIcon", contents.transform, "Coin");
		upgrade.iconAnimator = Ui<Animator>(name + "Icon", normal.transform);
		// A null name makes Img name the object after its sprite, here "Upgrade Earnings" or
		// "Upgrade Boost".
		Img(null, upgrade.iconAnimator.transform, "Upgrade " + name);
		upgrade.arrowsAnimator = Ui<Animator>(name + "Arrows", normal.transform);

		// The free-ad group is a sibling of the normal group and starts inactive, so the button
		// shows the normal graphics first.
		GameObject free = Group(name + "FreeAd", go.transform);
		Img("AdIcon", free.transform, "Ad");
		Label("Text", free.transform, "FREE");
		free.SetActive(false);
		upgrade.freeAdGraphics = free;

		// Each upgrade button gets its own effect prefab with a one-second burst.
		upgrade.upgradeEffect = EffectPrefab("UpgradeEffect", 1f);
		return upgrade;
	}

	// ------------------------------------------------------------------ in game

	static void BuildInGame(Transform root)
	{
		// The in-game screen has no children; the in-game texts live outside it on the canvas.
		MakeScreen<MenuScreen>("InGame", root, true, true);
	}

	// ------------------------------------------------------------------ game over

	static void BuildGameOver(Transform root, GuiControl gui)
	{
		// Both flags true: opening it closes the screen before and it joins the menu order.
		MenuScreen screen = MakeScreen<MenuScreen>("GameOver", root, true, true);
		Transform t = screen.transform;

		RectTransform contents = Rect("Contents", t);
		// Everything on the game over screen hangs under Contents.
		gui.gameOverContents = contents;
		gui.GameOverTitle = Label("GameOverTitle", contents, "Race over");
		gui.telbetorSquarePoint = Rect("TelbetorSquarePoint", contents);

		// Small buttons: social, leaderboards, twitter.
		RectTransform small = Rect("SmallButtons", contents);
		gui.gameOverSmallButtonHolder = small.gameObject;
		gui.gameOverSocialButton = Btn("Social", small, null);
		gui.gameOverSocialButtonIcon = Img("SocialIcon", gui.gameOverSocialButton.transform, "Facebook");
		// Leaderboards and twitter get GuiControl handlers; the social button is built without a
		// listener.
		gui.gameOverLeaderboardsButton = Btn("Leaderboards", small, gui.ShowLeaderboard);
		gui.gameOverTwitterButton = Btn("Twitter", small, gui.TwitterButton);

		// Place and coins: the cup, the place, the run's coins and the description for each ending.
		RectTransform place = Rect("PlaceAndCoins", contents);
		// The cup is an Animator object with the cup image as its child and a CupCenter rect under
		// it.
		gui.gameOverCupAnimator = Ui<Animator>("Cup", place);
		Img(null, gui.gameOverCupAnimator.transform, "Cup");
		gui.GameOverCupCenter = Rect("CupCenter", gui.gameOverCupAnimator.transform);
		gui.GameOverDistance = Label("GameOverPlace", place, "1st");
		RectTransform earnings = Rect("Earnings", place);
		gui.gameOverEarningsHolder = earnings.gameObject;
		gui.GameOverTotalScore = Label("GameOverScore", earnings, "0");
		// The coin image's transform is stored, not the image itself.
		gui.gameOverCoinStart = Img("GameOverCoin", earnings, "Coin").transform;

		// Four alternative description holders sit under Description: Crashed, SimplePlace,
		// FirstPlace and TutorialComplete.
		RectTransform description = Rect("Description", place);
		RectTransform crashed = Rect("Crashed", description);
		gui.gameOverCrashedHolder = crashed.gameObject;
		Label("CrashedTitle", crashed, "Crashed!");
		gui.gameOverCrashDesc = Label("GameOverCrashText", crashed, "");
		RectTransform simplePlace = Rect("SimplePlace", description);
		gui.gameOverPlaceHolder = simplePlace.gameObject;
		Label("Position", simplePlace, "Place");
		gui.GameOverSimplePlaceDesc = Label("GameOverPlaceText", simplePlace, "");
		RectTransform firstPlace = Rect("FirstPlace", description);
		gui.gameOverFirstPlaceHolder = firstPlace.gameObject;
		gui.GameOverFirstPlaceDesc = Label("GameOverFirstPlaceText", firstPlace, "New track unlocked!");
		RectTransform tutorialComplete = Rect("TutorialComplete", description);
		// Only the TutorialComplete holder has a CanvasGroup.
		tutorialComplete.gameObject.AddComponent<CanvasGroup>();
		gui.gameOverTutorialHolder = tutorialComplete.gameObject;
		Label("TutDesc", tutorialComplete, "Tutorial complete");
		// Every description holder is made inactive here, so none shows until something activates
		// one.
		foreach (Transform holder in description)
			holder.gameObject.SetActive(false);

		// The collect buttons: double for an ad, collect, remove ads, gems for an ad, try a boat, buy a
		// boat, the special boat and gems for a follow; ShowGameOver shows one of the offers.
		RectTransform collect = Rect("CollectButtons", contents);

		// The double button is an ad offer: a Watch label under IconAd, the amount and its Get
		// label under BottomTexts, and a coin icon.
		Button doubleButton = Btn("Double", collect, gui.DoublePoints);
		gui.GameOverDoubleButton = doubleButton;
		Label("Watch", Rect("IconAd", doubleButton.transform), "Watch");
		RectTransform bottomTexts = Rect("BottomTexts", doubleButton.transform);
		Text doubleAmount = Label("DoubleAmountText", bottomTexts, "0");
		gui.GameOverDoubleText = doubleAmount;
		// This "Text" is a child of the amount text, not of the button.
		Label("Text", doubleAmount.transform, "Get");
		gui.gameOverDoubleCoinIcon = Img("DoubleCoinIcon", doubleButton.transform, "Coin");
		// The start point for the double coins is the coin icon's own transform, so both fields
		// refer to one object.
		gui.gameOverDoubleCoinStart = gui.gameOverDoubleCoinIcon.transform;
		gui.GameOverDoubleShine = Img("DoubleShine", doubleButton.transform, "Shine").gameObject;
		gui.doubleButtonShine = Img("DoubleButtonShine", doubleButton.transform, "Shine").gameObject;

		// The lambda passes false; GuiControl.CollectPoints is called only with that value from
		// this button.
		Button reset = Btn("Reset", collect, () => gui.CollectPoints(false));
		gui.GameOverPointsButton = reset;
		Label("Text", reset.transform, "OK");

		// Built with no listener; its text, shine and purchased tick are stored on GuiControl.
		Button removeAds = Btn("remove ads", collect, null);
		gui.gameOverRemoveAdsButton = removeAds;
		Label("RemoveAdsText", removeAds.transform, "No ads");
		gui.GameOverRemoveAdsShine = Img("RemoveAdsShine", removeAds.transform, "Shine").gameObject;
		gui.GameOverRemoveAdsPurchased = Img("RemoveAdsPurchased", removeAds.transform, "Tick").gameObject;

		Button gemsForAd = Btn("Gems for AD", collect, gui.GemsForAds);
		gui.gameOverGemsForAdsButton = gemsForAd.gameObject;
		Label("Watch", Rect("IconAd", gemsForAd.transform), "Watch");
		gui.gameOverGemsForAdText = Label("GemsForAdText", gemsForAd.transform, "");
		// The gem's transform is stored as the start point for the gems.
		gui.gameOverGemsForAdsGem = Img("GemsForAdGem", gemsForAd.transform, "Gem").transform;

		Button tryBoat = Btn("TryBoat", collect, gui.GameOverTryBoat);
		gui.gameOverTryBoatButton = tryBoat.gameObject;
		Label("Watch", Rect("IconAd", tryBoat.transform), "Watch");
		gui.gameOverTryBoatName = Label("TryBoatName", tryBoat.transform, "");
		// An empty rect the boat graphics can be placed under; the buy button has its own
		// (BuyBoatGraphics).
		gui.gameOverTryButtonGraphicsHolder = Rect("TryBoatGraphics", tryBoat.transform);

		Button buyBoat = Btn("BuyBoat", collect, gui.GameOverBuyBoat);
		gui.gameOverBuyBoatButton = buyBoat.gameObject;
		gui.gameOverBuyBoatName = Label("BuyBoatName", buyBoat.transform, "");
		gui.gameOverBuyCost = Label("BuyBoatCost", buyBoat.transform, "");
		gui.GameOverBuyDiamondIcon = Img("BuyBoatGem", buyBoat.transform, "Gem").gameObject;
		gui.gameOverBuyButtonGraphicsHolder = Rect("BuyBoatGraphics", buyBoat.transform);
		gui.gameOverBuyBoatShine = Img("BuyBoatShine", buyBoat.transform, "Shine").gameObject;

		// Built with no listener and no children; only its GameObject is stored.
		gui.gameOverDuckyButton = Btn("Ducky", collect, null).gameObject;

		Button follow = Btn("GemsForFollow", collect, gui.GemsForFollow);
		gui.gameOverGemsForFollowButton = follow.gameObject;
		gui.gameOverGemsForFollowGem = Img("GemsForFollowGem", follow.transform, "Gem").transform;
		gui.gameOverFollowNetworkImage = Img("FollowNetworkIcon", follow.transform, "Facebook");
		gui.gameOverFollowCompanyText = Label("FollowCompanyText", follow.transform, "");
		gui.gameOverGemsForFollowText = Label("GemsForFollowText", follow.transform, "");

		// Every collect button is made inactive, then only Reset (OK) is turned back on, so by
		// default the screen offers just OK.
		foreach (Transform button in collect)
			button.gameObject.SetActive(false);
		reset.gameObject.SetActive(true);
	}

	// ------------------------------------------------------------------ store

	static StoreScreen BuildStore(Transform root, GuiControl gui, ShipSkin[] skins)
	{
		// A full screen in the menu order, closing the screen before it.
		StoreScreen screen = MakeScreen<StoreScreen>("Store", root, true, true);
		Transform t = screen.transform;
		screen.title = Label("Title", t, "Store");
		// The store's back button calls the same CloseShopButton as the shop's back button.
		Btn("StoreBackButton", t, gui.CloseShopButton);

		RectTransform view = Rect("ScrollView", t);
		RectTransform contents = Rect("Contents", view);
		screen.storeContentsHolder = contents;

		RectTransform daily = Rect("DailyOffers", contents);
		screen.dailyOffersSection = daily;
		Label("Title", daily, "Daily deals");
		// Scrolls sideways only; the cards go under DailyCards, which is the scroll's content, so
		// the scroll moves them.
		ScrollRect dailyScroll = Ui<ScrollRect>("DailyScroll", daily);
		dailyScroll.horizontal = true;
		dailyScroll.vertical = false;
		RectTransform dailyCards = Rect("DailyCards", dailyScroll.transform);
		dailyScroll.content = dailyCards;
		screen.dailyScrollRect = dailyScroll;
		screen.dailyCardsHolder = dailyCards;
		RectTransform pageIcons = Rect("PageIcons", daily);
		// The page dot is a hidden template under PageIcons.
		screen.pageIconTemplate = Img("PageIcon", pageIcons, "Page dot");
		screen.pageIconTemplate.gameObject.SetActive(false);

		RectTransform gems = Rect("Gems", contents);
		screen.gemsSection = gems;
		Label("Title", gems, "Gems");
		screen.gemCardsHolder = Rect("GemCards", gems);

		RectTransform coins = Rect("Coins", contents);
		Label("Title", coins, "Coins");
		screen.coinCardsHolder = Rect("CoinCards", coins);

		RectTransform free = Rect("FreeOffers", contents);
		screen.freeOffersSection = free;
		Label("Title", free, "Free");
		// The free and ads sections are stored, the coins section is not; the ads section gets no
		// title or holder.
		screen.freeCardsHolder = Rect("FreeCards", free);

		RectTransform ads = Rect("AdsOffers", contents);
		screen.adsOffersSection = ads;

		// The card template is a direct child of the store screen, outside the scroll view, and
		// BuildStoreCard leaves it inactive.
		screen.storeCardTemplate = BuildStoreCard(t);

		// The offers: a daily boat deal for each boat on sale, three gem packs (the third the popular
		// one) and remove ads.
		screen.dailyOffers = DailyOffers(skins);
		// Empty arrays rather than null for the two extra daily slots.
		screen.dailyOffersSlot1 = new OfferData[0];
		screen.dailyOffersSlot2 = new OfferData[0];
		// Three consumable gem packs in ascending size (100, 550, 1200), each with one product id
		// for both platforms.
		screen.regularOffers = new OfferData[]
		{
			GemPack("Gems small", "gems.pack.small", 100),
			GemPack("Gems medium", "gems.pack.medium", 550),
			GemPack("Gems large", "gems.pack.large", 1200)
		};
		// The remove-ads offer takes its product ids from the two constants on Purchaser, one per
		// platform, and sets no consumable flag.
		OfferData removeAds = ScriptableObject.CreateInstance<OfferData>();
		removeAds.name = "Remove ads";
		removeAds.purchaseIdAndroid = Purchaser.androidConsumable;
		removeAds.purchaseIdIos = Purchaser.iOSNonConsumable;
		removeAds.removeAds = true;
		removeAds.buttonType = StoreCard.ButtonType.Normal;
		screen.removeAdsOffer = removeAds;

		// One background per card colour; CardBackground builds each from its enum value.
		screen.cardBackgrounds = new StoreScreen.CardBackground[]
		{
			CardBackground(CardColorType.Blue),
			CardBackground(CardColorType.Purple),
			CardBackground(CardColorType.Gold)
		};
		return screen;
	}

	/// <summary>
	/// The sprite names come from the colour's name: Blue gives "Card Blue" and "Card border Blue",
	/// the same names the card template uses, so Art returns the same sprites.
	/// </summary>
	static StoreScreen.CardBackground CardBackground(CardColorType color)
	{
		StoreScreen.CardBackground background = new StoreScreen.CardBackground();
		background.Name = color.ToString();
		background.color = color;
		background.backgroundSprite = Art("Card " + color);
		background.borderSprite = Art("Card border " + color);
		return background;
	}

	/// <summary>
	/// Sets the same product id for Android and iOS and marks the pack consumable with a normal buy
	/// button.
	/// </summary>
	static OfferData GemPack(string name, string productId, int gems)
	{
		OfferData offer = ScriptableObject.CreateInstance<OfferData>();
		offer.name = name;
		offer.purchaseIdAndroid = productId;
		offer.purchaseIdIos = productId;
		offer.gems = gems;
		offer.consumable = true;
		offer.buttonType = StoreCard.ButtonType.Normal;
		return offer;
	}

	/// <summary> A daily deal for each boat that is sold (for gems or for money), social boats aside. </summary>
	static OfferData[] DailyOffers(ShipSkin[] skins)
	{
		// Offers keep the order of the skin list; an empty list gives an empty array.
		List<OfferData> offers = new List<OfferData>();
		foreach (ShipSkin skin in skins)
		{
			// A skin is skipped when null, secret, or free: price 0 with buyForRealCurrency false
			// is skipped, while price 0 with buyForRealCurrency true is kept as a money offer.
			if (skin == null || skin.isSecret || (skin.price <= 0 && !skin.buyForRealCurrency))
				continue;
			// The three social challenge types are skipped even when the boat has a price.
			if (skin.challengeType == ChallengeType.Facebook || skin.challengeType == ChallengeType.Instagram || skin.challengeType == ChallengeType.Twitter)
				continue;
			OfferData offer = ScriptableObject.CreateInstance<OfferData>();
			offer.name = "Daily " + skin.name;
			offer.skin = skin;
			// Boats sold for money carry the skin's purchase ids, a 50-gem bonus and a normal
			// button.
			if (skin.buyForRealCurrency)
			{
				offer.purchaseIdAndroid = skin.androidPurchaseString;
				offer.purchaseIdIos = skin.iosPurchaseString;
				offer.gems = 50;
				offer.buttonType = StoreCard.ButtonType.Normal;
			}
			else
			{
				// Boats sold for gems get the gems button and no purchase ids.
				offer.buttonType = StoreCard.ButtonType.BuyWithGems;
			}
			offers.Add(offer);
		}
		return offers.ToArray();
	}

	/// <summary> The store card that StoreScreen copies for each offer (hidden itself). </summary>
	static StoreCard BuildStoreCard(Transform parent)
	{
		// Ui adds a RectTransform before the StoreCard, so the cast for rect always succeeds.
		StoreCard card = Ui<StoreCard>("StoreCardTemplate", parent);
		Transform t = card.transform;
		card.rect = (RectTransform)t;
		card.backgroundImage = Img("CardBackground", t, "Card Blue");
		// The template starts with the blue background and border sprites.
		card.borderImage = Img("CardBorder", t, "Card border Blue");

		RectTransform contents = Rect("Contents", t);
		RectTransform reward = Rect("Reward", contents);
		card.rewardRect = reward;
		// Reward carries one horizontal layout group, and RewardTexts under it carries a second
		// one for the gems, separator, coins and boat separator.
		card.rewardHorLayoutGroup = reward.gameObject.AddComponent<HorizontalLayoutGroup>();
		HorizontalLayoutGroup rewardTexts = Ui<HorizontalLayoutGroup>("RewardTexts", reward);
		card.rewardTextHorLayoutGroup = rewardTexts;
		card.gemsRewardHolder = Group("GemsReward", rewardTexts.transform);
		card.gemsRewardText = Label("CardGemsReward", card.gemsRewardHolder.transform, "");
		card.rewardSeperator = Group("RewardSeparator", rewardTexts.transform);
		card.coinsRewardHolder = Group("CoinsReward", rewardTexts.transform);
		card.coinsRewardText = Label("CardCoinsReward", card.coinsRewardHolder.transform, "");
		card.rewardBoatSeperator = Group("BoatSeparator", rewardTexts.transform);
		card.boatNameText = Label("CardBoatName", contents, "");

		RectTransform piles = Rect("Piles", contents);
		card.coinPiles = new GameObject[3];
		card.gemPiles = new GameObject[3];
		// Makes three coin piles and three gem piles, named and drawn from 1 to 3: CoinPile1 with
		// "Coin pile 1" up to GemPile3 with "Gem pile 3".
		for (int i = 0; i < 3; i++)
		{
			card.coinPiles[i] = Img("CoinPile" + (i + 1), piles, "Coin pile " + (i + 1)).gameObject;
			card.gemPiles[i] = Img("GemPile" + (i + 1), piles, "Gem pile " + (i + 1)).gameObject;
		}
		card.gemsAndCoinsPile = Img("GemsAndCoinsPile", piles, "Gems and coins").gameObject;
		card.removeAdsGraphics = Img("RemoveAdsGraphics", contents, "No ads").gameObject;
		card.popularGraphics = Img("Popular", contents, "Popular").gameObject;
		card.bigPopularGraphics = Img("BigPopular", contents, "Popular").gameObject;

		// BoatHolder sits under BoatGraphics, which sits under BoatContents.
		RectTransform boatContents = Rect("BoatContents", contents);
		card.boatContents = boatContents;
		RectTransform boatGraphics = Rect("BoatGraphics", boatContents);
		card.boatGraphics = boatGraphics;
		card.boatHolder = Rect("BoatHolder", boatGraphics);
		card.powerDescription = BuildPowerDescription("CardPower", contents);

		RectTransform overlay = Rect("OverlayObjects", contents);
		// The overlay's try button, timer and exclamation are built with no listeners.
		card.tryNowButton = Btn("TryButton", overlay, null);
		Label("Text", card.tryNowButton.transform, "Watch");
		card.exclamationCircle = Img("CardExclamation", overlay, "Exclamation").gameObject;
		card.timerHolder = Group("Timer", overlay);
		card.timerText = Label("CardTimer", card.timerHolder.transform, "");

		// The button holder is moved beside one of these two slots by the card's design.
		card.underButtonRect = Rect("UnderButtonRect", t);
		// Both slots are children of the card itself, siblings of the button holder.
		card.insideButtonRect = Rect("InsideButtonRect", t);
		// All five buy buttons are built with no listeners under one BuyButton holder; only normal
		// and gems buttons carry price texts.
		RectTransform buttons = Rect("BuyButton", t);
		card.buttonHolder = buttons;
		card.invisibleBuyButton = Btn("InvisibleBuyButton", buttons, null);
		card.normalBuyButton = Btn("NormalBuyButton", buttons, null);
		card.priceText = Label("CardPrice", card.normalBuyButton.transform, "");
		card.watchAdButton = Btn("WatchAdButton", buttons, null);
		Label("Text", card.watchAdButton.transform, "Watch");
		card.buyWithGemsButton = Btn("BuyWithGemsButton", buttons, null);
		card.gemIconImage = Img("CardGemIcon", card.buyWithGemsButton.transform, "Gem");
		card.gemsPriceText = Label("CardGemsPrice", card.buyWithGemsButton.transform, "");
		card.freeButton = Btn("FreeButton", buttons, null);
		Label("Text", card.freeButton.transform, "Claim");

		// The template is hidden before it is returned.
		card.gameObject.SetActive(false);
		return card;
	}

	static PowerDescription BuildPowerDescription(string name, Transform parent)
	{
		// An icon and a text named after the given name, e.g. CardPowerIcon and CardPowerText.
		PowerDescription power = Ui<PowerDescription>(name, parent);
		power.icon = Img(name + "Icon", power.transform, "Power");
		power.descriptionText = Label(name + "Text", power.transform, "");
		return power;
	}

	// ------------------------------------------------------------------ shop

	static ShopMenu BuildShop(Transform root, GuiControl gui, StoreScreen store)
	{
		// A full screen in the menu order.
		ShopMenu screen = MakeScreen<ShopMenu>("Shop", root, true, true);
		Transform t = screen.transform;
		Label("Title", t, "Boats");
		screen.description = Label("ShipDescription", t, "");
		screen.shipCountText = Label("ShipCount", t, "");
		screen.distanceText = Label("ShopDistance", t, "");
		screen.middleText = Label("ShopMiddleText", t, "");
		Btn("ShopBackButton", t, gui.CloseShopButton);

		// The position bar is 300 wide and 10 high, with a 20×20 dot under it.
		RectTransform positionBar = Rect("PositionBar", t);
		positionBar.sizeDelta = new Vector2(300f, 10f);
		screen.positionBar = positionBar;
		RectTransform dot = Rect("PositionDot", positionBar);
		dot.sizeDelta = new Vector2(20f, 20f);
		screen.positionDot = dot;

		// The ship contents are in one CanvasGroup, so the list and buttons under it fade
		// together.
		CanvasGroup shipContents = Ui<CanvasGroup>("ShipContents", t);
		screen.shipCanvasGroup = shipContents;
		Transform ships = shipContents.transform;

		// The looping list of boats; the shop fills it with copies of the card template.
		InfiniScrollRect list = Ui<InfiniScrollRect>("ShipList", ships);
		// The transformation distance is three times the spacing (1200 against 400).
		list.spacing = 400f;
		list.transformationDistance = 1200f;
		screen.scrollRect = list;
		// The card template lives under ShipContents beside the list and is hidden.
		screen.skinTemplate = BuildShipCard("ShipCardTemplate", ships);
		screen.skinTemplate.gameObject.SetActive(false);

		// One main button holds three content groups (play, buy, social) that share it.
		Button main = Btn("MainButton", ships, screen.PressBuyButton);
		screen.button = main;
		GameObject play = Group("PlayContent", main.transform);
		screen.playButtonContent = play;
		Label("Text", play.transform, "Play");
		GameObject buy = Group("BuyContent", main.transform);
		screen.buyButtonContent = buy;
		screen.coinIconHolder = Group("CoinIconHolder", buy.transform);
		// The price icon uses the gem sprite, as do the shop's active and inactive coin sprites
		// set below.
		screen.coinIcon = Img("ShopCoinIcon", screen.coinIconHolder.transform, "Gem");
		screen.priceText = Label("ShopPrice", buy.transform, "");
		GameObject social = Group("SocialContent", main.transform);
		screen.socialButtonContent = social;
		screen.socialText = Label("ShopSocialText", social.transform, "");
		screen.socialIcon = Img("ShopSocialIcon", social.transform, "Facebook");

		// The Watch and Try labels are under Contents/IconAd of the try button.
		Button tryButton = Btn("TryButton", ships, screen.TryBoat);
		screen.tryButton = tryButton.gameObject;
		RectTransform iconAd = Rect("IconAd", Rect("Contents", tryButton.transform));
		Label("Watch", iconAd, "Watch");
		Label("Text", iconAd, "Try");
		// Only the play button's GameObject is stored.
		screen.playButton = Btn("PlayTriedButton", ships, screen.SelectBoatToPlay).gameObject;

		// The exclamation is an Animator with its image as a child.
		screen.exclamationMark = Ui<Animator>("ShopBuyExclamation", ships);
		Img(null, screen.exclamationMark.transform, "Exclamation");

		screen.activeCoinSprite = Art("Gem");
		screen.inactiveCoinSprite = Art("Gem inactive");
		screen.playBtn = Art("Button play");
		screen.playPressedBtn = Art("Button play pressed");
		screen.facebookIcon = Art("Facebook");
		screen.twitterIcon = Art("Twitter");
		screen.instagramIcon = Art("Instagram");
		screen.facebookBtn = Art("Button facebook");
		screen.facebookPressedBtn = Art("Button facebook pressed");
		screen.twitterBtn = Art("Button twitter");
		screen.twitterPressedBtn = Art("Button twitter pressed");
		screen.instagramBtn = Art("Button instagram");
		screen.instagramPressedBtn = Art("Button instagram pressed");
		// Two separate materials on the Standard shader that differ only in name.
		screen.unlockedMaterial = new Material(Shader.Find("Standard"));
		screen.unlockedMaterial.name = "Boat unlocked";
		screen.lockedMaterial = new Material(Shader.Find("Standard"));
		screen.lockedMaterial.name = "Boat locked";

		// The gem offer popup picks the first of these with enough gems: the store's packs, smallest first.
		screen.gemOffers = store.regularOffers;
		// gemOffers is the same array instance as the store's regularOffers, so a change to one
		// array is seen by both screens.
		return screen;
	}

	/// <summary> A boat card: the 3D boat, its name and powers, and a background by lock state. </summary>
	static UIShipSkin BuildShipCard(string name, Transform parent)
	{
		// Ui adds the RectTransform first, so the cast to set the 360×480 size succeeds.
		UIShipSkin card = Ui<UIShipSkin>(name, parent);
		Transform t = card.transform;
		((RectTransform)t).sizeDelta = new Vector2(360f, 480f);
		// The card has its own CanvasGroup.
		t.gameObject.AddComponent<CanvasGroup>();
		card.normalBg = Img("NormalBg", t, "Card").gameObject;
		// The locked background is stored twice, as GameObject and as Image, and holds the locked
		// frame as a child.
		Image lockedBg = Img("LockedBg", t, "Card locked");
		card.lockedBg = lockedBg.gameObject;
		card.lockedBgObj = lockedBg;
		card.lockedFrame = Img("LockedFrame", lockedBg.transform, "Frame");
		card.specialBg = Img("SpecialBg", t, "Card special").gameObject;
		card.affordableLockedFrame = Art("Frame affordable");
		card.expensiveLockedFrame = Art("Frame expensive");
		card.affordableBgColor = Color.white;
		// Expensive locked cards are tinted a 60% grey, affordable ones white.
		card.expensiveBgColor = new Color(0.6f, 0.6f, 0.6f, 1f);
		card.shine = Img("Shine", t, "Shine").transform;
		card.graphicsHolder = Rect("GraphicsHolder", t);
		card.boatTitle = Label("BoatTitle", t, "");
		card.boatDesc = Label("BoatDescription", t, "");
		// The buy effect is a GameEffect with no particle systems and starts inactive.
		GameObject buyEffect = Group("BuyEffect", t);
		card.buyEffect = buyEffect.AddComponent<GameEffect>();
		buyEffect.SetActive(false);

		RectTransform powers = Rect("Powers", t);
		card.powerDescriptionHolder = powers;
		// The power description template sits under Powers and is hidden.
		card.powerDescTemplate = BuildPowerDescription("PowerTemplate", powers);
		card.powerDescTemplate.gameObject.SetActive(false);
		return card;
	}

	// ------------------------------------------------------------------ missions

	static void BuildMissionScreen(Transform root, GuiControl gui)
	{
		// A full screen in the menu order.
		MissionScreen screen = MakeScreen<MissionScreen>("MissionScreen", root, true, true);
		Transform t = screen.transform;
		screen.titleText = Label("MissionTitle", t, "Daily missions");
		screen.bottomText = Label("MissionCountdown", t, "");
		screen.backButton = Btn("MissionBackButton", t, gui.CloseMissionButton);
		// The close button closes the challenge complete popup with false and carries its own
		// Animator.
		Button close = Btn("MissionCloseButton", t, () => gui.CloseChallengeCompletePopup(false));
		close.gameObject.AddComponent<Animator>();
		screen.closeButton = close;
		screen.closeButtonText = Label("MissionCloseText", close.transform, "OK");
		// An ease curve from 0 to 1 with flat ends.
		screen.curve = EaseCurve();
		screen.missionHolder = Rect("Missions", t);
		screen.allCompleteEffect = Img("AllMissionsComplete", t, "All complete").gameObject;
		screen.allCompleteEffect.SetActive(false);
		// The row template is a child of the screen and hidden.
		screen.missionTemplate = BuildMissionRow(t);
		screen.missionTemplate.gameObject.SetActive(false);
	}

	/// <summary> One mission row, which MissionScreen copies three times. </summary>
	static MissionObjectUI BuildMissionRow(Transform parent)
	{
		// The row's frame Image is added to the row object itself and starts with the in-progress
		// sprite.
		MissionObjectUI row = Ui<MissionObjectUI>("MissionTemplate", parent);
		Transform t = row.transform;
		row.frame = t.gameObject.AddComponent<Image>();
		row.completeFrameSprite = Art("Mission frame complete");
		row.inProgressFrameSprite = Art("Mission frame");
		row.frame.sprite = row.inProgressFrameSprite;
		row.missionDescription = Label("MissionDescription", t, "");
		row.completionPercent = Label("MissionProgress", t, "");
		// The end image holds the reward text and gem icon as children.
		row.endButton = Img("MissionEnd", t, "Mission end");
		row.completeEndBtnSprite = Art("Mission end complete");
		row.inProgressEndBtnSprite = Art("Mission end");
		row.rewardText = Label("MissionReward", row.endButton.transform, "");
		row.gemIcon = Img("MissionGem", row.endButton.transform, "Gem");

		RectTransform fillBar = Rect("FillBar", t);
		row.fillBar = fillBar.gameObject;
		row.inProgressBarSprite = Art("Mission bar");
		RectTransform fillArea = Rect("FillArea", fillBar);
		// The fill area is 400×30; MaxFill and Fill both fill it, and Fill, added later, draws
		// over MaxFill.
		fillArea.sizeDelta = new Vector2(400f, 30f);
		row.distanceFillArea = fillArea;
		row.maximumSlider = Stretch(Img("MaxFill", fillArea, "Mission bar new").rectTransform);
		row.distanceSlider = Stretch(Img("Fill", fillArea, "Mission bar").rectTransform);

		// Both groups start active; Completed holds the tick.
		row.inProgressObjects = Group("InProgress", t);
		row.completedObjects = Group("Completed", t);
		Img("Tick", row.completedObjects.transform, "Tick");
		return row;
	}

	// ------------------------------------------------------------------ options

	static void BuildOptions(Transform root, GuiControl gui)
	{
		// closePrevious true but autoOrder false, so it closes the screen before it yet stays out
		// of the menu order.
		OptionsMenu screen = MakeScreen<OptionsMenu>("Options", root, true, false);
		Transform t = screen.transform;
		// The options content sits under Popup/Contents and the title under Contents/Header.
		RectTransform contents = Rect("Contents", Rect("Popup", t));
		Label("Title", Rect("Header", contents), "Settings");
		Btn("OptionsCloseButton", contents, gui.CloseOptionsButton);

		// The sound and vibration buttons carry their label on themselves.
		screen.soundButton = LabelButton("SoundButton", contents, "Sound", screen.SoundButton);
		// Each toggle animator is a child of its label button.
		screen.soundToggleAnimator = Ui<Animator>("SoundToggle", screen.soundButton.transform);
		screen.vibrationButton = LabelButton("VibrationButton", contents, "Vibration", screen.VibrateButton);
		screen.vibrationToggleAnimator = Ui<Animator>("VibrationToggle", screen.vibrationButton.transform);

		screen.sensitivityText = Label("SensitivityText", contents, "Sensitivity");
		// The slider range is 500 to 10000; the value is set without notify before the listener is
		// added, so building the scene does not call SetSensitivity.
		Slider sensitivity = Ui<Slider>("SensitivitySlider", contents);
		sensitivity.minValue = 500f;
		sensitivity.maxValue = 10000f;
		sensitivity.SetValueWithoutNotify(Var.controlSensitivity);
		sensitivity.onValueChanged.AddListener(screen.SetSensitivity);
		screen.sensitivitySlider = sensitivity;

		// Built with no listener; its active and inactive groups are children of it.
		screen.removeAdsButton = Btn("OptionsRemoveAds", contents, null);
		screen.removeAdsActive = Group("RemoveAdsActive", screen.removeAdsButton.transform);
		screen.removeAdsInactive = Group("RemoveAdsInactive", screen.removeAdsButton.transform);

		RectTransform group = Rect("ButtonGroup", contents);
		// Restore purchases has no listener; the other two call GuiControl.
		Button restore = Btn("Restore purchases", group, null);
		Label("Text", restore.transform, "Restore purchases");
		Button eula = Btn("EULA", group, gui.ShowPrivacyInfo);
		Label("Text", eula.transform, "Privacy policy");
		Button reset = Btn("ResetProgressButton", group, gui.ResetProgress);
		Label("Text", reset.transform, "Reset progress");

		// SettingsUI sits on the options screen object and is given the same two buttons as the
		// menu.
		SettingsUI settings = t.gameObject.AddComponent<SettingsUI>();
		settings.SoundButton = screen.soundButton;
		settings.VibrationButton = screen.vibrationButton;
		settings.SoundOn = Art("Sound on");
		settings.SoundOff = Art("Sound off");
		settings.VibrationOn = Art("Vibration on");
		settings.VibrationOff = Art("Vibration off");
		// Off state buttons are tinted mid grey.
		settings.BtnOffColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	/// <summary> A button whose own Text is its label (no image). </summary>
	static Button LabelButton(string name, Transform parent, string text, UnityAction onClick)
	{
		// The Text object itself gets the Button, so clicking the label triggers onClick and its
		// colour transitions tint the text.
		Text label = Label(name, parent, text);
		Button button = label.gameObject.AddComponent<Button>();
		button.targetGraphic = label;
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	// ------------------------------------------------------------------ lucky find

	static void BuildLuckyFind(Transform root)
	{
		// A full screen in the menu order.
		LuckyFindScreen screen = MakeScreen<LuckyFindScreen>("LuckyFind", root, true, true);
		Transform t = screen.transform;
		Label("Title", t, "Lucky find!");

		// The closed box covers the screen until it is tapped.
		CanvasGroup box = Ui<CanvasGroup>("FullscreenBox", t);
		// The box layer carries the Button on the same object as its CanvasGroup, so the whole box
		// is the tap target.
		Button openBox = box.gameObject.AddComponent<Button>();
		openBox.onClick.AddListener(screen.OpenBox);
		Img("MysteryBox", box.transform, "Mystery box");
		Label("TutText", box.transform, "Tap to open");
		screen.boxLayer = box;

		RectTransform contents = Rect("Contents", t);
		RectTransform reward = Rect("LuckyReward", contents);
		screen.currencyHolder = reward;
		// The reward icon and the double icon under BottomTexts are both collected in
		// currencyIcons.
		Image icon = Img("LuckyCurrencyIcon", reward, "Coin");
		screen.valueText = Label("LuckyValue", reward, "");

		RectTransform collect = Rect("CollectButtons", contents);
		// OK collects once and Double collects double; only the double button's object is stored.
		Button reset = Btn("Reset", collect, screen.Collect);
		Label("Text", reset.transform, "OK");
		Button doubleButton = Btn("Double", collect, screen.CollectDouble);
		screen.doubleBtn = doubleButton.gameObject;
		Label("Watch", Rect("IconAd", doubleButton.transform), "Watch");
		RectTransform bottomTexts = Rect("BottomTexts", doubleButton.transform);
		Label("Text", bottomTexts, "Get");
		screen.doubleValueText = Label("LuckyDoubleValue", bottomTexts, "");
		Image doubleIcon = Img("LuckyDoubleIcon", bottomTexts, "Coin");
		screen.currencyIcons = new Image[] { icon, doubleIcon };

		// The first lucky finds pay these, in order; later ones are random.
		screen.startingRewards = new LuckyFindReward[]
		{
			LuckyReward(RewardType.secondCurrency, 20),
			LuckyReward(RewardType.coins, 200),
			LuckyReward(RewardType.secondCurrency, 30)
		};
	}

	/// <summary>
	/// A plain reward record of type and amount.
	/// </summary>
	static LuckyFindReward LuckyReward(RewardType type, int amount)
	{
		LuckyFindReward reward = new LuckyFindReward();
		reward.type = type;
		reward.amount = amount;
		return reward;
	}

	// ------------------------------------------------------------------ popups

	static void BuildChallengeCompletePopup(Transform root, GuiControl gui)
	{
		// A full screen in the menu order.
		MenuScreen screen = MakeScreen<MenuScreen>("ChallengeCompletePopup", root, true, true);
		Transform t = screen.transform;
		screen.title = Label("UnlockedBoatTitle", t, "New boat unlocked!");
		RectTransform shipPos = Rect("UnlockedShipPos", t);
		gui.challangeCompleteShipPos = shipPos;
		UI3DModel model = shipPos.gameObject.AddComponent<UI3DModel>();
		// The 3D model uses the popup's own CanvasGroup, which MakeScreen added; it has no
		// renderers.
		model.canvasGroups = new CanvasGroup[] { t.GetComponent<CanvasGroup>() };
		model.renderers = new MeshRenderer[0];
		// Equip closes the boat popup and then the challenge popup, both with true; Continue does
		// the same with false.
		Button equip = Btn("EquipBoatButton", t, () =>
		{
			gui.CloseBoatPopup(true);
			gui.CloseChallengeCompletePopup(true);
		});
		Label("Text", equip.transform, "Equip");
		Button close = Btn("CloseBoatButton", t, () =>
		{
			gui.CloseBoatPopup(false);
			gui.CloseChallengeCompletePopup(false);
		});
		Label("Text", close.transform, "Continue");
	}

	static void BuildSpecialBoatPopup(Transform root, ShipSkin[] skins)
	{
		// A full screen in the menu order holding a ship card built like the shop's template.
		DuckyPopup screen = MakeScreen<DuckyPopup>("SpecialBoatPopup", root, true, true);
		Transform t = screen.transform;
		screen.title = Label("SpecialBoatTitle", t, "Special boat");
		screen.gradient = Img("SpecialBoatGradient", t, "Gradient").gameObject;
		RectTransform graphics = Rect("SpecialBoatGraphics", t);
		screen.graphicsHolder = graphics.gameObject;
		screen.shipSkin = BuildShipCard("SpecialBoat", graphics);
		// May be null when the skin list is empty.
		screen.shipSkin.skin = SpecialBoat(skins);
		// The buy effect is a plain image that starts inactive.
		screen.buyEffect = Img("SpecialBoatBuyEffect", graphics, "Confetti").gameObject;
		screen.buyEffect.SetActive(false);
		Button buy = Btn("SpecialBoatBuyButton", t, screen.BuyBoat);
		screen.buyButton = buy;
		screen.buyButtonText = Label("SpecialBoatPrice", buy.transform, "");
		screen.gemIcon = Img("SpecialBoatGem", buy.transform, "Gem").gameObject;
		Btn("SpecialBoatCloseButton", t, screen.ClosePopup);
	}

	/// <summary> The boat the special boat popup shows until the game over sets one: the one named Duck,
	/// else the first sold for money, else the first with a power, else the first. </summary>
	static ShipSkin SpecialBoat(ShipSkin[] skins)
	{
		// Three passes in priority order: with skins [A with powers, B sold for money] and no
		// Duck, the second pass returns B although A comes first.
		foreach (ShipSkin skin in skins)
			if (skin != null && skin.name == "Duck")
				return skin;
		foreach (ShipSkin skin in skins)
			if (skin != null && skin.buyForRealCurrency)
				return skin;
		foreach (ShipSkin skin in skins)
			if (skin != null && skin.HasPowers())
				return skin;
		// An empty list gives null.
		return skins.Length > 0 ? skins[0] : null;
	}

	static void BuildOfferPopup(Transform root)
	{
		// It replaces the screen it is opened over (ShowGemOffer sets that screen as its previousMenu and
		// Back reopens it); out of the menu order, so the back button closes it.
		OfferPopup screen = MakeScreen<OfferPopup>("OfferPopup", root, true, false);
		// The offer's contents are under one CanvasGroup, so they fade together.
		Transform t = screen.transform;
		CanvasGroup contents = Ui<CanvasGroup>("OfferContents", t);
		screen.contentCanvasGroup = contents;
		Transform c = contents.transform;
		screen.titleText = Label("OfferTitle", c, "");
		screen.rewardTypeIcon = Img("OfferRewardIcon", c, "Gem");
		screen.rewardAmountText = Label("OfferAmount", c, "");
		// Both piles are built; only one pile of each type exists.
		screen.gemPile = Img("OfferGemPile", c, "Gem pile 3").gameObject;
		screen.coinPile = Img("OfferCoinPile", c, "Coin pile 3").gameObject;
		Button buy = Btn("OfferBuyButton", c, screen.PurchaseOffer);
		screen.buttonImage = buy.GetComponent<Image>();
		screen.rewardCostText = Label("OfferCost", buy.transform, "");
		screen.rewardCostIcon = Img("OfferCostIcon", buy.transform, "Gem").gameObject;
		screen.shineAnim = Ui<Animator>("OfferShine", c);
		Btn("NoThanksButton", c, screen.NoThanksButton);
		screen.fadeCurve = EaseCurve();
	}

	static void BuildIntegrationLoading(Transform root, GuiControl gui)
	{
		// A popup: it neither closes the screen below nor joins the menu order.
		MenuScreen screen = MakeScreen<MenuScreen>("IntegrationLoading", root, false, false);
		Img("Spinner", screen.transform, "Spinner");
		gui.integrationBlockerText = Label("BlockerText", screen.transform, "");
	}

	static void BuildErrorPopup(Transform root, GuiControl gui)
	{
		MenuScreen screen = MakeScreen<MenuScreen>("ErrorPopup", root, false, false);
		gui.errorText = Label("ErrorText", screen.transform, "");
		// The purchaser is looked up once while building and captured by the lambda.
		Purchaser purchaser = UnityEngine.Object.FindObjectOfType<Purchaser>();
		Btn("ErrorOkButton", screen.transform, () =>
		{
			// At click time The.purchaser is preferred, the captured one is the fallback, and with
			// neither the button does nothing.
			if (The.purchaser != null)
				The.purchaser.CloseErrorPopup();
			else if (purchaser != null)
				purchaser.CloseErrorPopup();
		});
	}

	static void BuildExitPopup(Transform root, GuiControl gui)
	{
		// A popup with a quit and a cancel button on GuiControl.
		MenuScreen screen = MakeScreen<MenuScreen>("ExitPopup", root, false, false);
		Label("ExitText", screen.transform, "Quit the game?");
		Btn("ExitYesButton", screen.transform, gui.CloseGame);
		Btn("ExitNoButton", screen.transform, gui.CancelQuit);
	}

	static void BuildRateUs(Transform root)
	{
		// A full screen in the menu order.
		RateUs screen = MakeScreen<RateUs>("RateUs", root, true, true);
		Transform t = screen.transform;
		Label("Title", t, "Do you like the game?");
		screen.description = Label("description", t, "Tap the stars to rate");
		screen.fullStar = Art("Star full");
		screen.emptyStar = Art("Star empty");

		RectTransform stars = Rect("Stars", t);
		// Five stars, each a button whose own image is the star icon.
		screen.stars = new RateUs.Star[5];
		for (int i = 0; i < 5; i++)
		{
			// A copy per pass: the lambdas would otherwise share the loop variable i and every
			// star would call StarClick(5).
			int id = i;
			Button button = Btn("Star" + (i + 1), stars, () => screen.StarClick(id));
			RateUs.Star star = new RateUs.Star();
			star.icon = button.GetComponent<Image>();
			// Every star starts with the empty star sprite.
			star.icon.sprite = screen.emptyStar;
			star.animator = button.gameObject.AddComponent<Animator>();
			screen.stars[i] = star;
		}

		RectTransform pre = Rect("preRate", t);
		screen.preRateBottom = pre.gameObject;
		// The pre-rate cancel label gets a CanvasGroup stored as cancelButton.
		Button preCancel = LabelButton("cancel", pre, "Not now", screen.CloseMenu);
		screen.cancelButton = preCancel.gameObject.AddComponent<CanvasGroup>();

		// The post-rate bottom starts inactive; it holds a second object named "cancel", so that
		// name is not unique under the screen.
		RectTransform post = Rect("postRate", t);
		screen.postRateBottom = post.gameObject;
		Button rate = Btn("RateUsBtn", post, screen.OpenStore);
		Label("Text", rate.transform, "Rate");
		LabelButton("cancel", post, "Not now", screen.CloseMenu);
		post.gameObject.SetActive(false);
	}

	static void BuildRevivePopup(Transform root, GuiControl gui)
	{
		// A popup outside the menu order.
		MenuScreen screen = MakeScreen<MenuScreen>("RevivePopup", root, false, false);
		Image bar = Img("ReviveBar", screen.transform, "Bar");
		// A filled image starting full (fillAmount 1).
		bar.type = Image.Type.Filled;
		bar.fillAmount = 1f;
		gui.reviveBar = bar;
		Btn("ReviveButton", screen.transform, gui.RevivePlayer);
		Btn("ReviveCancelButton", screen.transform, gui.CancelRevive);
	}

	static void BuildPowerUpPopup(Transform root, GuiControl gui)
	{
		// A popup with a title, a description and a close button.
		MenuScreen screen = MakeScreen<MenuScreen>("PowerUpPopup", root, false, false);
		screen.title = Label("PowerUpTitle", screen.transform, "Safe race");
		screen.description = Label("PowerUpDescription", screen.transform, "A boat with the Unsinkable power flips back over instead of sinking.");
		Btn("PowerUpCloseButton", screen.transform, gui.CloseUnsinkablePopup);
	}

	/// <summary> The offline coins popup; its texts and buttons belong to the world's OfflineBonus. </summary>
	static void BuildOfflineCoins(Transform root, GuiControl gui)
	{
		// A popup outside the menu order; its buttons get their listeners from OfflineBonus below.
		MenuScreen screen = MakeScreen<MenuScreen>("OfflineCoins", root, false, false);
		Transform t = screen.transform;
		screen.title = Label("OfflineCoinsTitle", t, "While you were away");
		Text gained = Label("OfflinePointsGained", t, "0");
		Transform coin = Img("OfflineCoin", t, "Coin").transform;
		Button doubleButton = Btn("OfflineDoubleButton", t, null);
		Text doubleText = Label("OfflineDoubleText", doubleButton.transform, "0");
		Button collect = Btn("OfflineCollectButton", t, null);
		Label("Text", collect.transform, "Collect");

		// Looks for an OfflineBonus the world already holds.
		OfflineBonus bonus = UnityEngine.Object.FindObjectOfType<OfflineBonus>();
		if (bonus == null)
		{
			// The world carries OfflineBonus; should it not, it sits on the canvas (it must be awake from
			// the start: the loading screen calls it).
			bonus = root.gameObject.AddComponent<OfflineBonus>();
		}
		// The popup's texts, coin and double button go to OfflineBonus, not to GuiControl.
		bonus.pointsGained = gained;
		bonus.doublePointsText = doubleText;
		bonus.coinPosition = coin;
		bonus.doublePointsButton = doubleButton;
		// Both listeners call the OfflineBonus found or added above.
		doubleButton.onClick.AddListener(bonus.DoublePointsButton);
		collect.onClick.AddListener(bonus.ClosePopup);
	}

	// ------------------------------------------------------------------ always-on parts

	/// <summary> The top panel: coins, gems, the level and the distance bar with the best distance. </summary>
	static void BuildTopPanel(Transform root, GuiControl gui)
	{
		// The top panel is a plain rect under the canvas, outside every screen.
		RectTransform top = Rect("TopPanel", root);
		gui.topPanel = top.gameObject;

		// Currency holds the coin and gem holders, each an Animator with an icon and a count.
		Animator currency = Ui<Animator>("Currency", top);
		gui.currencyAnimator = currency;
		Animator coins = Ui<Animator>("CoinsHolder", currency.transform);
		gui.primaryCurrencyAnimator = coins;
		gui.primaryCurencyImage = Img("CoinIcon", coins.transform, "Coin");
		gui.primaryCurrencyText = Label("Coins", coins.transform, "0");
		Animator gems = Ui<Animator>("GemsHolder", currency.transform);
		gui.secondaryCurrencyAnimator = gems;
		gui.SecondaryCurrencyImage = Img("GemIcon", gems.transform, "Gem");
		gui.secondaryCurrencyText = Label("Gems", gems.transform, "0");

		Animator progress = Ui<Animator>("ProgressBar", top);
		gui.progressBarAnimator = progress;
		Label("LevelTitle", progress.transform, "Level");
		gui.stageText = Label("Level", progress.transform, "1");
		// The distance bar is 500×20; its fill stretches to that size and the best marker is
		// 10×30, taller than the bar.
		RectTransform fillArea = Rect("DistanceFillArea", progress.transform);
		fillArea.sizeDelta = new Vector2(500f, 20f);
		gui.distanceFillArea = fillArea;
		gui.distanceSlider = Stretch(Img("DistanceFill", fillArea, "Bar").rectTransform);
		RectTransform best = Img("BestDistance", fillArea, "Best marker").rectTransform;
		best.sizeDelta = new Vector2(10f, 30f);
		gui.bestPositionRect = best;

		// The place text is a direct child of the top panel and has its own Animator.
		gui.racePositionText = Label("RacePosition", top, "1st");
		gui.racePositionText.gameObject.AddComponent<Animator>();
	}

	/// <summary> The in-game texts and effects: the coin popup over the boat, perfect landing text,
	/// follow popup, screen flash, level up effect. </summary>
	static void BuildInGameEffects(Transform root, GuiControl gui)
	{
		// A stretched holder for the coin popup, which carries an Animator and a WorldToCanvasRect
		// on the same object.
		RectTransform holder = Rect("CoinAddEffects", root);
		Stretch(holder);
		CoinAddEffect coinAdd = Ui<CoinAddEffect>("CoinAddEffect", holder);
		coinAdd.anim = coinAdd.gameObject.AddComponent<Animator>();
		coinAdd.worldToCanvasRect = coinAdd.gameObject.AddComponent<WorldToCanvasRect>();
		coinAdd.text = Label("CoinAddText", coinAdd.transform, "+0");
		gui.coinAddEffect = coinAdd;

		// Starts empty and has a CanvasGroup.
		Text perfect = Label("PerfectText", root, "");
		perfect.gameObject.AddComponent<CanvasGroup>();
		gui.perfectText = perfect;

		// The follow popup is stored as its CanvasGroup, not as its image.
		Image followPopup = Img("FollowPopup", root, "Popup");
		gui.followPopup = followPopup.gameObject.AddComponent<CanvasGroup>();
		gui.followPopupText = Label("FollowPopupText", followPopup.transform, "");

		// A stretched group holding the glow image.
		CanvasGroup challengeBackground = Ui<CanvasGroup>("ChallengeCompleteBG", root);
		Stretch(challengeBackground.GetComponent<RectTransform>());
		Img("ChallengeCompleteGlow", challengeBackground.transform, "Glow");
		gui.challangeCompleteBG = challengeBackground;

		// A stretched image with no sprite that starts inactive.
		Image flash = Img("ScreenFlash", root, null);
		Stretch(flash.rectTransform);
		flash.gameObject.SetActive(false);
		gui.screenFlash = flash;
		// The flash curve rises from 0 to its peak of 1 at 0.2 and falls back to 0 at 1.
		gui.screenFlashCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f));

		// The level up effect is a GameEffect with a one-second particle burst, starting inactive.
		GameObject levelUp = Group("GuiLevelUpEffect", root);
		gui.levelUpEffect = EffectOn(levelUp, 1f);
		levelUp.SetActive(false);

		// Fully opaque gradient from red at 0 through yellow at 0.5 to green at 1, so a value of
		// 0.25 lies between red and yellow.
		Gradient fuel = new Gradient();
		fuel.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.yellow, 0.5f), new GradientColorKey(Color.green, 1f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
		gui.fuelGradient = fuel;
	}

	/// <summary> The first run's tutorial UI: the world's Tutorial drives it, GuiControl hides it at game over. </summary>
	static void BuildTutorialUi(Transform root, GuiControl gui)
	{
		// The tutorial UI is stretched over the canvas and stored on GuiControl.
		RectTransform ui = Rect("TutorialUI", root);
		Stretch(ui);
		gui.tutorialUI = ui.gameObject;
		// The air text and the heading are built but given to neither GuiControl nor Tutorial.
		Label("tutorialText Air", ui, "Hold to flip");
		Label("TutorialHeading", Rect("TutorialHeading", ui), "Practice race");
		Text text = Label("TutorialText", ui, "Hold to speed up");
		text.gameObject.AddComponent<CanvasGroup>();
		Animator hand = Ui<Animator>("HoldHand", ui);
		Img(null, hand.transform, "Hand");
		Animator flip = Ui<Animator>("FlipTutorial", ui);
		Label("FlipTutorialText", flip.transform, "Hold to flip!");
		Animator line = Ui<Animator>("TutorialLine", ui);
		Img(null, line.transform, "Steer line");
		CanvasGroup complete = Ui<CanvasGroup>("TutorialComplete", ui);
		Label("TutorialCompleteText", complete.transform, "Tutorial complete");
		// The completion group starts inactive.
		complete.gameObject.SetActive(false);

		// Without a Tutorial in the world the UI is still built and held only by GuiControl.
		Tutorial tutorial = UnityEngine.Object.FindObjectOfType<Tutorial>();
		if (tutorial != null)
		{
			tutorial.tutorialObject = ui.gameObject;
			tutorial.tutorialText = text;
			tutorial.tutorialHandHold = hand;
			tutorial.flipTutorialAnimator = flip;
			tutorial.TutorialLine = line;
			tutorial.tutorialComplete = complete;
		}
	}

	/// <summary> The debug console and the debug menu's sliders (shown by SetupDebugMenu in a debug build). </summary>
	static void BuildDebugMenu(Transform root, GuiControl gui)
	{
		// The console starts inactive with an empty text.
		RectTransform console = Rect("DebugConsole", root);
		gui.debugConsole = console.gameObject;
		gui.debugConsloeText = Label("DebugConsoleText", console, "");
		console.gameObject.SetActive(false);

		RectTransform menu = Rect("DebugMenu", root);
		gui.debugMenu = menu.gameObject;
		Transform m = menu;
		// The out arguments write each text straight into its GuiControl field.
		gui.debugSensitivitySlider = DebugSlider("Sensitivity", m, 0f, 10000f, gui.SetSensitivity, out gui.debugSensitivityText);
		gui.debugMaxAngleSlider = DebugSlider("MaxAngle", m, 0f, 90f, gui.SetMaxAngle, out gui.debugMaxAngleText);
		gui.debugAirSensitivitySlider = DebugSlider("AirSensitivity", m, 0f, 5000f, gui.SetAirSensitivity, out gui.debugAirSensitivityText);
		gui.debugDragSlider = DebugSlider("Drag", m, 0f, 10f, gui.SetDrag, out gui.debugDragText);
		gui.debugSpeedMultiplierSlider = DebugSlider("SpeedMultiplier", m, 0f, 20f, gui.SetSpeedMultiplier, out gui.debugSpeedMultiplierText);
		gui.debugMinSpeedSlider = DebugSlider("MinSpeed", m, 0f, 20f, gui.SetMinSpeed, out gui.debugminSpeedText);
		gui.debugAccelerationSlider = DebugSlider("Acceleration", m, 0f, 5000f, gui.SetAcceleration, out gui.debugAccelerationText);
		gui.debugBoostSlider = DebugSlider("Boost", m, 0f, 20f, gui.SetBoost, out gui.debugBoostText);
		gui.debugTutorialSlowdownSlider = DebugSlider("TutorialSlowdown", m, -5f, 5f, gui.SetSlowdown, out gui.debugTutorialSlowdownText);
		gui.debugJumpMultiplierSlider = DebugSlider("JumpMultiplier", m, 0f, 5f, gui.SetJumpBoost, out gui.debugJumpMultiplierText);
		// Max angle moves in whole numbers and starts at Pawn.maxAngle; set without notify, so
		// SetMaxAngle is not called at build.
		gui.debugMaxAngleSlider.wholeNumbers = true;
		gui.debugMaxAngleSlider.SetValueWithoutNotify(Pawn.maxAngle);

		// Only the no-ads toggle is stored; the other two toggles just call their handlers.
		gui.disableAdsToggle = DebugToggle("NoAdsToggle", m, gui.ToggleAds);
		DebugToggle("PerfectToggle", m, gui.TogglePerfectCheat);
		DebugToggle("GodmodeToggle", m, gui.ToggleGodmodeCheat);
		// An image with no sprite.
		gui.gdprState = Img("GdprState", m, null);
		Btn("AddCoinsButton", m, gui.AddCoinsCheat);
		Btn("AddGemsButton", m, gui.AddSecondCurrencyCheat);
		Btn("AllBoatsButton", m, gui.AddAllShips);
		Btn("ClearBoatsButton", m, gui.ClearAllShips);
		Btn("SkipLevelButton", m, gui.DebugSkipLevel);
		Btn("MediationSuiteButton", m, gui.ShowMediationSuite);
		Btn("DebugConsoleButton", m, gui.ToggleDebugConsole);
		// The debug menu starts inactive.
		menu.gameObject.SetActive(false);
	}

	/// <summary> A debug slider (with its range, so the setter gets the game's own values) and its text. </summary>
	static Slider DebugSlider(string name, Transform parent, float min, float max, UnityAction<float> setter, out Text text)
	{
		// The slider is named "Debug" + name + "Slider", e.g. DebugDragSlider, and its text is a
		// sibling under the same parent.
		Slider slider = Ui<Slider>("Debug" + name + "Slider", parent);
		slider.minValue = min;
		slider.maxValue = max;
		slider.onValueChanged.AddListener(setter);
		// The text starts as the bare name.
		text = Label("Debug" + name + "Text", parent, name);
		return slider;
	}

	static Toggle DebugToggle(string name, Transform parent, UnityAction<bool> onChange)
	{
		// The handler receives the toggle's new on/off value.
		Toggle toggle = Ui<Toggle>(name, parent);
		toggle.onValueChanged.AddListener(onChange);
		return toggle;
	}

	/// <summary> The layers over everything: the fades, the loading screen, the input blocker and the
	/// play button. </summary>
	static void BuildOverlays(Transform root, GuiControl gui)
	{
		// The whole-screen play button: the first tap starts the run.
		Button play = Btn("PlayButton", root, gui.StartGame);
		// A stretched, fully transparent image still catches taps over the whole canvas; it lies
		// under the fade, loading screen and blocker built after it.
		Stretch(play.GetComponent<RectTransform>());
		play.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		gui.playButton = play.gameObject;

		// Transparent black at first; its Animator is on the same object.
		Image fade = Img("Fade", root, null);
		Stretch(fade.rectTransform);
		fade.color = new Color(0f, 0f, 0f, 0f);
		gui.fadeImage = fade;
		gui.fadeAnimator = fade.gameObject.AddComponent<Animator>();

		// Stretched, with no sprite, starting inactive.
		GameObject telbetorFade = Img("TelbetorFade", root, null).gameObject;
		Stretch(telbetorFade.GetComponent<RectTransform>());
		telbetorFade.SetActive(false);
		gui.telbetorFade = telbetorFade;

		// The loading screen: its bar fills across its parent's width.
		CanvasGroup loading = Ui<CanvasGroup>("LoadingScreen", root);
		// Stretched over the canvas and starting inactive.
		Stretch(loading.GetComponent<RectTransform>());
		Img("LoadingBackground", loading.transform, "Loading");
		Label("LoadingText", loading.transform, "Loading...");
		RectTransform barBack = Img("LoadingBarBack", loading.transform, "Bar back").rectTransform;
		barBack.sizeDelta = new Vector2(600f, 30f);
		// The bar is stretched to its 600×30 back, so it has the back's size.
		gui.loadingBar = Stretch(Img("LoadingBar", barBack, "Bar").rectTransform);
		loading.gameObject.SetActive(false);
		gui.loadingScreen = loading.gameObject;

		// Built last, so when active this transparent image covers every other UI object.
		Image blocker = Img("InteractivityBlocker", root, null);
		Stretch(blocker.rectTransform);
		blocker.color = new Color(0f, 0f, 0f, 0f);
		blocker.gameObject.SetActive(false);
		gui.interactivityBlocker = blocker.gameObject;
	}

	/// <summary> The coin or gem that flies into the top panel (GuiControl copies it into the canvas). </summary>
	static CurrencyParticle BuildCurrencyParticle()
	{
		// A separate root object, not under the canvas.
		GameObject go = SceneKit.Obj("CurrencyParticle", null, typeof(RectTransform));
		((RectTransform)go.transform).sizeDelta = new Vector2(60f, 60f);
		// The particle has its own Canvas with override sorting, so its draw order is set
		// independently of the canvas it is placed in.
		CurrencyParticle particle = go.AddComponent<CurrencyParticle>();
		particle.canvas = go.AddComponent<Canvas>();
		particle.canvas.overrideSorting = true;
		particle.shadowImage = Img("Shadow", go.transform, "Coin");
		particle.image = Img("Icon", go.transform, "Coin");
		particle.targetCurve = EaseCurve();
		// The scale starts at 1, grows to 1.2 at 0.8 and ends at 0.6.
		particle.scaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.8f, 1.2f), new Keyframe(1f, 0.6f));
		// Turned into a prefab only after all its parts are set.
		Engine.MakePrefab(go);
		return particle;
	}

	// ------------------------------------------------------------------ helpers

	/// <summary> A menu screen: a RectTransform filling the canvas, a CanvasGroup to fade and an Animator
	/// for its Open/Close animations. Hidden until opened (SetupMenuScreens hides every screen).
	/// closePrevious: opening it closes the other screens (false for popups over a screen); autoOrder: it
	/// takes part in the current/previous menu order (false for popups, so Back closes them). </summary>
	static T MakeScreen<T>(string name, Transform canvas, bool closePrevious, bool autoOrder) where T : MenuScreen
	{
		// The RectTransform, CanvasGroup and Animator are added before T, so T's anim field can be
		// taken from GetComponent.
		GameObject go = SceneKit.Obj(name, canvas, typeof(RectTransform), typeof(CanvasGroup), typeof(Animator));
		Stretch((RectTransform)go.transform);
		T screen = go.AddComponent<T>();
		screen.anim = go.GetComponent<Animator>();
		screen.closePreviousMenu = closePrevious;
		screen.autoOrder = autoOrder;
		// The object is made inactive only after the component and its two flags are set.
		go.SetActive(false);
		return screen;
	}

	/// <summary> A GameEffect prefab that removes itself once its short particle burst is over. </summary>
	static GameEffect EffectPrefab(string name, float duration)
	{
		// A root object made into a prefab after the effect is built.
		GameObject go = SceneKit.Obj(name, null, typeof(RectTransform));
		GameEffect effect = EffectOn(go, duration);
		Engine.MakePrefab(go);
		return effect;
	}

	static GameEffect EffectOn(GameObject go, float duration)
	{
		// Adds the GameEffect to the given object and one child named Particles with the particle
		// system.
		GameEffect effect = go.AddComponent<GameEffect>();
		ParticleSystem particles = SceneKit.Ui<ParticleSystem>("Particles", go.transform);
		ParticleSystem.MainModule main = particles.main;
		// A single, non-looping burst whose particles live as long as it runs: duration 1 gives a
		// one-second burst of particles that last one second.
		main.loop = false;
		main.duration = duration;
		main.startLifetime = duration;
		effect.particleSystems = new ParticleSystem[] { particles };
		return effect;
	}

	static RectTransform Rect(string name, Transform parent)
	{
		// Every rect is made through SceneKit.Ui, so it is a RectTransform under the parent.
		return SceneKit.Ui<RectTransform>(name, parent);
	}

	static T Ui<T>(string name, Transform parent) where T : Component
	{
		return SceneKit.Ui<T>(name, parent);
	}

	static GameObject Group(string name, Transform parent)
	{
		// A rect used only as a container; the GameObject is returned.
		return Rect(name, parent).gameObject;
	}

	static Text Label(string name, Transform parent, string text)
	{
		// A Text child with its text set.
		Text label = SceneKit.Ui<Text>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary> An image showing the blank sprite of that name (none if null); named after the sprite
	/// when no name is given. </summary>
	static Image Img(string name, Transform parent, string sprite)
	{
		// With a null name the object is named after its sprite; with a null sprite it has no art.
		Image image = SceneKit.Ui<Image>(name ?? sprite, parent);
		if (sprite != null)
			image.sprite = Art(sprite);
		return image;
	}

	/// <summary> A button as the engine makes one: an Image with a Button, the image its target graphic. </summary>
	static Button Btn(string name, Transform parent, UnityAction onClick)
	{
		// Every button shares the one "Button" sprite from the cache.
		Image image = SceneKit.Ui<Image>(name, parent);
		image.sprite = Art("Button");
		Button button = image.gameObject.AddComponent<Button>();
		// The image is the target graphic, so its colour changes on press.
		button.targetGraphic = image;
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	static RectTransform Stretch(RectTransform rect)
	{
		// Anchors at the parent's corners with zero size delta make the rect the same size as its
		// parent: under a 600×30 parent it is 600×30.
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		rect.anchoredPosition = Vector2.zero;
		return rect;
	}

	static AnimationCurve EaseCurve()
	{
		// Flat tangents at both keys make it start and end slowly between 0 and 1.
		return new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));
	}

	/// <summary> Blank art: one small sprite per name. </summary>
	static Sprite Art(string name)
	{
		Sprite sprite;
		// A name seen for the first time makes a new 4×4 texture and a sprite over all of it,
		// pivot in the middle; later calls return the cached one.
		if (!sprites.TryGetValue(name, out sprite))
		{
			Texture2D texture = new Texture2D(4, 4);
			texture.name = name;
			sprite = Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			sprites[name] = sprite;
		}
		return sprite;
	}
}
