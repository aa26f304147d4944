/*
 * Main menu that can offer one upgrade for free through a rewarded ad. At Start it looks for
 * upgrades the player can't afford and marks the first one. On the next Update it shows the free
 * graphics on that button only, resets gameCount and saves. Opening the menu fetches an ad when an
 * offer is pending and none is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;


public class MainMenu : MenuScreen {
    [Header("Main Menu")]
    public GameObject shopExclamationMark;
    public GameObject storeExclamationMark;
    public GameObject tutorialBar;

    public UpgradeButton[] upgradeButtons;

	internal bool shouldAddFreeUpgrade;
	internal UpgradeButton freeUpgradeTargetButton;


	public override void Start () {
		base.Start();
		tutorialBar.SetActive(true);

		CheckFreeUpgrade ();

	}

	public override void Open (bool useAnimation = true, bool setPreviousMenu = true) {

		base.Open (useAnimation, setPreviousMenu);
		The.guiControl.UnhideProgressBar ();

		if (shouldAddFreeUpgrade) {

			bool adAvailable = Heyzap.HZIncentivizedAd.IsAvailable ();

			if (adAvailable == false) {
				Heyzap.HZIncentivizedAd.Fetch ();
			}

		}
	}

	void CheckFreeUpgrade () {
		// The offer is skipped only when too few games have passed and either the notification
		// limit was reached or the offer was used. Once gamesToFreeUpgrade games have passed, it
		// is always checked.
		if (Var.gameCount < Var.gamesToFreeUpgrade && (Var.upgradeForAdNotificationCount >= Var.maxUpgradeForAdNotifications ||  Var.upgradeForAdUsed)) {
			return;
		}

		List<UpgradeButton> expensiveButtons = new List<UpgradeButton> ();

		foreach (UpgradeButton button in upgradeButtons) {
			Debug.Log ("checking! score: " + Var.totalScore + " price: " + Var.GetUpgradePrice (button.GetLevel ()));
			// A button counts as unaffordable when totalScore is below the price for its current
			// level.
			if (Var.totalScore < Var.GetUpgradePrice(button.GetLevel())) {


				expensiveButtons.Add (button);
				Debug.Log ("found expensive button!");
			}
		}

		// This event fires while the count is 0, even if no button turns out to be unaffordable.
		if (Var.upgradeForAdNotificationCount == 0) {
			Analytics.CustomEvent ("upgradeAd_shown");
		}

		if (expensiveButtons.Count > 0) {

			shouldAddFreeUpgrade = true;
			Var.upgradeForAdNotificationCount++;
			// The first unaffordable button in inspector order becomes the target.
			freeUpgradeTargetButton = expensiveButtons [0];

		}

	}

	void Update () {
		// The flag is cleared straight away, so this block runs once per offer. Resetting
		// gameCount to 0 restarts the games-to-free-upgrade count.
		if (shouldAddFreeUpgrade) {
			bool adAvailable = Heyzap.HZIncentivizedAd.IsAvailable () || Application.isEditor;
			shouldAddFreeUpgrade = false;
			Var.gameCount = 0;
			foreach (UpgradeButton button in upgradeButtons) {
				if (button == freeUpgradeTargetButton) {
					button.EnableFreeGraphics ();
				}
				else {
					button.DisableFreeGraphics ();
				}
			}

			Var.SaveData ();
		}
	}

}
