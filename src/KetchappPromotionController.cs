using UnityEngine;
using Ketchapp;
using Heyzap;

public class KetchappPromotionController : KetchappCallbackBehaviour
{
    public override void OnGDPRResult(KetchappPromo.OnGDPRResultArgs args)
    {
        Debug.Log("KetchappPromotionController > OnGDPRResult: " + args.HasBeenAccepted);
        // The consent is saved before ads start so the choice persists.
        Var.ketchappGdprOptIn = args.HasBeenAccepted;
        Var.SaveData();

        // Ads start once, after the first consent result, passing that consent along.
        if (Var.adsInit == false)
        {
            Debug.Log("KetchappPromotionController > OnGDPRResult: adsinit");
            HeyzapAds.SetGdprConsent(Var.ketchappGdprOptIn);
            Ads.StartAds();
            Var.adsInit = true;
        }

               
    }

    public override void OnPromotionLoadResult(KetchappPromo.OnPromotionResultArgs args)
    {

        switch (args.PromotionResult)
        {

            case KetchappPromo.OnPromotionResultArgs.PromotionResultEnum.SUCCESS:
            case KetchappPromo.OnPromotionResultArgs.PromotionResultEnum.ALREADY_OPENED:

                // A shown or already open promotion pauses the game until OnPromotionClosed resets
                // the time scale.
                Time.timeScale = 0;
                The.guiControl.ketchappFade.SetActive(true);
                break;

        }
    }

    public override void OnPromotionClosed()
    {
        Time.timeScale = 1;
        The.guiControl.ketchappFade.SetActive(false);
    }


}
