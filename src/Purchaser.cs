/*
 * Wraps Unity IAP for the game's store. On Start it registers the no-ads product, every ship skin
 * sold for real money and every regular offer, then passes itself to UnityPurchasing as the
 * listener. The Buy methods check connectivity and show a blocker. They store bonus coins, bonus
 * gems and an optional fly-from transform in static fields, then start the purchase through
 * BuyProductID. When the store later calls ProcessPurchase, the product id and those stored values
 * decide the reward: ads are removed, a skin is unlocked, or the bonuses are added with a fly-in
 * animation. Because that state is shared, a Buy call must set it before the store delivers the
 * matching purchase.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Heyzap;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;


public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "gardenix.flippyrace.noads";
    public static string kProductIDSubscription = "subscription";

    /// <summary>
    /// InitializePurchasing copies this into kProductIDNonConsumable, so this value is what gets
    /// registered and compared in ProcessPurchase.
    /// </summary>
    public static string androidConsumable = "gardenix.flippyrace.noads";
    public static string iOSNonConsumable = "gardenix.flippyrace.noads";

    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    /// <summary>
    /// Set by RestorePurchases and cleared by every Buy call; while true it suppresses the "Ads
    /// removed" popup for purchases replayed by a restore.
    /// </summary>
    private bool restoring = false;

    /// <summary>
    /// Static, so all instances share one store connection; both fields must be set by
    /// OnInitialized before IsInitialized reports true.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Filled during initialization; ProcessPurchase uses boatStrings to decide whether a product
    /// unlocks a skin.
    /// </summary>
    private static List<string> boatStrings;
    private static List<string> consumables;

    /// <summary>
    /// Rewards paid by the next ProcessPurchase call; each is reset to 0 once it has been paid.
    /// </summary>
    private static int bonusCoins;
    private static int bonusGems;

    /// <summary>
    /// Start point of the currency fly effect; it is only replaced when a non-null source is
    /// passed, so it can still hold an earlier transform.
    /// </summary>
    private static Transform currencyOrigin;

    private void Awake()
    {
        The.purchaser = this;
    }

    void Start()
    {
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        // Until OnInitialized has run, a repeat call rebuilds both lists and starts initialization
        // again.
        if (IsInitialized())
        {
            return;
        }

        boatStrings = new List<string>();
        consumables = new List<string>();

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        kProductIDNonConsumable = androidConsumable;
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);

        // Only skins flagged buyForRealCurrency become store products, keyed by the same Android
        // purchase string that ProcessPurchase later matches.
        foreach (ShipSkin skin in The.gameLogic.shipSkins)
        {
            if (!skin.buyForRealCurrency)
                continue;

            builder.AddProduct(skin.androidPurchaseString, ProductType.NonConsumable);
            boatStrings.Add(skin.androidPurchaseString);
        }

        // Offers are consumable, so the store allows buying them again and again.
        foreach (OfferData regular in The.guiControl.storeMenu.regularOffers)
        {
            builder.AddProduct(regular.purchaseIdAndroid, ProductType.Consumable);
            consumables.Add(regular.purchaseIdAndroid);
        }
        

        // Asynchronous: the store answers later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Buys the no-ads product directly; it shows no blocker and leaves the stored bonuses as they
    /// are.
    /// </summary>
    public void BuyConsumable()
    {
        BuyProductID(kProductIDNonConsumable);
    }

    /// <summary>
    /// UI entry point; input is disabled here and re-enabled by ShowError.
    /// </summary>
    public void BuyRemoveAds()
    {
        The.guiControl.DisableInteractivity();
        BuyRemoveAds(0, 0, null);
    }

    public void BuyRemoveAds(int bonusCoins = 0, int bonusGems = 0, Transform gemSource = null)
    {
        // When ads are already off there is nothing to buy.
        if (!Var.adsEnabled)
        {
            ShowError("Already purchased");
            return;
        }

        if (!The.guiControl.CheckInternetConnection())
        {
            ShowError("Could not connect");
            return;
        }

        The.guiControl.ShowBlocker("Contacting Store..");
        restoring = false;

        if (gemSource != null)
        {
            currencyOrigin = gemSource;
        }

        if (!IsInitialized())
        {
            ShowError("Could not connect");
        }

        // These values are read back in ProcessPurchase, not passed to the store.
        Purchaser.bonusCoins = bonusCoins;
        Purchaser.bonusGems = bonusGems;

		BuyProductID(kProductIDNonConsumable);
    }

    public void BuyBoat(string boatID, int bonusCoins = 0, int bonusGems = 0, Transform gemSource = null)
    {
        if (!The.guiControl.CheckInternetConnection())
        {
            ShowError("Could not connect");
            return;
        }

        // Ids not registered at initialization are ignored: no error and no blocker.
        if (!boatStrings.Contains(boatID))
        {
            return;
        }

        The.guiControl.ShowBlocker("Contacting Store..");
        restoring = false;

        if (gemSource != null)
        {
            currencyOrigin = gemSource;
        }

        if (!IsInitialized())
        {
            ShowError("Could not connect");
        }

        Purchaser.bonusCoins = bonusCoins;
        Purchaser.bonusGems = bonusGems;

		BuyProductID(boatID);
    }

    /// <summary>
    /// Unlike BuyBoat, the id is not checked against the registered list; BuyProductID reports an
    /// unknown id as "Purchase not completed".
    /// </summary>
    public void BuyConsumable(string consumableID, int bonusCoins = 0, int bonusGems = 0, Transform gemSource = null)
    {
        if (!The.guiControl.CheckInternetConnection())
        {
            ShowError("Could not connect");
            return;
        }

        The.guiControl.ShowBlocker("Contacting Store..");
        restoring = false;

        if (gemSource != null)
        {
            currencyOrigin = gemSource;
        }

        if (!IsInitialized())
        {
            ShowError("Could not connect");
        }

        Purchaser.bonusCoins = bonusCoins;
        Purchaser.bonusGems = bonusGems;

		Debug.LogError("currency origin 1: " + currencyOrigin);
        BuyProductID(consumableID);
		Debug.LogError("currency origin 2: " + currencyOrigin);
    }

    public void BuySubscription()
    {
        BuyProductID(kProductIDSubscription);
    }

    /// <summary>
    /// Any exception while showing the popup is swallowed, so store callbacks keep running.
    /// </summary>
    public void ShowError(string errorMessage = "Could not connect")
    {
        try
        {
            The.guiControl.errorText.text = errorMessage;
            MenuScreen.Open("ErrorPopup");
            The.guiControl.EnableInteractivity();
        }
        catch { }
    }

    /// <summary>
    /// Returns the store's localized price string, or null before initialization. An unknown id
    /// also yields null, because reading metadata from the missing product throws and the catch
    /// returns null. Callers must handle null.
    /// </summary>
    public string GetPrice(string productID)
    {
        if (!IsInitialized())
        {
            return null;
        }

        try
        {
            Product product = m_StoreController.products.WithID(productID);
            string formattedPrice = product.metadata.localizedPriceString;
            return formattedPrice;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Shared end of all Buy paths; the result arrives later through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
                The.guiControl.ShowBlocker("Contacting Store..");
            }
            else
            {
                ShowError("Purchase not completed");
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            ShowError("Could not connect");
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            ShowError("Could not connect");
            return;
        }

        // Replayed purchases must not pay out bonuses stored by an earlier Buy call.
        bonusCoins = 0;
        bonusGems = 0;

        restoring = true;

        // A real restore runs only on Apple platforms, and only while ads are still on. Elsewhere,
        // or when ads are already removed, it just reports success.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (Var.adsEnabled)
            {
                The.guiControl.ShowBlocker("Contacting store..");
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
               
                apple.RestoreTransactions(
                    (bool result) =>
                    {
                        // On a false result this callback does nothing further.
                        if (result)
                        {
                            MenuScreen.Close("IntegrationLoading", false, true);

                            The.guiControl.ShowBlocker("Restoring purchases");
                            // Estimated time keeps the 1.5 s delay running even when the time
                            // scale is paused.
                            LeanTween.delayedCall(1.5f, () =>
                            {
                                ShowError("Purchases restored");
                            }).setUseEstimatedTime(true);
                        }                        
                    });
            }
            else
            {
                ShowError("Purchases restored");
                
            }
        }
        else
        {
            ShowError("Purchases restored");
        }
    }

    /// <summary>
    /// From here IsInitialized is true, and purchases and price lookups work.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        try
        {
            MenuScreen.Close("IntegrationLoading", false, true);
        }
        catch { }

        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Only logs. The store stays uninitialized, so later buys report "Could not connect".
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:

                break;
            case InitializationFailureReason.NoProductsAvailable:

                break;
            case InitializationFailureReason.PurchasingUnavailable:

                break;
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        try
        {
            MenuScreen.Close("IntegrationLoading", false, true);
        }
        catch { }

		Debug.LogError("currency origin 3: " + currencyOrigin);
        // Ads are removed for the no-ads id, or for any processed purchase while
        // Var.remove_ads_with_purchase is set.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal) || Var.remove_ads_with_purchase)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // The popup shows only for a fresh no-ads purchase while ads are still on, so restores
            // and repeat deliveries stay silent.
            if (!restoring && Var.adsEnabled && String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
                NativePopups.ShowMessagePopup("Ads removed", "Transaction successful");

            Var.adsEnabled = false;

            if (The.guiControl.storeMenu.open)
            {
                The.guiControl.storeMenu.Refresh(false);
            }

            if(kProductIDConsumable == args.purchasedProduct.definition.id)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP", "Remove ads");

                AnalyticsEvent.IAPTransaction("removeAds", (float)args.purchasedProduct.metadata.localizedPrice, Purchaser.kProductIDNonConsumable);
            }

            // Banner removal, saving and the options-menu update share one try, so an exception
            // skips the rest of this block without a message.
            try
            {
                HZBannerAd.Destroy();

                Var.SaveData();

                if (Var.tutorialCompleted)
                {
                    The.guiControl.GameOverRemoveAdsPurchased.SetActive(true);

                    if (The.optionsMenu != null)
                    {
                        The.optionsMenu.removeAdsButton.interactable = Var.adsEnabled;
                        The.optionsMenu.removeAdsInactive.SetActive(!Var.adsEnabled);
                    }

                }
            }
            catch { }
        }

        // Boat purchase: the first skin whose purchase string equals the product id is unlocked,
        // then analytics are logged and the UI returns to the main screen.
        if (boatStrings.Contains(args.purchasedProduct.definition.id))
        {
            foreach (ShipSkin skin in The.gameLogic.shipSkins)
            {
                if (skin.androidPurchaseString.Equals(args.purchasedProduct.definition.id))
                {
                    UnlockBoughtBoat(skin, (float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.definition.id);
                    break;
                }
            }

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP", "Buy Ducky");

            AnalyticsEvent.IAPTransaction("buyDucky", (float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.definition.id);

            if(MenuScreen.activeScreen == MenuScreen.GetByName("SpecialBoatPopup"))
                The.guiControl.specialBoatPopup.CompletePurchase();

            if (The.guiControl.storeMenu.open)
            {
                The.guiControl.storeMenu.Close(true);
                MenuScreen.Open(The.guiControl.mainScreen, true);
            }
        }

        // Bonuses come from the values stored by the last Buy call, not from the product. For
        // example, BuyConsumable(id, 0, 500) adds 500 gems here once that purchase is processed.
        try
        {

            if (bonusGems != 0)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP", "Buy Gems");

                AnalyticsEvent.IAPTransaction("buyGems", (float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.definition.id);

                // The label counts from the old total to the new one. With 100 gems and a 500
                // bonus, it runs from 100 to 600 over 1.2 s, starting 0.8 s after the coin fly
                // effect begins.
                int bonusAmount = bonusGems;
                Var.secondCurrency += bonusAmount;

                // The Unity object test is true only while the stored transform still exists.
                if (currencyOrigin)
                {
                    try
                    {
                        StartCoroutine(The.guiControl.CoinFlyEffect(currencyOrigin.position, The.guiControl.secondaryCurrencyText.transform, false, 20, CurrencyType.Secondary, true));

                        LeanTween.delayedCall(0.8f, () =>
                        {
                            LeanTween.value(gameObject, (float val) =>
                            {
                                The.guiControl.secondaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
                            }
                                , Var.secondCurrency - bonusAmount, Var.secondCurrency, 1.2f).setEaseOutQuad();
                        });
                    }
                    catch { The.guiControl.RefreshCurrency(); Debug.LogError("gem fly coroutine error"); }
                }
                else
                {
                    The.guiControl.RefreshCurrency();
                }



                // The offer popup closes 2.2 s later, after the counter animation has finished.
                if (The.guiControl.offerPopup.open)
                {
                    LeanTween.delayedCall(2.2f, () =>
                    {
                        The.guiControl.offerPopup.Back();
                    });
                }

                if (The.guiControl.storeMenu.open)
                {
                    The.guiControl.storeMenu.Refresh(false);
                }

                bonusGems = 0;
            }

            if (bonusCoins != 0)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP", "Buy Coins");

                AnalyticsEvent.IAPTransaction("buyCoins", (float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.definition.id);

                int bonusAmount = bonusCoins;
                // Coins use the same count-up animation, with the total cast to int.
                Var.score += bonusAmount;

                if (currencyOrigin)
                {
                    StartCoroutine(The.guiControl.CoinFlyEffect(currencyOrigin.position, The.guiControl.primaryCurrencyText.transform, false, 20, CurrencyType.Primary, true));

                    LeanTween.delayedCall(0.8f, () =>
                    {
                        LeanTween.value(gameObject, (float val) =>
                        {
                            The.guiControl.primaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
                        }
                            , (int)Var.score - bonusAmount, (int)Var.score, 1.2f).setEaseOutQuad();
                    });
                }
                else
                {
                    The.guiControl.RefreshCurrency();
                }

                bonusCoins = 0;
            }

            #region DumbCode

            // The receipt is JSON. Its Payload string is decoded again for its json and signature
            // fields, which go to the attribution call together with the price and currency.
            double unitPrice = decimal.ToDouble(args.purchasedProduct.metadata.localizedPrice);
            string currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

            Dictionary<string, object> receiptDict = MiniJson.JsonDecode(args.purchasedProduct.receipt) as Dictionary<string, object>;
            // A receipt that does not decode to an object ends processing here, still as Complete.
            if (receiptDict == null) return PurchaseProcessingResult.Complete;
            string Payload = (string)receiptDict["Payload"];
            string productId = args.purchasedProduct.definition.id;

            Dictionary<string, object> payloadDict = MiniJson.JsonDecode(Payload) as Dictionary<string, object>;
            string json = (string)payloadDict["json"];
            string signature = (string)payloadDict["signature"];

            CompletedAndroidPurchase(productId, currencyCode, 1, unitPrice, json, signature);
            #endregion
        }
        catch (Exception e)
        {
            // Exceptions from the rewards or from receipt parsing are only logged; the purchase is
            // still reported as Complete.
            Debug.LogError("currency: " + e.Message);
        }

        // Complete tells Unity IAP that the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Grants the skin through the shop. The unlock effect, info refresh and equipping happen only
    /// after the tutorial and for a non-null skin, and the result is always saved.
    /// </summary>
    public void UnlockBoughtBoat(ShipSkin skin, float price, string id)
    {
        The.shopMenu.BuySkin(skin, false);

        if (Var.tutorialCompleted && skin != null)
        {
            The.shopMenu.ShowUnlockEffect();
            The.shopMenu.RefreshShipInfo();
            The.player.SetSkin(skin);
        }

        AnalyticsEvent.IAPTransaction("boughtDucky", price, id);

        Var.SaveData();
    }

    /// <summary>
    /// Duplicate, cancelled and unknown failures only close the loading screen; any other reason
    /// shows "Purchase not completed".
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        
        if (failureReason != PurchaseFailureReason.DuplicateTransaction &&
            failureReason != PurchaseFailureReason.UserCancelled &&
            failureReason != PurchaseFailureReason.Unknown)
        {
            ShowError("Purchase not completed");
        }
        else
        {
            MenuScreen.Close("IntegrationLoading", false, true);
        }
    }

    /// <summary>
    /// Closes both the loading and error screens, without animation.
    /// </summary>
    public void CloseErrorPopup()
    {
        MenuScreen.Close("IntegrationLoading", false, true);
        MenuScreen.Close("ErrorPopup", false, true);
    }

    /// <summary>
    /// Reports a Google Play purchase to Tenjin with the receipt json and signature; the
    /// transaction id is null.
    /// </summary>
    static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
    {
        BaseTenjin instance = Tenjin.getInstance(Ads.TenjinApiKey);
        instance.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature);
    }

    /// <summary>
    /// Apple-style report: passes a transaction id and receipt, with a null signature.
    /// </summary>
    static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
    {
        BaseTenjin instance = Tenjin.getInstance(Ads.TenjinApiKey);
        instance.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null);
    }
}
