/*
 * Popup offering either coins bought with gems or gems bought through a store purchase. Setup
 * stores the offer and Refresh redraws it. PurchaseOffer pays in gems when the balance covers the
 * cost; otherwise it saves the coin offer and cross-fades to the shop's first gem offer. Back then
 * returns to the saved coin offer instead of closing, and closes only when no earlier offer is
 * held. canClick blocks repeat taps while a fade, purchase or payout is under way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rennotra.Math;

public enum RewardType {
	coins,
	secondCurrency
}

[System.Serializable]
public class OfferCheckEvent : UnityEngine.Events.UnityEvent<bool> { }
public class OfferPopup : MenuScreen {
	public Text titleText;
	public Image rewardTypeIcon;
	public Image buttonImage;
	public Text rewardAmountText;
	public GameObject gemPile;
	public GameObject coinPile;
	public Text rewardCostText;
	public GameObject rewardCostIcon;
	public CanvasGroup contentCanvasGroup;
	public AnimationCurve fadeCurve;

	//Info for setting the offer
	RewardType rewardType;
	int rewardAmount;
	int cost;
	string offerString;

	//Info for the previous offer to go back to
	bool hasPrevOffer;
	RewardType prevRewardType;
	int prevRewardAmount;
	int prevCost;
	string prevOfferString;

	public Animator shineAnim;

	bool canClick = true;

	void Start() {

	}


	void Update() {

	}

	public override void Open(bool useAnimation = true, bool setPreviousMenu = true) {
		base.Open(useAnimation, setPreviousMenu);
		canClick = true;

		The.guiControl.HideProgressBar();
		The.guiControl.ShowBackgroundFade(false);
	}

	public override void Back() {
		if (hasPrevOffer) {
			StartCoroutine(ChangeOffer(prevRewardType, prevRewardAmount, prevCost, prevOfferString));
			hasPrevOffer = false;
		}
		else {
			if (currentMenu == The.guiControl.mainScreen) {
				The.guiControl.UnhideProgressBar();
			}
			The.guiControl.EnableInteractivity();
			base.Back();
		}
	}

	public void Setup(RewardType rewardType, int rewardAmount, int cost = 0, string offerString= "") {
		this.rewardType = rewardType;
		this.rewardAmount = rewardAmount;
		this.cost = cost;
		this.offerString = offerString;
		Refresh();
	}

	void Refresh() {
		switch (rewardType) {
			case RewardType.coins:
				titleText.text = "NOT ENOUGH COINS";
				coinPile.SetActive(true);
				gemPile.SetActive(false);
				rewardTypeIcon.sprite = The.resources.sprites.coinIcon;
				rewardCostIcon.SetActive(true);
				rewardAmountText.text = (Math.GetNumberWithSuffix(rewardAmount, shortened: false));
				rewardCostText.text = (Math.GetNumberWithSuffix(cost, shortened: false, suffix: Var.suffixSize));
				// Green when the gem balance covers the cost, blue otherwise; PurchaseOffer uses
				// the same check to choose its path.
				if (Var.secondCurrency >= cost) {
					buttonImage.sprite = The.resources.sprites.buttonGreen;
					The.guiControl.SetSpriteState(The.resources.sprites.buttonGreenPressed, buttonImage.GetComponent<Button>());
				}
				else {
					buttonImage.sprite = The.resources.sprites.buttonBlue;
					The.guiControl.SetSpriteState(The.resources.sprites.buttonBluePressed, buttonImage.GetComponent<Button>());
				}
			break;

			case RewardType.secondCurrency:
				titleText.text = "NOT ENOUGH GEMS";
				coinPile.SetActive(false);
				gemPile.SetActive(true);
				rewardTypeIcon.sprite = The.resources.sprites.gemIcon;
				rewardCostIcon.SetActive(false);

				string priceString = The.purchaser.GetPrice(offerString);
				// A null or blank store price falls back to a plain label, so the button still
				// shows text.
				if (priceString == null || priceString.Trim() == string.Empty) {
					priceString = "BUY";
				}
				
				rewardAmountText.text = (rewardAmount.ToString());
				rewardCostText.text = (priceString);
				
				buttonImage.sprite = The.resources.sprites.buttonGreen;
				The.guiControl.SetSpriteState(The.resources.sprites.buttonGreenPressed, buttonImage.GetComponent<Button>());
			break;

			default:
			break;
		}

		if (shineAnim) {
			shineAnim.Rebind();
		}
	}

	public void PurchaseOffer() {
		if (canClick) {
			canClick = false;
			switch (rewardType) {
				case RewardType.coins:
					if (Var.secondCurrency >= cost) {
						Var.secondCurrency -= cost;
						The.guiControl.RefreshCurrency();

						CoinFlyEffect();
					}
					else {
						OfferData offerData = The.shopMenu.gemOffers[0];
						prevRewardType = rewardType;
						prevRewardAmount = rewardAmount;
						prevCost = cost;
						prevOfferString = offerString;
						hasPrevOffer = true;

						StartCoroutine(ChangeOffer(RewardType.secondCurrency, offerData.gems, 0, offerData.purchaseIdAndroid));
					}
				break;


				case RewardType.secondCurrency:
					The.purchaser.BuyConsumable(offerString, 0, rewardAmount, gemPile.transform);

					// Clicks are re-enabled after half a second, whatever BuyConsumable does.
					LeanTween.delayedCall(0.5f, () => { canClick = true; });
				break;
			}
		}
	}

	public void NoThanksButton() {
		if (canClick) {
			// Clearing the saved offer first makes Back close the popup rather than return to the
			// coin offer.
			hasPrevOffer = false;
			canClick = false;
			Back();
		}
	}

	/// <summary>
	/// Fades the content out, swaps the offer, then fades it back in. Each fade moves five units
	/// per second of scaled time, about 0.2 seconds at normal speed. Clicks stay locked until the
	/// fade-in ends.
	/// </summary>
	IEnumerator ChangeOffer(RewardType RewardType, int RewardAmount, int Cost = 0, string OfferString = "") {
		canClick = false;
		var t = 0f;
		while (t < 1f) {
			t += Time.deltaTime * 5;
			contentCanvasGroup.alpha = 1 - fadeCurve.Evaluate(t);
			yield return null;
		}
		Setup(RewardType, RewardAmount, Cost, OfferString);
		t = 0;
		while (t < 1f) {
			t += Time.deltaTime * 5;
			contentCanvasGroup.alpha = fadeCurve.Evaluate(t);
			yield return null;
		}
		canClick = true;
	}

	public void CoinFlyEffect() {
		var target = The.guiControl.primaryCurrencyText;
		StartCoroutine(The.guiControl.CoinFlyEffect(coinPile.transform.position, target.transform, false, 20, CurrencyType.Primary, false));
		StoreCard.currentOffer = null;
		// The coin reward goes into Var.totalScore at once and is saved; the displayed number
		// catches up later.
		Var.totalScore += rewardAmount;
		LeanTween.delayedCall(1f, delegate () {
			// After one second the text counts from the old total to the new one over 1.2 seconds,
			// so the popup closes at 2.2 seconds, as the count ends.
			LeanTween.value(gameObject, (float val) => { target.text = (Math.GetNumberWithSuffix(val, shortened: false, suffix: Var.suffixSize)); }, (float)(Var.totalScore - rewardAmount), (float)Var.totalScore, 1.2f).setEaseOutQuad();

		});
		Var.SaveData();
		LeanTween.delayedCall(2.2f, () => {
			Back();
		});
	}
}
