/*
 * Asset describing a store offer: platform purchase ids, granted coins and gems, optional ad
 * removal and ship skin, and wait-time settings for timed offers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Offer data")]
public class OfferData : ScriptableObject
{
    [Header("Ids")]
    public string purchaseIdAndroid;
    public string purchaseIdIos;
    [Header("Currency")]
    public int coins;
    public int gems;
    [Header("Other")]
    public bool removeAds;
    public ShipSkin skin;
    public bool consumable;
    public StoreCard.ButtonType buttonType;
    public bool timedOffer;
    public float offerWaitTimeHours = 4f;

    public bool IsAvailable()
    {
        // An offer carrying a skin stops being available once that skin's name is in the bought
        // ships list.
        if (skin!=null && Var.boughtShips.Contains(skin.name))
        {
            return false;
        }

        return true;
    }

}
