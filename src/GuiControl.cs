/*
 * Runs the game's screens, HUD and end-of-run flow. Awake wires the named menu screens into fields
 * and loads or initialises shop data, and Start shows the loading bar, starts ads or the promo
 * request, rolls the mystery-box run and opens the first menu. While racing, Update drives the
 * distance slider and position label. GameOver then adds earnings and stats and, through the
 * lucky-find or mission screens, reaches ShowGameOver, which may show an interstitial before it
 * builds the result panel. Collecting coins flies currency particles to the counters, and
 * ResetGame then reloads the scene; state is shared through static Var and The fields.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using Telbetor;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Rennotra.Math;
using Heyzap;
using GameAnalyticsSDK;

/// <summary>
/// Registered as The.guiControl in Awake so other scripts can reach it. Many of the private bool
/// flags below are only ever set to true in this class, so each step they guard runs once per
/// instance of this component.
/// </summary>
public class GuiControl : MonoBehaviour
{
	public Canvas mainCanvas;
	public Animator backgroundFadeAnimator;
	public Camera UICamera;
	public GameObject interactivityBlocker;
	public GameObject playButton;
	/// <summary>
	/// Last requested state of the background fade. Update calls Show/HideBackgroundFade every
	/// frame, and this flag makes them fire an animator trigger only when the state changes, unless
	/// force is passed.
	/// </summary>
	bool backgroundFadeVisible;
	/// <summary>
	/// Both start true to match panels that begin visible, so the first Hide call fires its trigger
	/// and a repeated Hide or Unhide is ignored.
	/// </summary>
	bool currencyVisible = true;
	bool progressBarVisible = true;

	[Header ("Currency")]
	public Sprite activeCoinSprite;
	public Sprite inactiveCoinSprite;
	public Sprite activeGemSprite;
	public Sprite inactiveGemSprite;
	public Animator currencyAnimator;
	public Animator primaryCurrencyAnimator;
	public Animator secondaryCurrencyAnimator;
	public Text primaryCurrencyText;
	public Text secondaryCurrencyText;
	public CurrencyParticle currencyParticle;
	public Image primaryCurencyImage;
	public Image SecondaryCurrencyImage;

	[Header ("Loading Screen")]
	public GameObject loadingScreen;
	public RectTransform loadingBar;
	/// <summary>
	/// True from ShowLoadingScreen until the LoadingScreen coroutine finishes its fade-out.
	/// </summary>
	internal bool loadingScreenEnabled;

	[Header ("Game Over")]
	public RectTransform telbetorSquarePoint;
	public RectTransform gameOverContents;
	public Animator gameOverCupAnimator;
	public Transform GameOverCupCenter;
	public Text GameOverFirstPlaceDesc;
	public Text GameOverSimplePlaceDesc;
	public Text gameOverCrashDesc;
	public Text GameOverDistance;
	public Text GameOverTotalScore;
	public Button gameOverRemoveAdsButton;
	public GameObject GameOverRemoveAdsShine;
	public GameObject GameOverRemoveAdsPurchased;
	public GameObject gameOverDuckyButton;
	public GameObject gameOverBuyBoatButton;
	public GameObject gameOverTryBoatButton;
	public GameObject gameOverGemsForAdsButton;
	public Transform gameOverGemsForAdsGem;
	public Transform gameOverGemsForFollowGem;
	public GameObject gameOverGemsForFollowButton;
	public Image gameOverFollowNetworkImage;
	public Text gameOverFollowCompanyText;
	public Text gameOverGemsForAdText;
	public Text gameOverGemsForFollowText;
	public Text gameOverTryBoatName;
	public Transform gameOverTryButtonGraphicsHolder;
	public Text gameOverBuyCost;
	public Text gameOverBuyBoatName;
	public Transform  gameOverBuyButtonGraphicsHolder;
	public GameObject GameOverBuyDiamondIcon;
	public GameObject  gameOverBuyBoatShine;
    public Button GameOverDoubleButton;
	public GameObject  GameOverDoubleShine;
    public Button GameOverPointsButton;
	public Image gameOverDoubleCoinIcon;
	public Text GameOverDoubleText;
	public Text GameOverTitle;
	public Transform gameOverCoinStart;
	public Transform gameOverDoubleCoinStart;
	public Image reviveBar;
	public Transform challangeCompleteShipPos;
	public GameEffect levelUpEffect;
	public GameObject freeUpgradeButton;
	public GameObject gameOverCrashedHolder;
	public GameObject gameOverPlaceHolder;
	public GameObject gameOverFirstPlaceHolder;
	public GameObject gameOverTutorialHolder;
	public GameObject gameOverEarningsHolder;
	public GameObject gameOverSmallButtonHolder;
	public Button gameOverLeaderboardsButton;
	public Button gameOverSocialButton;
	public Button gameOverTwitterButton;
	public Image gameOverSocialButtonIcon;
	public GameObject doubleButtonShine;

	[Header ("In Game")]
	public GameObject topPanel;
	public Animator progressBarAnimator;
	public CoinAddEffect coinAddEffect;
	/// <summary>
	/// The most recent "+N" popup; CreateCoinAddEffect tells it to disappear before cloning a new
	/// one, so only one is current at a time.
	/// </summary>
	private CoinAddEffect currentCoinAddEffect;
	public Image screenFlash;
	public AnimationCurve screenFlashCurve;
	public Animator fadeAnimator;
	public Image fadeImage;
	public Text followPopupText;
	public CanvasGroup followPopup;
	public CanvasGroup challangeCompleteBG;
	public Gradient fuelGradient;
	public Text offlineCoinsPerH;
	public Text perfectText;
	public Text stageText;
	public Text racePositionText;
	/// <summary>
	/// Anchored y given to gameOverContents when the tutorial run ends, replacing the layout used
	/// after normal races.
	/// </summary>
	public float tutorialGameOverOffset = -270f;

	[Header("Tutorial")]
	public GameObject tutorialUI;

	[Header ("Distance Bar")]
	public RectTransform distanceFillArea;
	public RectTransform distanceSlider;
	public RectTransform bestPositionRect;

	[Header ("Integrations")]
	public Text integrationBlockerText;
	public GameObject telbetorFade;
	public Text errorText;
	/// <summary>
	/// DoublePoints clears this for one second; while it is false, DoublePoints and BackButton
	/// return at once, which debounces repeated taps.
	/// </summary>
	bool canCollectCoins = true;
	/// <summary>
	/// LeanTween id of the pending fade-out of perfectText, or -1 before the first message.
	/// Cancelling it lets a new message stay visible for its full 0.8 s instead of fading early.
	/// </summary>
	int closePerfectID = -1;

	[Header("Debug menu")]
	public GameObject debugConsole;
	public GameObject debugMenu;
	public Text debugConsloeText;
	public Text debugSensitivityText;
	public Slider debugSensitivitySlider;
	public Text debugMaxAngleText;
	public Slider debugMaxAngleSlider;
	public Text debugAirSensitivityText;
	public Slider debugAirSensitivitySlider;
	public Text debugDragText;
	public Slider debugDragSlider;
	public Text debugSpeedMultiplierText;
	public Slider debugSpeedMultiplierSlider;
	public Text debugminSpeedText;
	public Slider debugMinSpeedSlider;
	public Text debugAccelerationText;
	public Slider debugAccelerationSlider;
	public Text debugBoostText;
	public Slider debugBoostSlider;
	public Text debugTutorialSlowdownText;
	public Slider debugTutorialSlowdownSlider;
	public Text debugJumpMultiplierText;
	public Slider debugJumpMultiplierSlider;
	public Toggle disableAdsToggle;
	public Image gdprState;
	public ShipSkin testSkin;

	/// <summary>
	/// Set by the first CollectPoints call; after that it blocks further collection and every
	/// social or rate button.
	/// </summary>
	internal bool coinsCollected;
	bool reviveShown;
    int prevPlayerPosition;
	/// <summary>
	/// Set on GameOver's first pass after the tutorial, so stats and challenge checks are counted
	/// once even though CloseChallengeCompletePopup calls GameOver again.
	/// </summary>
	bool challangesShow;
	bool luckyFindShown = false;
	/// <summary>
	/// Total coins at the last Refresh; the primary counter flashes only when the total has grown
	/// since then.
	/// </summary>
	double oldScore;
	/// <summary>
	/// Makes GameOver add the run's score and place bonus to the total only once, however many
	/// times GameOver is entered.
	/// </summary>
	bool scoreAdded;
	/// <summary>
	/// LeanTween id of the blocker's 10-second auto-close, cancelled when ShowBlocker is called
	/// again.
	/// </summary>
	int popupID = -1;
	int reviveID = -1;
	internal bool fading;
	/// <summary>
	/// Reported as the run's earnings in the progression event that ResetGame sends; CollectPoints
	/// overwrites the starting value with the collected score.
	/// </summary>
	double scoreGained = 10;
	public enum FollowMessage
	{
		Landing,
		LandingPerfect,
		FlipCount
	}
	public enum SocialType
	{
		None,
		Rate,
		Facebook,
		Instagram,
		Twitter
	}
	[HideInInspector]
	public bool interstitialShown = false;
	internal ShopMenu shopMenu;
	internal StoreScreen storeMenu;
	internal MissionScreen missionScreen;
	internal LuckyFindScreen luckyFindScreen;
	internal OptionsMenu optionsMenu;
	internal MenuScreen chellangeCompletePopup;
	internal DuckyPopup specialBoatPopup;
	internal MainMenu mainScreen;
	internal MenuScreen inGameScreen;
	internal MenuScreen gameOverMenu;
	internal OfferPopup offerPopup;
	ShipSkin currentlyUnlockedSkin;
	/// <summary>
	/// Handshake for social links. UseSocial sets clikedSocialButton, and OnApplicationPause turns
	/// it into launchedApp when the app loses focus. UseSocial's delayed callback then reads
	/// launchedApp as proof that the link opened, and clears it.
	/// </summary>
	bool launchedApp;
	bool clikedSocialButton;
	[HideInInspector]
	public bool telbetorSquareActive;
	/// <summary>
	/// Filled by SetupGemsForSocialButton with the chosen network's links and read by
	/// GemsForFollow; both stay empty until a network is picked.
	/// </summary>
	string socialWebLink = string.Empty;
	string socialAppLink = string.Empty;
	bool socialHasApp;
	Coroutine socialCoroutine;
	[HideInInspector]
	public ShipSkin skinToUnlock;

	void Awake()
	{
		Application.targetFrameRate = 120;
		The.guiControl = this;
		Ads.waititngForAd = false;
		coinAddEffect.gameObject.SetActive(false);
		topPanel.gameObject.SetActive(true);
		// Must run before the GetByName lookups below. Each cast throws InvalidCastException if
		// the screen under that name is not of the expected type.
		MenuScreen.SetupMenuScreens(transform);
		mainScreen = (MainMenu)MenuScreen.GetByName("MainScreen");
		inGameScreen = MenuScreen.GetByName("InGame");
		gameOverMenu = MenuScreen.GetByName("GameOver");
		storeMenu = (StoreScreen)MenuScreen.GetByName("Store");
		shopMenu = (ShopMenu)MenuScreen.GetByName("Shop");
		missionScreen = (MissionScreen)MenuScreen.GetByName("MissionScreen");
		optionsMenu = (OptionsMenu)MenuScreen.GetByName("Options");
		luckyFindScreen = (LuckyFindScreen)MenuScreen.GetByName("LuckyFind");
		chellangeCompletePopup = MenuScreen.GetByName("ChallengeCompletePopup");
		specialBoatPopup = (DuckyPopup)MenuScreen.GetByName("SpecialBoatPopup");
		offerPopup = (OfferPopup)MenuScreen.GetByName("OfferPopup");

		The.shopMenu = shopMenu;
		The.missionScreen = missionScreen;
		The.missionScreen.GenerateMissions();

		// Without the recievedUpdate2 flag, the shop state is rebuilt: only the default ship is
		// owned and selected, the flip and score records are zeroed, and the flag is saved so this
		// happens once. Otherwise the saved shop data is loaded.
		if (!Var.recievedUpdate2) {
			Var.boughtShips = new List<string>(new string[] { Var.defaultAndroidShip});
			Var.selectedShipName = Var.defaultAndroidShip;
			Var.recievedUpdate2 = true;
			Var.flipCount = 0;
			Var.perfectLandingStreak = 0;
			Var.bestFlipsInRun = 0;
			Var.bestEndOfRunScore = 0;
			Var.SaveShopData ();
		} else
			Var.LoadShopData ();

		EnableInteractivity();
	}


	public void StartAds ()
	{
		// Consent is assumed outside GDPR countries. The resulting flag is passed to Heyzap before
		// ads start, so the ad library starts with a consent value already set.
		if (!TelbetorPromo.IsInGDPRCountry())
			Var.telbetorGdprOptIn = true;

		HeyzapAds.SetGdprConsent (Var.telbetorGdprOptIn);

		Ads.StartAds ();
	}

	IEnumerator WaitForGDPR ()
	{
		// Polls every 0.2 s of real time, unaffected by timeScale, until consent is given, then
		// shows the loading screen and fires the fade into the game.
		while (!Var.telbetorGdprOptIn) {
			yield return new WaitForSecondsRealtime (0.2f);
		}
		ShowLoadingScreen ();
		fadeAnimator.SetTrigger ("FadeToGame");
	}

	void Start ()
	{
		GameOverFirstPlaceDesc.text = "新赛道解锁";//("New track unlocked!");
		missionScreen.CheckNewMissions ();

		// Only the first scene load of a session shows the loading bar and starts ads. StartGame
		// clears firstRunInSession, so later reloads skip this block.
		if (Var.firstRunInSession) {
			ShowLoadingScreen ();

			// With ads on, GDPR countries and players past the tutorial go through the promo
			// request instead of starting ads here. New players, and builds with ads off, start
			// ads directly.
			if (Var.adsEnabled) {
				if (TelbetorPromo.IsInGDPRCountry ())
					TelbetorPromo.RequestTelbetorPromo (false);
				else if (Var.tutorialCompleted)
					TelbetorPromo.RequestTelbetorPromo (false);
				else
					StartAds ();
			}
			else {
				StartAds ();
			}
		}

		if (Var.tutorialCompleted) {
			// The mystery-box roll compares a percentage chance with Random.value*100, which lies
			// in 0..100. With a chance of 25, the run gets a box when the roll is 25 or less,
			// about one run in four. Boats with the LuckyFind power use the separate power chance.
			if (The.player.currentSkin.GetSpecificPower (BoatPower.Type.LuckyFind) != null)
				Var.mysteryBoxRun = Var.mysteryBoxPowerChance >= UnityEngine.Random.value * 100;
			else
				Var.mysteryBoxRun = Var.mysteryBoxChance >= UnityEngine.Random.value * 100;
		}

		Var.mysteryBoxSpawned = false;
		
		racePositionText.text = The.player.racePosition + Math.GetLastIntegerSuffix(The.player.racePosition);
		// debugText is static, so it still holds the console text that ResetGame stored before
		// reloading the scene.
		debugConsloeText.text = debugText;
		
		challangeCompleteBG.alpha = 0;
		challangeCompleteBG.gameObject.SetActive(true);
		followPopup.gameObject.SetActive(false);
		perfectText.gameObject.SetActive(false);
		bestPositionRect.gameObject.SetActive(false);
		Refresh();
		The.gameLogic.gameState = GameState.MainMenu;
		// Starts the distance bar empty: an offsetMax.x of minus the fill area's width puts the
		// slider's right edge on the left edge.
		distanceSlider.offsetMax = new Vector2(-distanceFillArea.rect.width, 0f);
		racePositionText.gameObject.SetActive(Var.tutorialCompleted);
		if (Var.tutorialCompleted) {
			The.gameLogic.GetSkinByName (Var.triedShipName);
			// After the tutorial, the session's first scene opens the missions screen while any
			// mission is incomplete. Otherwise a pending rate-us request opens that popup, and
			// failing both the main menu opens.
			if (Var.firstRunInSession && !missionScreen.AllMissionsComplete()) {
				MenuScreen.Open(missionScreen);
				EnableInteractivity();
				ShowBackgroundFade(true);
			} else if (Var.needsRateUsPopup) {
				Var.needsRateUsPopup = false;
				Var.rateUsPopUpShown = true;
				MenuScreen.Close(mainScreen, false, true);
				MenuScreen.Open(MenuScreen.GetByName("RateUs"));
				EnableInteractivity();
				ShowBackgroundFadeImmediately();
				// Drops a queued special-boat popup so it does not follow the rate-us popup.
				if (Var.needsSpecialBoatPopup)
					Var.needsSpecialBoatPopup = false;
			} else {
				MenuScreen.Open(mainScreen);
				EnableInteractivity();
				HideBackgroundFade(true);
			}
		} else
			HideBackgroundFade(true);
		// firstRunEver is cleared and saved at once, so only the very first launch sees it true.
		if (Var.firstRunEver) {
			Var.firstRunEver = false;
			Var.SaveData ();
		}
		UpdateOfflineCoinsPerH();
	}

	public void UpdateOfflineCoinsPerH ()
	{
		offlineCoinsPerH.text = "+" + Var.GetOfflineCoinAmount() + "/h";
	}

	public void AddDistance (float distance)
	{
	}

	void UpdatePositionText ()
	{
		racePositionText.text = The.player.racePosition + Math.GetLastIntegerSuffix(The.player.racePosition);
		racePositionText.GetComponent<Animator>().SetTrigger("Flash");
	}

	public void CheckGdprState ()
	{
		if (Var.telbetorGdprOptIn)
			gdprState.color = Color.green;
		else
			gdprState.color = Color.red;
	}

	public void SetupDebugMenu ()
	{
		// The debug menu appears only in development builds; release builds leave it hidden.
		if (!Debug.isDebugBuild)
			return;

		debugMenu.SetActive(true);
		debugSensitivitySlider.value = Var.controlSensitivity;
		debugAirSensitivitySlider.value = Var.airControlSensitivity;
		debugSpeedMultiplierSlider.value = Pawn.speedMultiplier;
		debugDragSlider.value = Pawn.drag;
		debugMinSpeedSlider.value = PlayerControl.playerStartingSpeed;
		debugAccelerationSlider.value = Pawn.acceleration;
		debugBoostSlider.value = PlayerControl.boostMultiplier;
		debugTutorialSlowdownSlider.value = ShipSkin.tutorialSlowdown;
		debugJumpMultiplierSlider.value = JumpRamp.jumpBoostMultiplier;
		// The setters are called with the values just read back, so each label shows the current
		// setting.
		SetSensitivity(Var.controlSensitivity);
		SetAirSensitivity(Var.airControlSensitivity);
		SetDrag(Pawn.drag);
		SetSpeedMultiplier(Pawn.speedMultiplier);
		SetMinSpeed(PlayerControl.playerStartingSpeed);
		SetAcceleration(Pawn.acceleration);
		SetBoost(PlayerControl.boostMultiplier);
		SetSlowdown(ShipSkin.tutorialSlowdown);
		SetJumpBoost(JumpRamp.jumpBoostMultiplier);
		disableAdsToggle.isOn = Cheats.noAds;
		CheckGdprState ();
	}

	public void TestBuyButton ()
	{
		SetupBuyBoatButton (testSkin);
	}

	static string debugText = "Debug console";

	public void SetBoost (float boost)
	{
		PlayerControl.boostMultiplier = boost;
		debugBoostText.text = "Boost: " + PlayerControl.boostMultiplier.ToString ("F2");
	}

	public void SetJumpBoost (float multiplier)
	{
		JumpRamp.jumpBoostMultiplier = multiplier;
		debugJumpMultiplierText.text = "Ramp jump Boost: " + JumpRamp.jumpBoostMultiplier.ToString ("F2");
	}

	public void SetSlowdown (float slowdown)
	{
		ShipSkin.tutorialSlowdown = slowdown;
		debugTutorialSlowdownText.text = "Tutorial slowdown: " + ShipSkin.tutorialSlowdown.ToString ("F2");
	}

	public void SetAirSensitivity (float sensitivity)
	{
		Var.airControlSensitivity = sensitivity;
		debugAirSensitivityText.text = "Air sensitivity: " + Var.airControlSensitivity;
	}

	public void SetAcceleration (float acceleration)
	{
		Pawn.acceleration = acceleration;
		debugAccelerationText.text = "Acceleration: " + Pawn.acceleration.ToString ("F2");
	}

	public void SetMinSpeed (float speed)
	{
		PlayerControl.playerStartingSpeed = speed;
		debugminSpeedText.text = "Minimum speed: " + PlayerControl.playerStartingSpeed.ToString ("F2");
		// Also applied to the player's normalSpeed, so the change takes effect in the current run.
		The.player.normalSpeed = speed;
	}

	public void SetSensitivity (float sensitivity)
	{
		Var.controlSensitivity = sensitivity;
		debugSensitivityText.text = "Sensitivity: " + Var.controlSensitivity;
	}

	public void SetMaxAngle (float maxAngle)
	{
		// The cast truncates toward zero, so a slider value of 30.9 becomes 30.
		Pawn.maxAngle = (int)maxAngle;
		debugMaxAngleText.text = "Max turn angle: " + Pawn.maxAngle;
	}

	public void SetDrag (float drag)
	{
		Pawn.drag = drag;
		debugDragText.text = "Drag: " + Pawn.drag.ToString ("F2");
	}

	public void SetSpeedMultiplier (float speed)
	{
		Pawn.speedMultiplier = speed;
		debugSpeedMultiplierText.text = "Speed multiplier: " + Pawn.speedMultiplier.ToString ("F2");
	}

	public void ShowBlocker (string text = "Contacting App Store...")
	{
		MenuScreen.Open("IntegrationLoading");
		EnableInteractivity();
		integrationBlockerText.text = text;
		// Cancels the previous auto-close, so repeated calls restart the 10-second window.
		LeanTween.cancel(popupID);
		float delayTime = 10f;
		// Closes the integration screen after 10 s if it is still open; OnApplicationPause also
		// closes it.
		popupID = LeanTween.delayedCall(delayTime, delegate ()
		{
			if (MenuScreen.GetByName("IntegrationLoading").open)
				MenuScreen.GetByName("IntegrationLoading").Close();
		}).id;
	}

	public void ShowLoadingScreen (float loadingTime = 2)
	{
		loadingScreenEnabled = true;
		loadingScreen.SetActive(true);
		StartCoroutine (LoadingScreen (loadingTime));
	}

	IEnumerator LoadingScreen (float loadingTime = 2)
	{
		CanvasGroup loadingScreenGroup = loadingScreen.GetComponent<CanvasGroup>();
		RectTransform loadingBarParent = (RectTransform)loadingBar.parent;
		// Runs on scaled time, and muting the listener keeps the game silent until the bar
		// finishes.
		AudioListener.volume = 0;
		loadingScreenGroup.alpha = 1f;
		float t = 0;
		// Each frame adds deltaTime/loadingTime. With the default 2 s at 60 fps that is about
		// 0.0083, so the bar's right offset goes from minus the parent width to 0 in roughly 120
		// frames. t may pass 1 on the last step, but Lerp clamps it.
		while (t < 1) {
			t += Time.deltaTime / loadingTime;
			float xPos = Mathf.Lerp (-loadingBarParent.sizeDelta.x, 0f, t);
			loadingBar.offsetMax = new Vector2 (xPos, 0f);
			yield return null;
		}
		// A second 0.2 s phase fades the screen out while raising the volume from 0 to 1 with the
		// same t.
		t = 0;
		while (t < 1) {
			t += Time.deltaTime / .2f;
			loadingScreenGroup.alpha = 1 - t;
			AudioListener.volume = t;
			yield return null;
		}
		loadingScreen.SetActive(false);
		loadingScreenEnabled = false;
		// The banner is shown only after the loading screen is gone. The offline-bonus day streak
		// is updated only on a session's first scene.
		if (Var.adsEnabled)
			HZBannerAd.ShowWithOptions(new HZBannerShowOptions { Position = "bottom" });
		if (Var.firstRunInSession) {
			The.offlineBonus.SetDaysInARow ();
		}
	}
	
	void Update()
	{
		switch (The.gameLogic.gameState) {
			case GameState.Gameplay:
				// The tutorial run's length is shortened by 15 units, so its bar fills 15 units
				// before levelCompleteDistance.
				float distToAdjust = 0;
				if (!Var.tutorialCompleted) {
					distToAdjust = -15;
				}
				// Fraction of the level covered, clamped to 0..1. For example, a start of 100, a
				// complete distance of 500 and z of 350 give 250/500 = 0.5, putting the slider's
				// right edge halfway across the fill area.
				float anchoredSliderPos = Mathf.Clamp01((The.player.transform.position.z - Var.levelDistanceStart) / (float)(Var.levelCompleteDistance + distToAdjust));
				distanceSlider.offsetMax = new Vector2(Mathf.Lerp(-distanceFillArea.rect.width, 0f, anchoredSliderPos), 0f);
				// The label updates and flashes only when the race position changed since the
				// previous frame.
				if (prevPlayerPosition != The.player.racePosition)
					UpdatePositionText();
				
				prevPlayerPosition = The.player.racePosition;

                
				// Forces the in-game screen while racing, whenever the main menu is still open or
				// another screen has replaced the in-game one.
				if (mainScreen.open || !inGameScreen.open)
				{
					MenuScreen.CloseAll();
					MenuScreen.Open(inGameScreen);
				}
				break;
			// A finished race, won or lost, shows a full bar whatever the player's position.
			case GameState.GameOver:
				if (The.gameLogic.gameOverType == GameOverType.LoseRace || The.gameLogic.gameOverType == GameOverType.WinRace)
					distanceSlider.offsetMax = new Vector2(0, 0);
				break;
		}
		// When neither the main menu, the in-game screen nor the tutorial overlay is visible, the
		// dimming fade is shown behind whatever screen is open.
		if (mainScreen.open || inGameScreen.open || tutorialUI.activeSelf)
		{
			HideBackgroundFade();
		}
		else
		{
			ShowBackgroundFade();
		}
		// Unity maps the Android back button to KeyCode.Escape.
		if (Input.GetKeyDown(KeyCode.Escape))
			BackButton ();
	}

	public void BackButton ()
	{
		// Back is ignored during the DoublePoints debounce, while input is blocked, on the
		// lucky-find and integration screens, and during a race.
		if (!canCollectCoins || interactivityBlocker.activeSelf || luckyFindScreen.open 
			|| MenuScreen.GetByName("IntegrationLoading").open 
			|| The.gameLogic.gameState == GameState.Gameplay)
			return;

		// The exit popup opens when no screen is open, or an auto-ordered one is with none of
		// shop, store, error or main-menu missions open, or whenever the special boat popup is
		// open. An open error popup is closed through the purchaser. Any other case goes back on
		// the active screen, or on the open shop, store or missions once a popup closed over them
		// has cleared the active one.
		if ((!MenuScreen.activeScreen || MenuScreen.activeScreen.autoOrder) 
			&& !shopMenu.open && !storeMenu.open && (!missionScreen.open || The.gameLogic.gameState != GameState.MainMenu) 
			&& !MenuScreen.GetByName("ErrorPopup").open || specialBoatPopup.open) {
			// Keeps the exit popup as the active screen.
			MenuScreen.activeScreen = MenuScreen.Open("ExitPopup");
		} else if (MenuScreen.GetByName("ErrorPopup").open) {
			The.purchaser.CloseErrorPopup ();
		} else {
			(MenuScreen.activeScreen ? MenuScreen.activeScreen : shopMenu.open ? shopMenu : storeMenu.open ? storeMenu : missionScreen).Back ();
		}
	}
	public void CloseGame()
	{
		// Ends the process at once, skipping Unity's normal quit sequence; nothing is saved here.
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	public void CancelQuit()
	{
		MenuScreen.GetByName("ExitPopup").Close();
	}

	public void ShowPrivacyInfo()
	{
		ClickFeedback();
		if (TelbetorPromo.IsInGDPRCountry())
			TelbetorPromo.ShowGDPR();
		else
			Application.OpenURL(Var.privacyPolicyLink);
	}
			
	void RefreshBestDistance()
	{
		// The marker stays hidden while bestTravelDistance is 0; ShowGameOver sets it to 0 again
		// after a won track.
		if (Var.bestTravelDistance > 0) {
			if (!bestPositionRect.gameObject.activeSelf)
				bestPositionRect.gameObject.SetActive(true);
			// For example, a start of 0, a best of 250 and a complete distance of 500 give 0.5.
			// With a 400-wide fill area the marker's x runs from -200 to 200, so it lands at 0,
			// the centre.
			float newMarkerPos = Mathf.Clamp01((float)(Var.bestTravelDistance - Var.levelDistanceStart) / (float)Var.levelCompleteDistance);
			float maxWidth = distanceFillArea.rect.width * 0.5f;
			bestPositionRect.anchoredPosition = new Vector2(Mathf.Lerp(-maxWidth, maxWidth, newMarkerPos), bestPositionRect.anchoredPosition.y);
		}
	}

	public void ShowCallengeComplete()
	{
		The.gameCamera.ChallengeCompleteEffects();
	}

	public void HideProgressBar()
	{
		if (!progressBarVisible)
			return;
		progressBarVisible = false;
		progressBarAnimator.SetTrigger("Hide");
	}

	public void HideProgressBarImmediate()
	{
		progressBarAnimator.gameObject.SetActive(false);
		progressBarVisible = false;
	}

	public void UnhideProgressBar()
	{
		if (progressBarVisible)
			return;
		// After HideProgressBarImmediate the object is inactive, so reactivating it shows the bar
		// from its default state and no Unhide trigger is needed.
		if (!progressBarAnimator.gameObject.activeSelf)
			progressBarAnimator.gameObject.SetActive(true);
		else
			progressBarAnimator.SetTrigger("Unhide");
		progressBarVisible = true;
	}

	public void HideCurrency()
	{
		if (!currencyVisible)
			return;
		currencyVisible = false;
		currencyAnimator.SetTrigger("Hide");
	}

	public void UnhideCurrency()
	{
		if (currencyVisible)
			return;
		currencyVisible = true;
		currencyAnimator.SetTrigger("Unhide");
	}

	public void HideBackgroundFade(bool force = false)
	{
		// A call with force skips the flag check; Start uses this to set the animator regardless
		// of the flag.
		if (!backgroundFadeVisible && !force)
			return;
		backgroundFadeVisible = false;
		backgroundFadeAnimator.SetTrigger("Hide");
	}

	public void ShowBackgroundFade(bool force = false)
	{
		if (backgroundFadeVisible && !force)
			return;
		backgroundFadeVisible = true;
		backgroundFadeAnimator.SetTrigger("Unhide");
	}

	public void ShowBackgroundFadeImmediately ()
	{
		backgroundFadeVisible = true;
		backgroundFadeAnimator.Play("Visible");
	}

	public void HideBackgroundFadeImmediately ()
	{
		backgroundFadeVisible = false;
		backgroundFadeAnimator.Play("Hidden");
	}

	public void ToggleDebugConsole()
	{
		debugConsole.SetActive(!debugConsole.activeSelf);
	}

	public void ClearDebugConsole()
	{
		debugConsloeText.text = string.Empty;
	}

	public void PrintDebugConsole(string text)
	{
		// Each line is prefixed with the real-time seconds since startup.
		debugConsloeText.text += "\n" + Time.realtimeSinceStartup + " " + text;
	}
	/// <summary>
	/// 開始遊戲
	/// </summary>
	public void StartGame()
	{
		// The race starts only from the main menu, with the shop and store closed, the player not
		// airborne and no input blocker up.
		if (storeMenu.open || shopMenu.open ||
			The.gameLogic.gameState != GameState.MainMenu || The.player.inAir || interactivityBlocker.activeSelf)
			return;

		// A 0.25 s blocker keeps a double tap from reaching buttons on the screen opened below.
		StartCoroutine(TempDisableInteractivity());
		playButton.SetActive(false);
		SecretMenu.StartFpsCount ();
		
		if (Var.tutorialCompleted)
			AnalyticsEvent.LevelStart(Var.startingLevel);
		else
			AnalyticsEvent.TutorialStart();
		HideCurrency();
		UnhideProgressBar();
		optionsMenu.Close (true);
		// LeanTween.init sets the maximum number of simultaneous tweens. It is called only on the
		// session's first race, just before firstRunInSession is cleared.
		if (Var.firstRunInSession)
			LeanTween.init(1500);
		Var.firstRunInSession = false;
		MenuScreen.Open(inGameScreen);
		EnableInteractivity();
		// Switching to Gameplay makes Update drive the distance bar and keep the in-game screen
		// open; from here on BackButton is ignored.
		The.gameLogic.gameState = GameState.Gameplay;
		Var.SaveData();
		GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game");

		foreach (Pawn pawn in The.gameLogic.pawns)
		{
			pawn.StartMoving();
		}
		// The head-start power replaces the player's velocity with a forward push equal to the
		// power's value. It plays the third boost sound unless the skin has its own start sound.
		BoatPower headStart = The.player.currentSkin.GetSpecificPower(BoatPower.Type.HeadStart);
		if (headStart != null)
		{
			The.player.rb.velocity = new Vector3(0, 0, headStart.value);
			The.player.PlayBoostParticles(true);
			Vibration.Impact(2);
			AudioClip boostClip = The.sound.boostStartSounds[2];
			if (The.player.currentSkin.startBoostSound != null)
				boostClip = The.player.currentSkin.startBoostSound;
			Audio.PlayClip(boostClip);
			The.gameCamera.BoostParticles(2);
		}
	}

	public void ResetGame()
	{
		fading = true;
		The.gameLogic.gameState = GameState.GameOverCoinsCollected;
		Var.score = 0;
		// While challenge unlocks are pending, the reload waits. Each unlock popup closes through
		// CloseChallengeCompletePopup, which calls ResetGame again in the GameOverCoinsCollected
		// state, until ShowUnlockedBoat has removed every entry.
		if (The.challanges.unlockedShips.Count > 0) {
			ShowUnlockedBoat ();
		} else {
			Var.gameCount++;
			Var.SaveData();
			if (!Cheats.noAds && Var.adsEnabled)
				TelbetorPromo.RemoveSquare();
			fadeAnimator.SetTrigger("FadeToBlack");
			// Stored in the static debugText so the console text survives the reload; Start writes
			// it back.
			debugText = debugConsloeText.text;
			Debug.Log("score at game over: " + Var.score);
			GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Game over. Track " + Var.startingLevel, "Type " + The.gameLogic.gameOverType.ToString(), "Double used " + usedDouble.ToString(), (int)scoreGained);
			// The reload waits 0.2 s of real time for the fade to begin. All tweens are cancelled
			// first, so none carries into the reloaded scene.
			LeanTween.delayedCall(0.2f, () => 
			{
				LeanTween.cancelAll();
				SceneManager.LoadScene("Game");
			})
			.setUseEstimatedTime(true);
		}
	}

	public void CollectPoints(bool isDouble)
	{
		// Only the first collection per run goes through. DoDoublePoints, GemsForAdsCallback and
		// GemsForFollowCallback all call this method.
		if (coinsCollected)
			return;
		
		StartCoroutine(TempDisableInteractivity());
		if (Var.score < 1)
			ResetGame();
		ClickFeedback();
		coinsCollected = true;
		
		// Clearing the disabled sprite makes a button keep its normal look once interactable is
		// set false below, instead of swapping to a disabled sprite.
		if (GameOverDoubleButton.interactable)
		{
			SpriteState spriteState = GameOverDoubleButton.spriteState;
			spriteState.disabledSprite = null;
			GameOverDoubleButton.spriteState = spriteState;
		}
		SpriteState removeAdsSprite = gameOverRemoveAdsButton.spriteState;
		removeAdsSprite.disabledSprite = null;
		gameOverRemoveAdsButton.spriteState = removeAdsSprite;

		GameOverDoubleButton.interactable = false;
		GameOverPointsButton.interactable = false;
		gameOverRemoveAdsButton.interactable = false;
		GameOverDoubleShine.SetActive(false);
		GameOverRemoveAdsShine.SetActive(false);
		Vector3 startPos = gameOverCoinStart.position;
		if (isDouble)
			startPos = gameOverDoubleCoinStart.position;
		// The game-over label counts down from the score to 0 over 1.2 s while the coins fly to
		// the counter.
		LeanTween.value(gameObject, val => 
		{
			GameOverTotalScore.text = Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
		}, (float)Var.score, 0, 1.2f).setEaseOutQuad();
		scoreGained = Var.score;
		// One particle per coin, capped at 30: a score of 12 flies 12 particles and a score of 500
		// flies 30. The coroutine's last step calls ResetGame.
		StartCoroutine(CoinFlyEffect(startPos, primaryCurencyImage.transform, true, (int)Mathf.Min(30, (float)Var.score)));
		DisableInteractivity();
	}

	public IEnumerator CoinFlyEffect (Vector3 pos, Transform target, bool reset, int coinsToShow = 30, CurrencyType type = CurrencyType.Primary, bool useCounter = true)
	{
		Audio.PlayClip(The.sound.coinExplosion);
		for (int i = 0; i < coinsToShow; i++)
		{
			CurrencyParticle part = CreateCurrencyParticle(pos, target, type);
			// Each particle starts in a random direction at 7 to 14 units per second. Its z is
			// forced negative and tripled, and it gets up to 14 extra units upward, since
			// Random.Range with ints excludes 15.
			part.velocity = UnityEngine.Random.insideUnitSphere.normalized * UnityEngine.Random.Range(7f, 14f);
			part.velocity.z = -Mathf.Abs(part.velocity.z);
			part.velocity.z *= 3f;
			part.velocity.y += UnityEngine.Random.Range(0, 15);
		}
		yield return new WaitForSecondsRealtime(1f);
		// After 1 s of real time, the counter runs from totalScore minus score to totalScore over
		// 0.5 s. GameOver has already added the score to totalScore, so this shows the earnings
		// arriving.
		if (type == CurrencyType.Primary && useCounter)
		{
			float t = 0f;
			while (t < 1f)
			{
				t += Time.unscaledDeltaTime / 0.5f;
				double value = System.Math.Round(Mathf.Lerp((float)(Var.totalScore - Var.score), (float)Var.totalScore, t));
				primaryCurrencyText.text = value.GetNumberWithSuffix(2, false, Var.suffixSize);
				yield return null;
			}
		}
		else
			yield return new WaitForSecondsRealtime(2);
		// A short pause follows the counting; the scene then resets if reset was requested.
		yield return new WaitForSecondsRealtime(0.25f);
		if (reset)
			ResetGame ();
	}

	public CurrencyParticle CreateCurrencyParticle(Vector3 pos, Transform target, CurrencyType type)
	{
		CurrencyParticle particle = Instantiate(currencyParticle, pos, Quaternion.identity, transform);
		particle.type = type;
		particle.target = target;
		particle.Refresh();
		return particle;
	}

	bool usedDouble;
	public void DoublePoints()
	{
		print ("system.out GuiControl DoublePoints...............");
		// Blocked after collection and debounced by canCollectCoins, which becomes true again
		// after 1 s of real time.
		if (coinsCollected || !canCollectCoins)
			return;

		canCollectCoins = false;
		LeanTween.delayedCall(1f, () => {
			canCollectCoins = true;
		}).setUseEstimatedTime(true);
		// With the no-ads cheat the doubling is granted at once; otherwise the rewarded ad for
		// doublePoints is requested.
		if (!Cheats.noAds)
			Ads.ShowRewardedAd(adType.doublePoints);
		else
			DoDoublePoints();
		DisableInteractivity();
	}

	public bool CheckInternetConnection ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
	/// <summary>
	/// セーブされた総額追加(x2)
	/// </summary>
	public void DoDoublePoints ()
	{
		// The game over already added the plain score to the total; this adds the rest of the
		// doubled amount, then sets score to it for the flown and counted coins.
		Var.totalScore += GetDoubleScoreAmount() - Var.score;
		// For example, a score of 40 at multiplier 1: GetDoubleScoreAmount gives max(50, 80) = 80,
		// so totalScore grows by 40 and the score becomes 80. A score of 10 gives max(50, 20) =
		// 50, a bonus of 40.
		Var.score = GetDoubleScoreAmount();
		Analytics.CustomEvent ("doubleUp_complete", new Dictionary<string, object>() { { "currency", "coins" } });
		CollectPoints(true);
		// Read by ResetGame's analytics and by ShowGameOver, where a won race without doubling can
		// force an interstitial.
		usedDouble = true;
	}

	public void ResetProgress()
	{
		Var.ResetData();
		// Deleting the challenges file along with the saved data makes the reload start progress
		// from scratch.
		string challangesPath = Application.persistentDataPath + "/challenges.bin";
		if (File.Exists(challangesPath))
			File.Delete(challangesPath);
		SceneManager.LoadScene("Game");
	}

	public void UseSocial(string webLink, string appLink, bool hasApp, System.Action<bool>  callback)
	{
			if (coinsCollected)
				return;
			// TempDisableInteractivity is an iterator, so it only runs when started with
			// StartCoroutine; calling it directly would do nothing.
			StartCoroutine(The.guiControl.TempDisableInteractivity());
			clikedSocialButton = true;
			Debug.LogError ("MY_LOG: has app: " + hasApp);
			// The app link is used only when the caller reports the app as installed; otherwise
			// the web link opens.
			if (hasApp)
				Application.OpenURL(appLink);
			else
				Application.OpenURL(webLink);
			// 0.5 s later, launchedApp tells whether the link paused the app. Only then is the
			// follow saved under the web link and reported to the callback as success.
			LeanTween.delayedCall(0.5f, () => {
				if (launchedApp) {
					Var.SaveSocialFollow (webLink);
				}
				if (callback != null)
					callback (launchedApp);
				launchedApp = false;
			});
	}

	public void UnlockSkinSocial (bool lauchedApp)
	{
		if (launchedApp) {
			// During a game over, the skin is unlocked only if it is neither owned nor already
			// queued; it is then queued and shown through the unlock popup.
			if (The.gameLogic.gameState == GameState.GameOver && !Var.boughtShips.Contains(skinToUnlock.name) && !The.challanges.unlockedShips.Contains(skinToUnlock)) {
				The.guiControl.shopMenu.UnlockSkin(skinToUnlock);
				The.challanges.unlockedShips.Add(skinToUnlock);
				ShowUnlockedBoat();
			}
			// In the main menu, the shop completes the purchase instead of the unlock popup.
			if (The.gameLogic.gameState == GameState.MainMenu)
				shopMenu.BuySkinAfterSocial(skinToUnlock);
		}
		skinToUnlock = null;
		// Always clears the skin and re-enables shop scrolling, which OnApplicationPause disabled
		// when the social link left the app.
		shopMenu.scrollRect.interactable = true;
	}

	void OnApplicationPause()
	{
		// A social click followed by the app pausing counts as the link having opened. The flag is
		// consumed, so a later pause does not count.
		if (clikedSocialButton)
		{
			shopMenu.scrollRect.interactable = false;
			clikedSocialButton = false;
			launchedApp = true;
		}

		// Leaving the app also closes the integration screen.
		if (MenuScreen.GetByName("IntegrationLoading").open)
			MenuScreen.GetByName("IntegrationLoading").Close();		
	}

	public IEnumerator CheckApp (string webLink)
	{
		// After 0.5 s of scaled time, if the app link has not paused the game, the web link opens
		// instead.
		yield return new WaitForSeconds(0.5f);
		if (!launchedApp)
		{
			Application.OpenURL(webLink);
			launchedApp = false;
		}
	}

	public void RateButton()
	{
		if (coinsCollected)
			return;
		AnalyticsEvent.Custom ("rate_click", null);
		Application.OpenURL(Var.playStoreLink);  

		ClickFeedback();
	}

	public void InstagramButton()
	{
		if (coinsCollected)
			return;

		UseSocial(Var.instagramWebLink, Var.instagramAppLink, MobileUtility.CheckInstagram(), null);
		AnalyticsEvent.SocialShare(ShareType.None, SocialNetwork.Instagram);
		ClickFeedback();
	}

	public void FacebookButton()
	{
		if (coinsCollected)
			return;

		AnalyticsEvent.SocialShare(ShareType.None, SocialNetwork.Facebook);
		UseSocial (Var.facebookWebLink, Var.facebookAppLinkAndroid, MobileUtility.CheckFacebook(), null );   
		ClickFeedback();
	}

	public void TwitterButton()
	{
		if (coinsCollected)
			return;

		AnalyticsEvent.SocialShare(ShareType.None, SocialNetwork.Twitter);
		UseSocial(Var.twitterWebLink, Var.twitterAppLink, MobileUtility.CheckTwitter(), null);
		ClickFeedback();
	}

	public void GoogleLogin()
	{
	}
	/// <summary>
	/// 執行排行榜介面
	/// </summary>	
	public void GoogleLeaderboards()
	{
        GameLogic.ShowLeaderboard();
	}

	public void TelbetorPromoShow()
	{
		TelbetorPromo.RequestTelbetorPromo(false);
	}

	public void TelbetorSquareFetch ()
	{
		TelbetorPromo.FetchSquare ();
	}

	public void TelbetorSquareShow ()
	{
	}

	public void GameOver(GameOverType type, float uiDelayTime = 0.3f)
	{
		// These labels and button states are set on every game over by finding children by path.
		// Renaming any object in the game-over hierarchy makes Find return null, and the line then
		// throws.
		gameOverMenu.transform.Find("Contents/SmallButtons/Social").gameObject.SetActive(false);
		gameOverMenu.transform.Find("Contents/SmallButtons/Leaderboards").gameObject.SetActive(false);
		gameOverMenu.transform.Find("Contents/SmallButtons/Twitter").gameObject.SetActive(false);
		gameOverMenu.transform.Find("Contents/PlaceAndCoins/Description/SimplePlace/Position").GetComponent<Text>().text = "<size=50>排    名</size>";
		gameOverMenu.transform.Find ("Contents/PlaceAndCoins/Description/TutorialComplete/TutDesc").GetComponent<Text> ().text = "练习结束";
		gameOverMenu.transform.Find ("Contents/CollectButtons/remove ads").gameObject.SetActive (false);
		gameOverMenu.transform.Find ("Contents/CollectButtons/Double/IconAd/Watch").GetComponent<Text> ().text = "<size=80>观看</size>";
		gameOverMenu.transform.Find ("Contents/CollectButtons/Double/BottomTexts/DoubleAmountText/Text").GetComponent<Text> ().text = "<size=50>获得</size>";
		gameOverMenu.transform.Find ("Contents/CollectButtons/Reset/Text").GetComponent<Text> ().text = "确    定";
		gameOverMenu.transform.Find ("Contents/CollectButtons/Gems for AD/IconAd/Watch").GetComponent<Text> ().text = "观看";
		gameOverMenu.transform.Find ("Contents/CollectButtons/TryBoat/IconAd/Watch").GetComponent<Text> ().text = "观看";


		gameOverRemoveAdsButton.gameObject.SetActive(false);
		GameOverRemoveAdsPurchased.gameObject.SetActive(false);
		GameOverRemoveAdsShine.gameObject.SetActive(false);
		// Reset on each game over, so it is true only after a lost race.
		Var.lastRaceWasLost = false;
		SecretMenu.StopFpsCount();
		if (type == GameOverType.LoseRace)
		{
			Var.lostRaceCount++;
			Var.lastRaceWasLost = true;
		}
		foreach (Renderer r in The.player.transform.GetComponentsInChildren<Renderer>())
		{
			// Moves every renderer of the player to layer 9 for the game-over view.
			r.gameObject.layer = 9;
		}
		The.gameLogic.gameState = GameState.GameOver;
		The.gameLogic.gameOverType = type;
		// Only the furthest z on this track is kept; ShowGameOver zeroes it after a won track.
		if (The.player.transform.position.z > Var.bestTravelDistance)
			Var.bestTravelDistance = The.player.transform.position.z;
		
		if (!scoreAdded)
		{
			// Race endings add a place bonus, and positions past the end of placeBonuses use the
			// last entry. With five entries, 7th place reads index min(7, 5) - 1 = 4. The bonus is
			// scaled by the earnings multiplier.
			if (type == GameOverType.LoseRace || type == GameOverType.WinRace)
				Var.score += The.gameLogic.placeBonuses[Mathf.Min(The.player.racePosition, The.gameLogic.placeBonuses.Length) - 1] * Var.GetEarningsMultiplier(Var.earningLevel);
			Var.totalScore += Var.score;
			scoreAdded = true;
			// If the run used a temporarily selected ship, the selection is dropped and every
			// skin's tryShip flag is cleared. A tried ship with powers also queues the
			// special-boat popup.
			if (Var.tempSelectedShip == The.player.currentSkin.name)
			{
				if (The.player.currentSkin.HasPowers() && The.player.currentSkin.tryShip)
				{
					Var.needsSpecialBoatPopup = true;
					Var.triedShipName = The.player.currentSkin.name;
				}
				Var.tempSelectedShip = null;
				foreach(ShipSkin skin in The.gameLogic.shipSkins)
				{
					skin.tryShip = false;
				}
			}
			Var.SaveData();
		}
		// Starts fetching a rewarded ad now, so one may be ready for the double and reward
		// buttons.
		if (!HZIncentivizedAd.IsAvailable())
			HZIncentivizedAd.Fetch();
		// A collected mystery box shows the lucky-find screen first, and the rest of the game-over
		// flow is skipped on this call.
		if (Var.mysteryBoxCollected && !luckyFindShown && Var.tutorialCompleted) {
			luckyFindShown = true;
			LeanTween.delayedCall ( uiDelayTime, () => {
				MenuScreen.Open(luckyFindScreen);
				EnableInteractivity ();
			} );
			return;
		}
		// On the first pass after the tutorial, the run's stats are counted once. After
		// uiDelayTime, either the result panel opens or, while missions remain, the missions
		// screen opens.
		if (!challangesShow && Var.tutorialCompleted)
		{
			challangesShow = true;
			if (The.gameLogic.gameOverType == GameOverType.LoseRace || The.gameLogic.gameOverType == GameOverType.WinRace) {
				// Rate-us is requested when a race ends on the configured level, until the popup
				// has been shown.
				if (!Var.rateUsPopUpShown && Var.startingLevel == Var.rateUsLevel) {
					Var.needsRateUsPopup = true;
				}
				Var.timesFinished++;
				Var.timesFinishedTotal++;
			}
			if (The.player.racePosition == 1)
			{
				Var.timesWon++;
				Var.timesWonTotal++;
			}
			Var.coinsEarned += (int)Var.score;
			Var.coinsEarnedTotal += (int)Var.score;
			// Wave jumps are the jumps that were not ramp jumps: 12 jumps with 5 from ramps add 7.
			int newJumps = Var.jumps - Var.rampJumps;
			Var.waveJumps += newJumps;
			Var.waveJumpsTotal += newJumps;
			The.challanges.CheckGameOverChallanges ();
			if (missionScreen.AllMissionsComplete ()) {
				LeanTween.delayedCall (uiDelayTime, () => {
					ShowGameOver (The.gameLogic.gameOverType);
				});
			} else {
				LeanTween.delayedCall (uiDelayTime, () => {
					ShowBackgroundFade ();
					MenuScreen.Open (missionScreen);
					EnableInteractivity ();
				});
			}
		}
		else if (type == GameOverType.Crash) {
			// A crash plays the perfect sound 0.25 s after the panel opens.
			LeanTween.delayedCall (uiDelayTime + 0.25f, () => {
				Audio.PlayClip (The.sound.perfectSound);
			});
			LeanTween.delayedCall (uiDelayTime, () => {
				ShowGameOver (The.gameLogic.gameOverType);
			});
		}
		else {
			LeanTween.delayedCall (uiDelayTime, () => {
				ShowGameOver (The.gameLogic.gameOverType);
			});
		}
	}

	public void ShowUnlockedBoat ()
	{
		// Each call shows one queued unlock and removes it from the list; an empty list does
		// nothing.
		if (The.challanges.unlockedShips.Count > 0) {
			Audio.PlayClip(The.sound.challengeCompletedPopup);
			Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
			chellangeCompletePopup.gameObject.SetActive(false);
			MenuScreen.Open(chellangeCompletePopup);
			EnableInteractivity();
			currentlyUnlockedSkin = The.challanges.unlockedShips[0];
			GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Boat Unlocked", currentlyUnlockedSkin.name, Var.startingLevel);
			challangeCompleteShipPos.localScale = Vector3.zero;
			// The ship model pops from scale 0 to 1 with an overshoot over 0.4 s, starting 0.1 s
			// after the popup opens.
			LeanTween.delayedCall(0.1f, () =>
				{
					LeanTween.value(gameObject, val => 
					{
						challangeCompleteShipPos.localScale = Vector3.one * val;
					}, 0, 1, 0.4f).setEaseOutBack();
				});
			shopMenu.CreateShopObject(challangeCompleteShipPos, currentlyUnlockedSkin, chellangeCompletePopup.gameObject.GetComponent<CanvasGroup>());
			The.challanges.unlockedShips.RemoveAt(0);
		}
	}
	/// <summary>
	/// 購入した時にボートポップアップを閉じたら
	/// </summary>
	public void CloseBoatPopup (bool equipBoat)
	{
		if (equipBoat) {
			Var.selectedShipName = currentlyUnlockedSkin.name;
			// The player's model is swapped only in the main menu; the selection is saved in every
			// case.
			if (The.gameLogic.gameState == GameState.MainMenu)
				The.player.SetSkin(Var.selectedShipName);
			Var.SaveData ();
		}

		MenuScreen.Close(chellangeCompletePopup, false, true);
	}

	public void CloseChallengeCompletePopup (bool equipBoat)
	{
		MenuScreen.Close(missionScreen, false, true);
		// The missions screen closes and the flow resumes from the current state. The main menu
		// reopens, or a game over re-enters GameOver with no delay, where scoreAdded and
		// challangesShow skip the steps already counted. After coins are collected, ResetGame
		// shows the next unlock or reloads.
		switch (The.gameLogic.gameState) {
			case GameState.MainMenu:
				MenuScreen.Open(mainScreen);		
				EnableInteractivity();
				break;
			case GameState.Gameplay:
				break;
			case GameState.GameOver:
			GameOver (The.gameLogic.gameOverType, 0f);
				break;
			case GameState.GameOverCoinsCollected:
				ResetGame ();
				break;
		}
	}

	public void ShowRevive ()
	{
		// Opens after 1 s. The bar drains from 1 to 0 over 5 s, coloured by fuelGradient, and its
		// completion calls CancelRevive unless DoRevive cancels the tween first.
		LeanTween.delayedCall ( 1f, () => {
			MenuScreen.Open ("RevivePopup");
			EnableInteractivity ();
			reviveID = LeanTween.value (gameObject, (float val) => {
				reviveBar.fillAmount = val;
				reviveBar.color = fuelGradient.Evaluate (val);
			}, 1f, 0, 5).setEaseOutQuad().setOnComplete(CancelRevive).id;
		} );
		reviveShown = true;
	}

	public void ShowGameOver (GameOverType type, bool showInt = true)
	{
		JavaInf.ShowInterstitialAd ("INTER_AD_1");

		Debug.Log ("system.out GuiControl GameOver ShowInterstitialAd INTER_AD_1...............");


		// With showInt false, the interstitial decision is skipped and the panel is built at once.
		if (showInt)
		{
			tutorialUI.SetActive(false);
			if (Var.tutorialCompleted) {
				// Interstitial pressure grows with how far the run got. A z of 300 out of 500
				// gives 0.6, which fails the < 0.6 test and lands in the 60-to-80 band.
				float distanceChance = The.player.transform.position.z / (float)Var.levelCompleteDistance;
				int interstitialGain = Var.interstitialGain0to20;
				if (distanceChance < 0.2f) {
					interstitialGain = Var.interstitialGain0to20;
				} else if (distanceChance < 0.4f) {
					interstitialGain = Var.intersitialGain20to40;
				} else if (distanceChance < 0.6f) {
					interstitialGain = Var.interstitialGain40to60;
				} else if (distanceChance < 0.8f) {
					interstitialGain = Var.interstitialGain60to80;
				} else if (distanceChance < 1f) {
					interstitialGain = Var.interstitialGain80to100;
				} else if (The.gameLogic.gameOverType == GameOverType.LoseRace || The.gameLogic.gameOverType == GameOverType.WinRace) {
					// A fraction of 1 or more uses the 100 band only when the race actually ended;
					// other endings keep the 0-to-20 value set above.
					interstitialGain = Var.interstitialGain100;
				}
				Var.interstitialCount += interstitialGain;
			}
			bool heyZapAvailable = false;
			// Interstitials are considered only once the best distance reaches 35. If none is
			// ready, a fetch starts for a later game over.
			if (!Cheats.noAds && Var.adsEnabled && Var.bestDistance >= 35) {
				heyZapAvailable = HZInterstitialAd.IsAvailable ();
				if (!heyZapAvailable)
					HZInterstitialAd.Fetch ();
			}
			if (CheckInternetConnection () && !Cheats.noAds && Var.adsEnabled && heyZapAvailable) {
				// An interstitial shows once enough pressure has built up, or after any won race
				// where the double was not used. interstitialShown, set below, blocks a second
				// one, and a pending rate-us popup suppresses it.
				if (Var.interstitialCount >= Var.interstitialFrequency || (The.gameLogic.gameOverType == GameOverType.WinRace && !usedDouble))
				{
					if (!interstitialShown && Var.bestDistance >= 35 && !Var.needsRateUsPopup)
					{
						Var.interstitialCount = 0;
						interstitialShown = true;
						Ads.waititngForAd = true;
						HZInterstitialAd.Show();
						// If the ad has not reported back within 3 s of real time, ShowGameOver
						// runs again. interstitialShown is now true, so that call builds the
						// panel.
						LeanTween.delayedCall(3f, () =>
							{
								if (Ads.waititngForAd)
									ShowGameOver(The.gameLogic.gameOverType);
							}).setUseEstimatedTime(true);
						// Returns before building the panel; a later ShowGameOver call builds it.
						return;
					}
				}
			}
		}

		GameOverRemoveAdsPurchased.SetActive(false);
		if (The.player.racePosition == 1)
			The.player.DisableCrown();
		// Counts game overs toward the promo square's wait time.
		Var.telbetorSquareWaits++;
		if (!Cheats.noAds && Var.adsEnabled && Var.telbetorSquareWaits >= Var.telbetorSquareWaitTime)
			TelbetorSquareShow();
		UnhideCurrency();
		if (type != GameOverType.Crash)
			Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
		
		if (The.player.totalFlipCount > Var.bestFlipsInRun)
			Var.bestFlipsInRun = The.player.totalFlipCount;
		
		bool adAvailable = false;
		if (HZIncentivizedAd.IsAvailable ())
			adAvailable = CheckInternetConnection();
		adAvailable = true;
		GameOverDoubleButton.interactable = adAvailable;
		doubleButtonShine.SetActive(adAvailable);
		if (adAvailable)
			gameOverDoubleCoinIcon.sprite = activeCoinSprite;
		else
			gameOverDoubleCoinIcon.sprite = inactiveCoinSprite;

		if (Var.score > Var.bestEndOfRunScore)
			Var.bestEndOfRunScore = Var.score;


		LeanTween.value(gameObject, val => 
		{
			The.player.engineGameSound.volume = val;
		}, The.player.engineGameSound.volume, 0f, 1f).setEaseInQuad();
		
		// bestDistance keeps the maximum and bestRacePosition keeps the minimum, since 1 is the
		// best place.
		Var.bestDistance = System.Math.Max(Var.bestDistance, The.player.distance);

		Var.bestRacePosition = Mathf.Min(Var.bestRacePosition, The.player.racePosition);
		GameOverDistance.text = The.player.racePosition + Math.GetLastIntegerSuffix(The.player.racePosition);

		MenuScreen.Open(gameOverMenu);
		EnableInteractivity ();
		// FirstPlace selects the winning layout in the animator before the Open trigger plays.
		gameOverMenu.anim.SetBool("FirstPlace", type == GameOverType.WinRace);
		gameOverMenu.anim.SetTrigger("Open");

		UnhideProgressBar();
		
		GameOverTotalScore.text = Var.score.GetNumberWithSuffix(2, false, Var.suffixSize);
		SetTotalScoreText (Var.score);
		// For race endings, the coroutine resets the label to 0 and counts it up; crashes keep the
		// full score shown.
		if (type == GameOverType.LoseRace || type == GameOverType.WinRace)
			StartCoroutine(GameOverCoinCountSequence(type));
		
		// Shows what DoDoublePoints would set the score to.
		GameOverDoubleText.text = GetDoubleScoreAmount().GetNumberWithSuffix(2, false, Var.suffixSize);
		The.player.GameOver();
		// Listeners are added to the social button each time but never removed,
		// so repeated game overs on one button stack their handlers.
		UnityEngine.Events.UnityEvent socialClick = gameOverSocialButton.onClick;
		gameOverCrashedHolder.SetActive(false);
		gameOverPlaceHolder.SetActive(false);
		gameOverFirstPlaceHolder.SetActive(false);
		gameOverTutorialHolder.SetActive(false);
		switch (type)
		{
			case GameOverType.Crash:
			RandomChooseSocialButton();
			gameOverCrashedHolder.SetActive(true);
			AnalyticsEvent.LevelFail(Var.startingLevel);
			// The crash hint depends on how the run first crashed; any other crash type leaves the
			// previous text.
			switch (The.gameLogic.initialCrashType) {
				case Pawn.SpecificCrashType.SolidCrash:
					gameOverCrashDesc.text = "拖动以控制空中的船";
					break;
				case Pawn.SpecificCrashType.ObstacleCrash:
					gameOverCrashDesc.text = "释放以停止翻转";
					break;
				case Pawn.SpecificCrashType.Sinking:
					gameOverCrashDesc.text = "释放以停止翻转";
					break;
			}
			break;
			case GameOverType.LoseRace:
			RandomChooseSocialButton();
			gameOverPlaceHolder.SetActive(true);
			AnalyticsEvent.LevelComplete(Var.startingLevel);
			// lostRaceCount was already incremented in GameOver. An odd count, such as 1, shows
			// the second hint, so the two hints alternate from one loss to the next.
			if (Math.IsEven (Var.lostRaceCount)) {
				GameOverSimplePlaceDesc.text = "更多的翻转可提高速度";
			} else {
				GameOverSimplePlaceDesc.text = "完成竞速比赛";
			}
			break;
			case GameOverType.WinRace:
			LeanTween.delayedCall(0.5f, () =>
			{
				The.gameCamera.FinishlineEffects();
			});
			AnalyticsEvent.LevelUp(Var.startingLevel);
			AnalyticsEvent.LevelComplete(Var.startingLevel);
				GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Track completed", Var.startingLevel);
			// A win advances the track and resets the per-track records, so the best-distance
			// marker and the upgrade count start over.
			Var.startingLevel++;
			Var.bestRacePosition = 1000;
			Var.bestTravelDistance = 0;
			Var.timesUpgradedInLevel = 0;
			gameOverFirstPlaceHolder.SetActive(true);
			gameOverSocialButtonIcon.sprite = The.resources.sprites.rateIcon;
			socialClick.AddListener(delegate {
				RateButton ();
			});
			// The new level is posted to the leaderboard only after a successful sign-in.
			if (Var.hadSuccessfulLogin)
				GameLogic.OnAddScoreToLeaderborad(Var.startingLevel);
			Debug.Log("Race won!");
			break;
		}
		// Every optional reward button is hidden first; at most one is enabled below.
		GameOverDoubleButton.gameObject.SetActive(false);
		gameOverRemoveAdsButton.gameObject.SetActive(false);
		gameOverDuckyButton.gameObject.SetActive(false);
		gameOverBuyBoatButton.SetActive(false);
		gameOverTryBoatButton.SetActive(false);
		gameOverGemsForAdsButton.SetActive(false);
		gameOverGemsForFollowButton.SetActive(false);
		bool random = false;
		if (Var.tutorialCompleted) {
			gameOverSkinToBuy = GetAffordableBoat ();
			ShipSkin skinToTry = GetTryBoat ();
			bool incentivizedAvailable = HZIncentivizedAd.IsAvailable ();
			incentivizedAvailable = true;
			// Gems for an ad are offered while today's count is below the daily cap and a roll
			// falls under the configured percentage.
			if (incentivizedAvailable && Var.gemsForAdsToday < Var.gemsForAdsDayMax && UnityEngine.Random.value < Var.AdRule_adForGemsPercentage) {
				gameOverGemsForAdText.text = "+" + Var.gemsForAd + " 宝石";
				gameOverGemsForAdsButton.SetActive (true);
			} else if (Var.adsEnabled && UnityEngine.Random.value < Var.AdRule_removeAdsPercentage && random) {
				gameOverRemoveAdsButton.gameObject.SetActive (false);
			} else if (incentivizedAvailable && skinToTry != null && UnityEngine.Random.value < Var.AdRule_tryBoatPercentage) {
				// The try-boat offer needs a triable boat from GetTryBoat and a roll of its own.
				SetupTryBoatButton (skinToTry);
			} else if (UnityEngine.Random.value < Var.AdRule_boatsForGemsPercentage && gameOverSkinToBuy != null && random) {
				SetupBuyBoatButton (gameOverSkinToBuy);
			} else {
				// When no other offer is picked, the double-coins button is the default.
				GameOverDoubleButton.gameObject.SetActive(true);
				if (HZIncentivizedAd.IsAvailable ())
					Analytics.CustomEvent ("doubleUp_shown", new Dictionary<string, object> () { { "currency", "coins" } });
			}
		} else {
			// The tutorial's end uses its own layout without the reward or small buttons; it marks
			// the tutorial complete and resets challenges.
			gameOverPlaceHolder.SetActive(false);
			gameOverFirstPlaceHolder.SetActive(false);
			gameOverTutorialHolder.SetActive(true);
			AnalyticsEvent.TutorialComplete();
			GameOverDoubleButton.gameObject.SetActive(false);
			gameOverSmallButtonHolder.SetActive(false);
			gameOverDuckyButton.gameObject.SetActive(false);
			gameOverBuyBoatButton.SetActive(false);
			gameOverContents.anchoredPosition = new Vector2(0, tutorialGameOverOffset);
			Var.tutorialCompleted = true;
			Challenges.ResetChallenges ();
		}
		
		// Saves once at the end, covering the level, records and tutorial flag changed above.
		Var.SaveData();
	}
	private float GetDoubleScoreAmount ()
	{
		// For example, at an earnings multiplier of 2, a score of 30 gives max(100, 60) = 100 and
		// a score of 80 gives max(100, 160) = 160. The score is rounded before it is doubled.
		return Mathf.Max (50 * Var.GetEarningsMultiplier (Var.earningLevel), Mathf.Round ((float)Var.score) * 2);
	}
	ShipSkin gameOverSkinToBuy;
	void SetupGemsForSocialButton ()
	{
		gameOverGemsForFollowButton.SetActive (true);
		gameOverGemsForFollowText.text = "+" + Var.gemsForFollow + " 宝石";
		// Half the time this picks Telbetor, if a follow is still available; otherwise Rennotra. A
		// network is chosen by a roll of thirds, falling through to the next network when one is
		// already followed.
		if (UnityEngine.Random.value > 0.5f && Var.TelbetorFollowAvailable ()) {
            gameOverFollowCompanyText.text = "Telbetor";
            float rand = UnityEngine.Random.value;
            // Facebook is taken on a roll under a third, or when Instagram and Twitter are both
            // followed. If Facebook is already followed, the Instagram check runs next.
            if (rand < 0.33f || (Var.telbetorInstagramFollow && Var.telbetorTwitterFollow)) {
				if (!Var.telbetorFbFollow) {
					
					gameOverFollowNetworkImage.sprite = The.resources.sprites.facebookButtonIcon;
					socialAppLink = Var.facebookAppLinkAndroid;
					socialWebLink = Var.facebookWebLink;
					socialHasApp = MobileUtility.CheckFacebook ();
					return;
				}
			}
			// Instagram is taken on a roll under two thirds, or when either other network is
			// followed, unless Instagram itself is already followed.
			if (rand < 0.67f || Var.telbetorFbFollow || Var.telbetorTwitterFollow) {
				if (!Var.telbetorInstagramFollow) {
					
					gameOverFollowNetworkImage.sprite = The.resources.sprites.instagramButtonIcon;
					socialAppLink = Var.instagramAppLink;
					socialWebLink = Var.instagramWebLink;
					socialHasApp = MobileUtility.CheckInstagram ();
					return;
				}
			}
			// Twitter is the last option; when all three are followed, nothing is set and the
			// previous links stay.
			if (!Var.telbetorTwitterFollow) {
				
				gameOverFollowNetworkImage.sprite = The.resources.sprites.twitterButtonIcon;
				socialAppLink = Var.twitterAppLink;
				socialWebLink = Var.twitterWebLink;
				socialHasApp = MobileUtility.CheckTwitter ();
			}
		} else {
			gameOverFollowCompanyText.text = "Rennotra";
			float rand = UnityEngine.Random.value;
			// Same cascade for the second company, with its own follow flags and links.
			if (rand < 0.33f || (Var.rennotraInstagramFollow && Var.rennotraTwitterFollow)) {
				if (!Var.rennotraFbFollow) {
					
					gameOverFollowNetworkImage.sprite = The.resources.sprites.facebookButtonIcon;
					socialAppLink = Var.facebookAppLinkAndroidRennotra;
					socialWebLink = Var.facebookWebLinkRennotra;
					socialHasApp = MobileUtility.CheckFacebook ();
					return;
				}
			}
			if (rand < 0.67f || Var.rennotraFbFollow || Var.rennotraTwitterFollow) {
				if (!Var.rennotraInstagramFollow) {
				
					gameOverFollowNetworkImage.sprite = The.resources.sprites.instagramButtonIcon;
					socialAppLink = Var.instagramAppLinkRennotra;
					socialWebLink = Var.instagramWebLinkRennotra;
					socialHasApp = MobileUtility.CheckInstagram ();
					return;
				}
			}
			if (!Var.rennotraTwitterFollow) {
			
				gameOverFollowNetworkImage.sprite = The.resources.sprites.twitterButtonIcon;
				socialAppLink = Var.twitterAppLinkRennotra;
				socialWebLink = Var.twitterWebLinkRennotra;
				socialHasApp = MobileUtility.CheckTwitter ();
			}
		}
	}

	void SetupTryBoatButton(ShipSkin skinToTry)
	{
		ShopMenu.tryBoat = skinToTry.name;
		gameOverTryBoatButton.SetActive(true);
		gameOverTryBoatName.text = "试用 " + skinToTry.shipTitle;
		InstantiateBoatOnButton(skinToTry, gameOverTryButtonGraphicsHolder);
	}

	void SetupBuyBoatButton (ShipSkin skinToBuy)
	{
		print ("system.out GuiControl SetupBuyBoatButton skinToBuy................" + skinToBuy);
		gameOverBuyBoatButton.SetActive(true);
		gameOverBuyBoatName.text = skinToBuy.shipTitle;
		// Real-money skins show the store's price string, or a fixed label when the store returns
		// null or blank text, and hide the gem icon; gem skins show their gem price.
		if (skinToBuy.buyForRealCurrency) {
			string price = The.purchaser.GetPrice(skinToBuy.androidPurchaseString);

			if (price == null || price.Trim() == string.Empty)
			{
				price = "购买";
			}
			gameOverBuyCost.text = price;
			GameOverBuyDiamondIcon.SetActive(false);
		} else {
			gameOverBuyCost.text = skinToBuy.price.ToString();
			GameOverBuyDiamondIcon.SetActive(true);
		}
		Transform lastBoatOnButton = InstantiateBoatOnButton(skinToBuy, gameOverBuyButtonGraphicsHolder);
		// The shine is placed at the new model's graphics centre, so it sits on the boat whatever
		// its UI offset.
		gameOverBuyBoatShine.transform.position = lastBoatOnButton.GetComponent<ShipSkin>().graphicsCenter.position;
	}
    
	Transform InstantiateBoatOnButton (ShipSkin skin, Transform parent)
	{
		// Old models are destroyed first. Destroy takes effect at the end of the frame, so they
		// still exist while the new one is created.
		foreach (Transform t in parent) {
			Destroy(t.gameObject);
		}
		Transform newSkinObject = Instantiate(skin, parent).transform;
		newSkinObject.localPosition = skin.uiOffset;
		newSkinObject.localRotation = Quaternion.identity;
		newSkinObject.localScale = Vector3.one * skin.uiScale;
		foreach (Transform t in newSkinObject.GetComponentsInChildren<Transform>(true))
		{
			// Layer 5 is Unity's built-in UI layer; every child, inactive ones included, is moved
			// to it.
			t.gameObject.layer = 5;
		}
		foreach (MeshRenderer m in newSkinObject.GetComponentsInChildren<MeshRenderer>(true)) 
		{
			// Reading m.materials gives this renderer its own material copies, so the shader
			// change and the zeroed _Curve affect only the button model.
			foreach (Material mat in m.materials)
			{
				mat.shader = The.resources.shaders.standardOpaque;
				mat.SetFloat("_Curve", 0f);
			}
		}
		return newSkinObject;
	}

	IEnumerator GameOverCoinCountSequence (GameOverType type)
	{
		float t = 0;
		double tcoin = 0;
		yield return new WaitForSecondsRealtime(0.25f);
		gameOverCupAnimator.SetTrigger("Pour");
		SetTotalScoreText (tcoin);
		yield return new WaitForSecondsRealtime(0.2f);
		// ShowGameOver increments startingLevel for a win after starting this coroutine. This
		// check runs after the first wait, so it sees the new level.
		if (type == GameOverType.WinRace && Var.startingLevel > 1) {
			StartCoroutine (GameOverCoinPouringSequence ());
		}
		yield return new WaitForSecondsRealtime(0.2f);
		// Counts from 0 to the score over 0.5 s of scaled time while the cup pours.
		while (t < 1)
		{
			t += Time.deltaTime / 0.5f;
			tcoin = Mathf.Lerp(0, (float)Var.score, t);
			SetTotalScoreText (tcoin);
			yield return null;
		}
		gameOverCupAnimator.SetTrigger("StopPouring");
		yield return null;
	}

	IEnumerator GameOverCoinPouringSequence ()
	{
		float t = 0;
		while (t < 1)
		{
			CurrencyParticle part = CreateCurrencyParticle(GameOverCupCenter.position, GameOverTotalScore.transform, CurrencyType.Primary);
			part.pauseBeforeMovement = false;
			part.targetSpeed = 3;
			part.velocity = new Vector3(UnityEngine.Random.Range(1, 6), -3, 0);
			// t grows by one frame's unscaled delta divided by 0.1, while each step waits 0.05 s.
			// At 60 fps that is about 0.17 per step, so roughly six particles over about 0.3 s.
			t += Time.unscaledDeltaTime/ 0.1f;
			yield return new WaitForSecondsRealtime(0.05f);
		}
	}

	void SetTotalScoreText (double value)
	{
		GameOverTotalScore.text = value.GetNumberWithSuffix(2, false, Var.suffixSize);
	}

	void RandomChooseSocialButton ()
	{
		UnityEngine.Events.UnityEvent socialClick = gameOverSocialButton.onClick;
		// A coin flip chooses between Facebook and Instagram, and the chosen handler is added to
		// the button's listeners.
		if (UnityEngine.Random.value > 0.5f) {
			gameOverSocialButtonIcon.sprite = The.resources.sprites.facebookIcon;
			socialClick.AddListener (delegate {
				FacebookButton ();
			});
		} else {
			gameOverSocialButtonIcon.sprite = The.resources.sprites.instagramIcon;
			socialClick.AddListener (delegate {
				InstagramButton ();
			});
		}
	}

	public void RevivePlayer()
	{
		Ads.ShowRewardedAd(adType.revive);
	}
    
	// チート 全ボート入手
	public void AddAllShips ()
	{
		foreach (ShipSkin skin in The.gameLogic.shipSkins) {
			if (!Var.boughtShips.Contains(skin.name)) {
				Var.boughtShips.Add(skin.name);
				Debug.Log("Bought ships CHEAT!");
			}
		}
		Var.SaveShopData ();
	}
	// clear
	public void ClearAllShips ()
	{
		Var.ClearShips ();
		// Requires Var.ClearShips to leave at least one owned ship; the first one becomes the
		// selected and displayed skin.
		Var.selectedShipName = Var.boughtShips [0];
		Var.tempSelectedShip = null;
		The.player.SetSkin (Var.boughtShips [0]);
        
		Debug.Log("Remove ships CHEAT!");
		Var.SaveShopData ();
	}
	// ランキング
	public void ShowLeaderboard ()
	{
		StartCoroutine (TempDisableInteractivity ());
		GameLogic.OnAddScoreToLeaderborad(Var.startingLevel);
		GameLogic.ShowLeaderboard ();
		ShowBlocker ("Opening leaderboard...");
		ClickFeedback ();
	}
    
	public ShipSkin GetAffordableBoat ()
	{
		int[] indexes = new int[The.gameLogic.shipSkins.Length];
		for (int i = 0; i < indexes.Length; i++) {
			indexes [i] = i;
		}

		// Fisher-Yates shuffle. Random.Range with ints excludes the upper bound, so j comes from
		// 0..i-1 and is swapped into slot i-1; with three skins, each of the six orders is equally
		// likely.
		for (int i = indexes.Length; i > 1; i--)
		{
			int j = UnityEngine.Random.Range(0, i);
			int temp = indexes[j];
			indexes[j] = indexes[i-1];
			indexes[i-1] = temp;
		}

		// Returns the first unowned, affordable, gem-priced skin in shuffled order, skipping skins
		// won through social challenges, or null if none qualifies.
		for (int i = 0; i < indexes.Length; i ++) {
			ShipSkin skin = The.gameLogic.shipSkins [indexes [i]];
			if (!Var.boughtShips.Contains(skin.name) && 
				Var.secondCurrency >= skin.price && skin.buyForRealCurrency == false && skin.challengeType != ChallengeType.Facebook && skin.challengeType != ChallengeType.Twitter && skin.challengeType != ChallengeType.Instagram) {
				return skin;
			}
		}
		return null;
	}

	public ShipSkin GetTryBoat ()
	{
		List<ShipSkin> skinsWithPowers = new List<ShipSkin> ();
		foreach (ShipSkin skin in The.gameLogic.shipSkins) {
			// Candidates have powers, can be tried and are not the current skin. The same shuffle
			// then returns the first unowned one that is not a social-challenge skin, or null.
			if (skin.HasPowers () && skin.canTry && skin.name != The.player.currentSkin.name)
				skinsWithPowers.Add(skin);
		}
		int[] indexes = new int[skinsWithPowers.Count];
		for (int i = 0; i < indexes.Length; i++) {
			indexes [i] = i;
		}
		
		for (int i = indexes.Length; i > 1; i--)
		{
			int j = UnityEngine.Random.Range(0, i);
			int temp = indexes[j];
			indexes[j] = indexes[i-1];
			indexes[i-1] = temp;
		}
		
		for (int i = 0; i < indexes.Length; i ++) {
			ShipSkin skin = skinsWithPowers [indexes [i]];
			if (!Var.boughtShips.Contains(skin.name) && 
				skin.challengeType != ChallengeType.Facebook && skin.challengeType != ChallengeType.Twitter && skin.challengeType != ChallengeType.Instagram) {
				return skin;
			}
		}
		return null;
	}

	public void GameOverBuyBoat ()
	{
		specialBoatPopup.shipSkin.skin = gameOverSkinToBuy;
		gameOverMenu.anim.ResetTrigger("Open");
		gameOverMenu.anim.SetBool("FirstPlace", false);
		gameOverMenu.anim.SetTrigger("Hide");
		// The popup shows the skin picked when the panel was built, and opens 0.15 s after the
		// panel starts hiding.
		LeanTween.delayedCall(0.15f, () =>
		{
			specialBoatPopup.Open(true);
		});
		if (telbetorSquareActive)
			TelbetorPromo.RemoveSquare();
	}

	public void GameOverTryBoat ()
	{
		Ads.ShowRewardedAd (adType.tryBoat);
	}

	public void GemsForAds ()
	{
		DisableInteractivity ();
		Ads.ShowRewardedAd (adType.gemsForAd);
	}

	public void GemsForAdsCallback ()
	{
		// Counts toward the daily cap that ShowGameOver checks.
		Var.gemsForAdsToday += 1;
		// At a game over, the run's coins are collected too and the gems fly from the gems button.
		// Elsewhere they fly from the store card that offered them, which is then cleared.
		if (The.gameLogic.gameState == GameState.GameOver || The.gameLogic.gameState == GameState.GameOverCoinsCollected) {
			CollectPoints(false);
			StartCoroutine(CoinFlyEffect(gameOverGemsForAdsGem.position, secondaryCurrencyText.transform, false, 20, CurrencyType.Secondary, true));
		} else {
			if (StoreCard.currentOffer != null) {
				StartCoroutine (CoinFlyEffect (StoreCard.currentOffer.position, secondaryCurrencyText.transform, false, 20, CurrencyType.Secondary, true));
			}
			StoreCard.currentOffer = null;
		}
		Var.secondCurrency += Var.gemsForAd;
		
		// After 0.8 s, as the gems arrive, the label counts from the old amount to the new one
		// over 1.2 s.
		LeanTween.delayedCall(0.8f, () => {
			LeanTween.value(gameObject, val => 
				{
					secondaryCurrencyText.text = Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
				}, Var.secondCurrency - Var.gemsForAd, Var.secondCurrency, 1.2f).setEaseOutQuad();
		});
		if (storeMenu.open)
			storeMenu.Refresh (false);
		Var.SaveData ();
		EnableInteractivity ();
	}

	public void GemsForTimeComplete ()
	{
		// Same gem flow as GemsForAdsCallback, with 15 particles and no game-over branch.
		if (StoreCard.currentOffer != null) {
			StartCoroutine (CoinFlyEffect (StoreCard.currentOffer.position, secondaryCurrencyText.transform, false, 15, CurrencyType.Secondary, true));
		}
		StoreCard.currentOffer = null;
		Var.secondCurrency += Var.gemsForTime;

		LeanTween.delayedCall(0.8f, () => {
			LeanTween.value(gameObject, val => 
				{
					secondaryCurrencyText.text = Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
				}, Var.secondCurrency - Var.gemsForTime, Var.secondCurrency, 1.2f).setEaseOutQuad();
		});
		if (The.guiControl.storeMenu.open)
			The.guiControl.storeMenu.Refresh (false);
		Var.SaveData ();
	}

	public void GemsForFollow ()
	{
		UseSocial (socialWebLink, socialAppLink, socialHasApp, GemsForFollowCallback);
	}

	public void GemsForFollowCallback (bool appOpened)
	{
		// Gems are granted only when the follow link paused the app; input is re-enabled either
		// way.
		if (appOpened) {
			StartCoroutine(CoinFlyEffect(gameOverGemsForFollowGem.position, secondaryCurrencyText.transform, false, 20, CurrencyType.Secondary, true));
			CollectPoints(false);
			Var.secondCurrency += Var.gemsForFollow;
			
			LeanTween.delayedCall(0.8f, () => {
				LeanTween.value(gameObject, val => 
					{
						secondaryCurrencyText.text = Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
					}, Var.secondCurrency - Var.gemsForFollow, Var.secondCurrency, 1.2f).setEaseOutQuad();
			});
			Var.SaveData ();
		}
		EnableInteractivity ();
	}

	public void DoRevive ()
	{
		followPopup.alpha = 0;
		followPopup.GetComponent<Image>().color = Color.white;
		The.gameLogic.gameState = GameState.Gameplay;
		MenuScreen.Close ("RevivePopup");
		// Cancelling the countdown stops it from reaching CancelRevive.
		LeanTween.cancel(reviveID);
	}

	public void CancelRevive ()
	{
		MenuScreen.Close ("RevivePopup");
		LeanTween.cancel(reviveID);
		// The result panel follows half a second after the popup closes.
		LeanTween.delayedCall ( 0.5f, () => {
			ShowGameOver (The.gameLogic.gameOverType);
		});
	}

	public void ShowMediationSuite ()
	{
		HeyzapAds.ShowMediationTestSuite ();
	}

	public void ShowFollowPopup (FollowMessage message, int value = 0)
	{
		string text = string.Empty;
		// A multiplier above 1 is appended as " xN".
		if (value > 1)
			text = " x" + value;

		// Font size grows with the multiplier up to 3: a value of 2 gives 70, values of 3 and up
		// give 80, and 0 or 1 give 60.
		int sizeAmount = (Mathf.Clamp(value, 1, 3) - 1) * 10;
		string size = "<size=" + (60 + sizeAmount) + ">";
		switch (message) {
			case FollowMessage.Landing:
				// Plain landings show text only after the tutorial; perfect landings always do.
				if (Var.tutorialCompleted) {
					perfectText.gameObject.SetActive(true);
					// A pending fade-out is cancelled, so the new message stays for its full 0.8 s
					// before fading out over 0.2 s.
					LeanTween.cancel (closePerfectID);
					LeanTween.value (gameObject, val => {
						perfectText.GetComponent<CanvasGroup> ().alpha = val;
					}, perfectText.GetComponent<CanvasGroup> ().alpha, 1f, 0.3f).setEaseOutQuad ();
					perfectText.text = size + "翻转加速" + text + "</size>";
					closePerfectID = LeanTween.delayedCall (0.8f, () => {
						LeanTween.value (gameObject, val => {
							perfectText.GetComponent<CanvasGroup> ().alpha = val;
						}, perfectText.GetComponent<CanvasGroup> ().alpha, 0f, 0.2f).setEaseInQuad ();
					}).id;
				}
				break;
			case FollowMessage.LandingPerfect:
				perfectText.gameObject.SetActive(true);
				LeanTween.cancel(closePerfectID);
				LeanTween.value(gameObject, val => 
				{
					perfectText.GetComponent<CanvasGroup>().alpha = val;
				}, perfectText.GetComponent<CanvasGroup>().alpha, 1f, 0.3f).setEaseOutQuad();
				perfectText.text = size + "超级翻转\n加速" + text + "</size>";
				closePerfectID = LeanTween.delayedCall(0.8f, () => 
				{
					LeanTween.value(gameObject, val => 
					{
						perfectText.GetComponent<CanvasGroup>().alpha = val;
					}, perfectText.GetComponent<CanvasGroup>().alpha, 0f, 0.2f).setEaseInQuad();
				}).id;
				break;
			case FollowMessage.FlipCount:
				// Flip counts below 1 show nothing.
				if (value < 1)
					return;
				CreateCoinAddEffect (value);
			break;
		}
	}

	public void CreateCoinAddEffect (double value)
	{
		// The previous popup is told to disappear rather than destroyed, and the clone is made
		// from the template under the same parent.
		if (currentCoinAddEffect)
			currentCoinAddEffect.anim.SetTrigger ("Disappear");
		currentCoinAddEffect = Instantiate (coinAddEffect, coinAddEffect.transform.parent);
		currentCoinAddEffect.transform.localPosition = Vector3.zero;
		currentCoinAddEffect.transform.localRotation = Quaternion.identity;
		currentCoinAddEffect.text.text = "+" + System.Math.Round (value);
		// FixedUpdate and Refresh are called once directly, so the clone is positioned before it
		// becomes visible.
		currentCoinAddEffect.FixedUpdate ();
		currentCoinAddEffect.worldToCanvasRect.Refresh ();
		currentCoinAddEffect.gameObject.SetActive (true);
	}

	public void ShowPerfectLanding()
	{
		StartCoroutine(ScreenFlash());
	}

	IEnumerator ScreenFlash()
	{
		float t = 0;
		screenFlash.gameObject.SetActive(true);
		while (t < 1f)
		{
			// Time advances at double speed, so the flash lasts half a second of scaled time.
			t += Time.deltaTime * 2;
			screenFlash.color = Color.Lerp(Color.black, Color.white, screenFlashCurve.Evaluate(t));
			yield return null;
		}
		screenFlash.gameObject.SetActive(false);
	}

    public void AddCoinsCheat()
    {
		// Grants 30 times the upgrade price at the highest current upgrade level.
		Var.totalScore += Var.GetUpgradePrice(Mathf.Max(Var.earningLevel, Var.boostLevel, Var.speedLevel, Var.offlinePointLevel)) * 30;
        Refresh();
    }


	public void AddSecondCurrencyCheat()
	{
		Var.secondCurrency += 1000;
		Refresh ();
	}
	/// <summary>
	/// 概観更新
	/// </summary>
	public void Refresh ()
	{
		// The coin counter flashes only when the total has grown since the last Refresh.
		if (oldScore < Var.totalScore) {
			primaryCurrencyAnimator.SetTrigger ("Flash");
		}
		RefreshCurrency();
		foreach (UpgradeButton button in FindObjectsOfType<UpgradeButton>()) {
			button.Refresh();
		}
		oldScore = Var.totalScore;
		RefreshLevel();

		// Any unowned skin affordable with gems sets the shop's new-ships flag; nothing here sets
		// it back to false.
		foreach (ShipSkin skin in The.gameLogic.shipSkins)
		{
			if (!Var.boughtShips.Contains(skin.name) && Var.secondCurrency >= skin.price)
			{
				ShopMenu.hasNewShips = true;
				break;
			}
		}
		mainScreen.shopExclamationMark.SetActive(ShopMenu.hasNewShips);

		// The store badge appears once the free-gems wait reaches its configured number of hours.
		mainScreen.storeExclamationMark.SetActive(storeMenu.TimedGemsWaitTimeHours() >= Var.freeGemsWaitTime);
	}

	public void RefreshCurrency()
	{
		// During a run and its game over, the total already includes this run's score, so the
		// score is subtracted until CoinFlyEffect counts it in.
		if (The.gameLogic.gameState == GameState.GameOver || The.gameLogic.gameState == GameState.Gameplay)
			primaryCurrencyText.text = Math.GetNumberWithSuffix(Var.totalScore - Var.score, 2, false, Var.suffixSize);
		else
			primaryCurrencyText.text = Math.GetNumberWithSuffix(Var.totalScore, 2, false, Var.suffixSize);
		secondaryCurrencyText.text = Math.GetNumberWithSuffix(Var.secondCurrency, 2, false, Var.suffixSize);
	}

	public void RefreshLevel()
	{
		stageText.text = Var.startingLevel.ToString();
	}

	public void DebugSkipLevel ()
	{
		Var.startingLevel += 1;
		ResetGame ();
	}

	public void SetSpriteState (Sprite pressedSprite, Button button)
	{
		SpriteState state = button.spriteState;
		state.pressedSprite = pressedSprite;
		button.spriteState = state;
	}
   
	public void UnsinkablePopupButton()
	{
		MenuScreen.Open("PowerUpPopup");
		StartCoroutine (TempDisableInteractivity ());
	}  
	///  不坠入岩浆
	public void CloseUnsinkablePopup()
	{
		MenuScreen.Close("PowerUpPopup");
	}

	public void OpenShopButton()
	{
		ClickFeedback();
		MenuScreen.Open(shopMenu);
		StartCoroutine(TempDisableInteractivity());
	}

	public void OpenStoreButton()
	{
		ClickFeedback();
		MenuScreen.Open(storeMenu);
		StartCoroutine(TempDisableInteractivity());
		mainScreen.storeExclamationMark.SetActive(false);
	}

	public void OpenMissionButton ()
	{
		ClickFeedback();
		MenuScreen.Close(mainScreen, false, true);
		missionScreen.needsBack = true;
		MenuScreen.Open(missionScreen);
		StartCoroutine(TempDisableInteractivity());
	}

	public void CloseMissionButton()
	{
		ClickFeedback();
		MenuScreen.Close(missionScreen, false, true);
		MenuScreen.Open(mainScreen);
		StartCoroutine(TempDisableInteractivity());
	}

	public void CloseShopButton()
	{
		ClickFeedback();
		Refresh();
		MenuScreen.Open(mainScreen);
		EnableInteractivity();
	}

	public void OpenOptionsButton()
	{
		ClickFeedback();
		StartCoroutine(TempDisableInteractivity());
		mainScreen.Close();
		optionsMenu.Open();
	}

	public void CloseOptionsButton()
	{
		ClickFeedback();
		optionsMenu.Close();
		mainScreen.Open();
	}

	public void LevelUpEffects()
	{
		Instantiate(levelUpEffect, levelUpEffect.transform.parent).gameObject.SetActive(true);
	}
	
	public void TogglePerfectCheat(bool newValue)
	{
		Cheats.alwaysPerfect = newValue;
	}

	public void ToggleGodmodeCheat(bool newValue)
	{
		Cheats.godmode = newValue;	
	}

	public void ToggleAds(bool newValue)
	{
		Cheats.noAds = newValue;
	}

	public void EnableInteractivity()
	{
		interactivityBlocker.SetActive(false);
	}

	public void DisableInteractivity()
	{
		interactivityBlocker.SetActive(true);
	}

    public void ClickFeedback()
    {
		Audio.PlayClip(The.sound.click);
		Vibration.Impact(0);
    }

	public IEnumerator TempDisableInteractivity (float waitTime = 0.25f)
	{
		// Overlapping calls share one blocker: the first wait to end lifts it, even if another
		// call is still waiting.
		DisableInteractivity();
		yield return new WaitForSecondsRealtime(waitTime);
		EnableInteractivity();
	}
}
