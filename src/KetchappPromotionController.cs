/*
 * Handles callbacks from the promotion SDK. A GDPR answer is saved and, the first time, passed to
 * the ad SDK before ads start. A loaded or already open promotion pauses the game behind a fade,
 * and closing the promotion resumes it.
 */
using UnityEngine;
using Telbetor;
using Heyzap;

public class KetchappPromotionController : TelbetorCallbackBehaviour
{
    public override void OnGDPRResult(TelbetorPromo.OnGDPRResultArgs args)
    {
        Debug.Log("KetchappPromotionController > OnGDPRResult: " + args.HasBeenAccepted);
        Var.telbetorGdprOptIn = args.HasBeenAccepted;
        Var.SaveData();

        // adsInit limits the consent-then-start sequence to one run, even if a GDPR result arrives
        // again.
        if (Var.adsInit == false)
        {
            Debug.Log("KetchappPromotionController > OnGDPRResult: adsinit");
            HeyzapAds.SetGdprConsent(Var.telbetorGdprOptIn);
            Ads.StartAds();
            Var.adsInit = true;
        }

               
    }

    public override void OnPromotionLoadResult(TelbetorPromo.OnPromotionResultArgs args)
    {

        switch (args.PromotionResult)
        {

            // Both results mean a promotion is on screen. Any other result leaves time running.
            case TelbetorPromo.OnPromotionResultArgs.PromotionResultEnum.SUCCESS:
            case TelbetorPromo.OnPromotionResultArgs.PromotionResultEnum.ALREADY_OPENED:

                Time.timeScale = 0;
                The.guiControl.telbetorFade.SetActive(true);
                break;

        }
    }

    public override void OnPromotionClosed()
    {
        // The time scale is set back to 1 whatever it was before the promotion paused it.
        Time.timeScale = 1;
        The.guiControl.telbetorFade.SetActive(false);
    }


}
