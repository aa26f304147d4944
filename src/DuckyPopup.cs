/*
 * Shows one ship skin for sale and buys it with either real money or the second currency. Open
 * restores the graphics scale that earlier close animations shrank to zero, previews the skin, and
 * fills in the price and button colour. BuyBoat does nothing for owned skins, hands real-money
 * buys to the purchaser, spends currency when there is enough, and otherwise offers the shortfall.
 * CompletePurchase plays the buy effect; at game over it resets the game, otherwise it applies the
 * skin, saves and closes after a delay. ClosePopup shrinks the graphics before closing.
 */
using Rennotra.Tween;
using UnityEngine;
using UnityEngine.UI;
 
public class DuckyPopup : MenuScreen
{
    public UIShipSkin shipSkin;
    public Text buyButtonText;
    public GameObject buyEffect;
    public GameObject graphicsHolder;
    public GameObject gemIcon;
    private Vector3 startingScale;
    public GameObject gradient;
    public Button buyButton;

    public override void Awake()
    {
        // Captured before any tween runs, because ClosePopup and CompletePurchase scale
        // graphicsHolder to zero and Open needs the original size back.
        startingScale = graphicsHolder.transform.localScale;
        base.Awake();
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);
        graphicsHolder.transform.localScale = startingScale;
        gradient.SetActive(false);
        // The try flag is raised only while Setup runs and is cleared again at the end of Open.
        shipSkin.skin.tryShip = true;
        shipSkin.Setup(shipSkin.skin);
        if (shipSkin.skin.buyForRealCurrency)
        {
            SetPriceString();
        }
        else
        {
            buyButtonText.text = Rennotra.Math.Math.GetNumberWithSuffix(shipSkin.skin.price, 1, false, Var.suffixSize, false);
            // Blue means the player cannot afford it; a price equal to the balance counts as
            // affordable and gets green, matching the >= check in BuyBoat.
            if (shipSkin.skin.price > Var.secondCurrency)
            {
                buyButton.GetComponent<Image>().sprite = The.resources.sprites.buttonBlue;
                The.guiControl.SetSpriteState(The.resources.sprites.buttonBluePressed, buyButton);
            }
            else
            {
                buyButton.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
                The.guiControl.SetSpriteState(The.resources.sprites.buttonGreenPressed, buyButton);
            }
        }
        gemIcon.SetActive(!shipSkin.skin.buyForRealCurrency);
        shipSkin.skin.tryShip = false;
    }

    public void BuyBoat()
    {
        // Owned skins are ignored, so a repeated tap cannot charge twice.
        if (Var.boughtShips.Contains(shipSkin.skin.name))
        {
            return;
        }
        if (shipSkin.skin.buyForRealCurrency)
        {
            // The real-money path stops here; CompletePurchase is not called from this branch.
            The.purchaser.BuyBoat(shipSkin.skin.androidPurchaseString);
        }
        else if (Var.secondCurrency >= shipSkin.skin.price)
        {
            Var.secondCurrency -= shipSkin.skin.price;
            The.shopMenu.BuySkin(shipSkin.skin, false);
            Var.selectedShipName = shipSkin.skin.name;
            The.guiControl.gameOverBuyBoatButton.GetComponent<Button>().interactable = false; //make sure I can't buy it again
            CompletePurchase();
        }
        else
        {
            // Passes only the missing amount, e.g. price 500 with a balance of 320 offers 180.
            The.guiControl.shopMenu.ShowGemOffer(shipSkin.skin.price - Var.secondCurrency);
        }
    }

    private void SetPriceString()
    {
        string priceString = The.purchaser.GetPrice(shipSkin.skin.androidPurchaseString);
        // A null, empty or whitespace-only price is replaced by a fixed fallback text.
        if (priceString == null || priceString.Trim() == string.Empty)
        {
            priceString = "不可购买";
        }
        buyButtonText.text = priceString;
    }

    public void CompletePurchase()
    {
        buyEffect.SetActive(true);
        if (The.gameLogic.gameState == GameState.GameOver)
        {
            LeanTween.delayedCall(1, delegate
            {
                // The run score was banked at game over; zeroing it keeps it counted only once.
                Var.score = 0;
                LeanTween.scale(graphicsHolder, Vector3.zero, 0.15f).setEaseOutQuad();
                LeanTween.delayedCall(0.15f, delegate
                {
                    The.guiControl.ResetGame();
                });
            });
        }
        else
        {
            // The player's skin only changes after the tutorial; the purchase is saved either way.
            if (Var.tutorialCompleted && shipSkin != null)
            {
                The.player.SetSkin(shipSkin.skin);
                Var.selectedShipName = shipSkin.skin.name;
            }
            Var.SaveData();
            // The 1.5 s delay leaves the buy effect visible before the popup closes.
            LeanTween.delayedCall(1.5f, delegate
            {
                ClosePopup();
            });
        }
    }

    public void ClosePopup()
    {
        shipSkin.skin.tryShip = false;
        LeanTween.scale(graphicsHolder, Vector3.zero, 0.15f).setEaseOutQuad();
        // The delay matches the 0.15 s shrink, so the menu closes once the graphics have vanished.
        LeanTween.delayedCall(0.15f, delegate
        {
            Close();
            // Reopens whichever screen the popup covered; other states open nothing.
            if (The.gameLogic.gameState == GameState.GameOver)
            {
                The.guiControl.gameOverMenu.anim.SetTrigger("Open");
            }

            else if (The.gameLogic.gameState == GameState.MainMenu)
            {
                The.guiControl.mainScreen.Open();
            }
        });
    }

}
