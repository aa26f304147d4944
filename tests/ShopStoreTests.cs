using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

/// <summary> Upgrades, the shop, the store and its purchases, the game-over offers and the special boat popup. </summary>
public class ShopStoreTests : IDisposable
{
	string settings = Path.GetTempFileName();

	/// <summary> A profile past the tutorial, started again; its remote settings leave out the lucky find runs. </summary>
	GameSession AfterTutorial(string remoteSettings = "")
	{
		File.WriteAllText(settings, "{\"mystery_box_chance\": 0" + remoteSettings + "}");
		Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", settings);
		GameSession game = GameSession.PastTutorial();
		game.Do("tap GuiControl CloseMissionButton", "wait 1");
		return game;
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", null);
		UnityEngine.RemoteSettings.Reload();
		File.Delete(settings);
	}

	/// <summary> Plays a run holding on, on to the game over screen (past the missions screen if it comes first). </summary>
	static void RaceToGameOver(GameSession game)
	{
		game.Do("tap GuiControl StartGame", "hold");
		Assert.True(game.RunUntil(() => The.gameLogic.gameState == GameState.GameOver, 60));
		game.Do("release", "wait 3");
		if (The.missionScreen.open)
			game.Do("tap GuiControl CloseChallengeCompletePopup false", "wait 3");
		Assert.True(The.guiControl.gameOverMenu.open);
	}

	static StoreCard[] Cards() => UnityEngine.Object.FindObjectsOfType<StoreCard>();

	[Fact]
	public void UpgradesBuyWithCoinsAndTheFirstUnaffordableOneIsFreeForAnAdOnce()
	{
		using (GameSession game = AfterTutorial())
		{
			// No coins: the boost takes nothing; earnings (the first too dear) is offered for an ad, which gives the level.
			Assert.Contains("BoostPrice: 200", game.Do("tap Boost BuyUpgrade", "wait 1", "text BoostPrice"));
			Assert.Contains("Ads: reward for freeUpgrade", game.Do("tap Earnings BuyUpgrade", "wait 2"));
			Assert.Equal((1, 0.0, 2, true), (Var.boostLevel, Var.totalScore, Var.earningLevel, Var.upgradeForAdUsed));

			// Used: the next start offers none.
			game.Restart();
			Assert.DoesNotContain("Ads: rewarded ad", game.Do("wait 4", "tap GuiControl CloseMissionButton", "wait 1", "tap Earnings BuyUpgrade", "wait 2"));
			string printed = game.Do("tap GuiControl AddCoinsCheat", "tap Boost BuyUpgrade", "wait 1", "text BoostLevel", "text BoostPrice");
			Assert.Equal((2, 2, 12000.0 - 200), (Var.earningLevel, Var.boostLevel, Var.totalScore));
			Assert.Contains("BoostLevel: 110%", printed);
			Assert.Contains("BoostPrice: 400", printed);
		}
	}

	[Fact]
	public void ShopSellsForGemsOrOpensTheGemOfferThroughBillingSelectsTriesForAnAdAndUnlocksByFollowing()
	{
		using (GameSession game = new GameSession())
		{
			// Sixteen boats listed (the secret one only once owned); too few gems for the Speedboat: the gem offer, unpaid.
			string printed = game.Do("wait 4", "tap GuiControl OpenShopButton", "wait 1", "text ShipCount", "tap ShipList JumpToElement 1", "wait 1",
				"tap Shop PressBuyButton", "wait 1", "show", "text OfferAmount", "tap OfferPopup PurchaseOffer", "wait 1", "text ErrorText");
			Assert.Contains("ShipCount: 1/16", printed);
			Assert.Contains("screens=OfferPopup", printed);
			Assert.Contains("OfferAmount: 100", printed);
			Assert.Contains("ErrorText: Purchase not completed", printed);
			Assert.Equal(0, Var.secondCurrency);

			// Paid: the gems come, the popup goes back to the shop on the wanted boat; bought, then chosen.
			UnityPurchasing.approvePurchases = true;
			Assert.Contains("screens=Shop", game.Do("tap Purchaser CloseErrorPopup", "tap OfferPopup PurchaseOffer", "wait 4", "show", "tap Shop PressBuyButton", "wait 1"));
			Assert.Equal((40, true), (Var.secondCurrency, Var.boughtShips.Contains("Speedboat")));
			Assert.Contains("screens=MainScreen", game.Do("tap Shop PressBuyButton", "wait 1", "show"));
			Assert.Equal(("Speedboat", "Speedboat"), (Var.selectedShipName, The.player.currentSkin.name));

			// A boat with a power, tried for an ad: the player's for now, the saved choice kept.
			game.Do("tap GuiControl OpenShopButton", "wait 1", "tap ShipList JumpToElement 6", "wait 1", "tap Shop TryBoat", "wait 2");
			Assert.Equal(("RocketBoat", "RocketBoat", "Speedboat", false), (The.player.currentSkin.name, Var.tempSelectedShip, Var.selectedShipName, Var.boughtShips.Contains("RocketBoat")));

			// Following: the link opens (the game pauses), and back in the game the boat is unlocked.
			printed = game.Do("tap GuiControl OpenShopButton", "wait 1", "tap ShipList JumpToElement 10", "wait 1", "tap Shop PressBuyButton", "wait 1", "text ShipDescription");
			Assert.Contains("OpenURL: http://twitter.com/", printed);
			Assert.Contains("ShipDescription: Ship unlocked!", printed);
			Assert.Contains("TwitterBoat", Var.boughtShips);
		}
	}

	[Fact]
	public void TheBoatListFollowsOnlyTheFingerOnItAndItsDotFindsTheBoatAgainOnReopening()
	{
		using (GameSession game = AfterTutorial())
		{
			// Closed and opened again on the same boat, the dot under the list still marks it (the first place).
			game.Do("tap GuiControl OpenShopButton", "wait 1", "key Escape", "wait 1", "tap GuiControl OpenShopButton", "wait 2");
			Assert.True(The.guiControl.shopMenu.positionDot.anchoredPosition.x > 0f);
			// The shop starts without the main menu's children.
			Assert.DoesNotContain("Exception:", game.Log);

			// Lifted on any frame, whether a fixed step runs in it or not (13 frames a try, 5 fixed steps in 6 frames), the list lets go.
			InfiniScrollRect list = The.guiControl.shopMenu.scrollRect;
			for (int i = 0; i < 6; i++)
			{
				game.Do("hold");
				list.OnPointerDown(null);
				game.Do("drag 200", "release", "wait " + (10 / 60f).ToString(CultureInfo.InvariantCulture));
				Assert.False(list.grabbed);
			}

			// A tap somewhere else starts where it lands: the list stays on its boat.
			game.Do("wait 3", "drag -1200");
			object centred = list.closestElement;
			game.Do("hold");
			list.OnPointerDown(null);
			game.Do("release", "wait 3");
			Assert.Same(centred, list.closestElement);
		}
	}

	[Fact]
	public void StoreBuildsItsCardsAndPaysFreeGemsAndGemsForAnAdUpToTheDailyCap()
	{
		using (GameSession game = new GameSession())
		{
			// The daily boat, gems for an ad, free gems on a timer, remove ads (the gem packs are in the hidden Gems section).
			game.Do("wait 4", "tap GuiControl OpenStoreButton", "wait 1");
			Assert.Equal(new[] { StoreCard.ButtonType.WatchAd, StoreCard.ButtonType.Free, StoreCard.ButtonType.Normal }, Cards().Skip(1).Select(c => c.buttonType));
			Assert.NotNull(Cards()[0].data.skin);
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<StoreCard>(true).Count(c => c.data != null && c.data.consumable));

			Assert.Contains("Ads: reward for gemsForAd", game.Do("tap StoreCardTemplate(Clone)#2 Click", "wait 3"));
			Assert.Equal((20, 1), (Var.secondCurrency, Var.gemsForAdsToday));
			Assert.Contains("CardTimer#1: 03:59:5", game.Do("tap StoreCardTemplate(Clone)#3 Click", "wait 1", "text CardTimer#1"));
			Assert.Equal(25, Var.secondCurrency);
			Assert.False(Cards().First(c => c.data.timedOffer).freeButton.interactable);

			// Nine more ads reach the cap of ten a day: the card is gone.
			for (int i = 0; i < 9; i++)
				game.Do("tap StoreCardTemplate(Clone)#2 Click", "wait 3");
			Assert.Equal((10, 25 + 9 * 20), (Var.gemsForAdsToday, Var.secondCurrency));
			Assert.DoesNotContain(Cards(), c => c.buttonType == StoreCard.ButtonType.WatchAd);
		}
	}

	[Fact]
	public void BillingDeclinesTheMoneyBoatAndRemoveAdsUnpaidAndGrantsThemApproved()
	{
		using (GameSession game = new GameSession())
		{
			// Opened again until the daily deal is the boat sold for money: its card goes to billing, at the store's price.
			game.Do("wait 4");
			for (int i = 0; i < 60 && !game.Do("tap GuiControl OpenStoreButton", "text CardBoatName#1").Contains("LUCKY DUCK"); i++)
				game.Do("tap GuiControl CloseShopButton");
			string printed = game.Do("text CardPrice#1", "tap StoreCardTemplate(Clone)#1 Click", "wait 1", "text ErrorText",
				"tap Purchaser CloseErrorPopup", "tap StoreCardTemplate(Clone)#4 Click", "wait 1", "text ErrorText");
			Assert.Contains("CardPrice#1: $", printed);
			Assert.Equal(2, printed.Split("ErrorText: Purchase not completed").Length - 1);
			Assert.Equal((false, true, 0), (Var.boughtShips.Contains("Duck"), Var.adsEnabled, Var.secondCurrency));

			UnityPurchasing.approvePurchases = true;
			game.Do("tap Purchaser CloseErrorPopup", "tap StoreCardTemplate(Clone)#4 Click", "wait 1");
			Assert.False(Var.adsEnabled);
			Assert.DoesNotContain(Cards(), c => c.data.removeAds);
			Assert.Contains("screens=MainScreen", game.Do("tap StoreCardTemplate(Clone)#1 Click", "wait 1", "show"));
			Assert.Equal((true, 50), (Var.boughtShips.Contains("Duck"), Var.secondCurrency));
		}
	}

	[Fact]
	public void GameOverOffersGemsForAnAdUpToTheCapThenABoatToTryThatTheNextRunUses()
	{
		using (GameSession game = AfterTutorial(", \"gameover_offer_a_chance\": 1, \"gameover_offer_c_chance\": 1, \"gems_for_ads_day_total\": 1"))
		{
			RaceToGameOver(game);
			Assert.Equal((true, false), (The.guiControl.gameOverGemsForAdsButton.activeSelf, The.guiControl.GameOverDoubleButton.gameObject.activeSelf));
			int gems = Var.secondCurrency;
			game.Do("tap GuiControl GemsForAds", "wait 6", "tap GuiControl CloseMissionButton", "wait 1");
			Assert.Equal((gems + Var.gemsForAd, 1), (Var.secondCurrency, Var.gemsForAdsToday));

			// The cap reached: a boat with a power to try; the ad reloads the scene and the run uses it (the run's coins counted once).
			RaceToGameOver(game);
			Assert.Equal((false, true), (The.guiControl.gameOverGemsForAdsButton.activeSelf, The.guiControl.gameOverTryBoatButton.activeSelf));
			(string boat, double coins) = (ShopMenu.tryBoat, Var.totalScore);
			game.Do("tap GuiControl GameOverTryBoat", "wait 4", "tap GuiControl CloseMissionButton", "wait 1", "tap GuiControl StartGame", "wait 2");
			Assert.Equal((GameState.Gameplay, boat, "Jetski4", coins), (The.gameLogic.gameState, The.player.currentSkin.name, Var.selectedShipName, Var.totalScore));
		}
	}

	[Fact]
	public void SpecialBoatPopupSellsTheGameOversBoatForGemsAndTheNextRunUsesIt()
	{
		using (GameSession game = AfterTutorial())
		{
			game.Do("tap GuiControl AddSecondCurrencyCheat");
			RaceToGameOver(game);
			game.Do("tap GuiControl GameOverBuyBoat", "wait 1");
			Assert.True(The.guiControl.specialBoatPopup.open);
			ShipSkin skin = The.guiControl.specialBoatPopup.shipSkin.skin;
			(string boat, int price, double coins, int gems) = (skin.name, skin.price, Var.totalScore, Var.secondCurrency);
			game.Do("tap SpecialBoatPopup BuyBoat", "wait 3", "tap GuiControl CloseMissionButton", "wait 1");
			Assert.Equal((gems - price, true, boat, boat, coins), (Var.secondCurrency, Var.boughtShips.Contains(boat), Var.selectedShipName, The.player.currentSkin.name, Var.totalScore));
		}
	}
}
