/*
 * Rating popup built on MenuScreen. Open resets the stars, shows the pre-rate buttons and fades in
 * the cancel button after three seconds. StarClick fills the stars up to the one clicked and swaps
 * to the post-rate buttons. OpenStore and CloseMenu log analytics and return to the main screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MenuScreen
{
    [Serializable]
    public class Star
    {
        public Image icon;
        public Animator animator;
    }

    public Sprite fullStar;
    public Sprite emptyStar;

    public Star[] stars;

    public GameObject preRateBottom;
    public GameObject postRateBottom;

    public CanvasGroup cancelButton;

    /// <summary>
    /// The 1-based star count, 0 until a star is clicked.
    /// </summary>
    int rating;
    /// <summary>
    /// Set by OpenStore so that CloseMenu skips the rate_fail event.
    /// </summary>
    bool rated;

    public void StarClick(int id)
    {
        // The star index is 0-based, so clicking the third star (id 2) gives a rating of 3.
        rating = id + 1;

        for (int i = 0; i < stars.Length; i++)
        {
            if (i > id)
            {
                stars[i].icon.sprite = emptyStar;

                stars[i].animator.SetBool("Active", false);
            }
            else
            {
                stars[i].icon.sprite = fullStar;
                stars[i].animator.SetBool("Active", true);
                // Starts Shine at normalized time 1 - i/5, so star 0 starts at 1.0 and star 2 at
                // 0.6, which offsets the stars from each other.
                stars[i].animator.Play("Shine", 0, 1 - i/5f);
            }
        }

        preRateBottom.SetActive(false);
        postRateBottom.SetActive(true);        
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        // Sets the labels by child path; a missing child makes Find return null and this line
        // throw.
        transform.Find("Title").GetComponent<Text>().text = "喜欢这个游戏吗?";
        transform.Find("description").GetComponent<Text>().text = "点击星星进行评价";
        transform.Find("postRate/RateUsBtn/Text").GetComponent<Text>().text = "评    价";
        transform.Find("postRate/cancel").GetComponent<Text>().text = "暂不评价";
        transform.Find("preRate/cancel").GetComponent<Text>().text = "暂不评价";

        for(int i = 0; i < stars.Length; i++)
        {
            stars[i].icon.sprite = emptyStar;
        }

        preRateBottom.SetActive(true);
        postRateBottom.SetActive(false);        

        cancelButton.gameObject.SetActive(false);
        // Estimated time keeps the delay and the fade running even when the game is paused.
        LeanTween.delayedCall(3, () =>
        {
            cancelButton.alpha = 0;

            LeanTween.value(this.gameObject, (float val) =>
            {
                cancelButton.alpha = val;
            }
            , 0, 1, 0.5f).setEaseOutQuad().setUseEstimatedTime(true);

            cancelButton.gameObject.SetActive(true);
        }).setUseEstimatedTime(true);

        UnityEngine.Analytics.Analytics.CustomEvent("rate_visit");
    }

    public void CloseMenu()
    {
        if(!rated)
        {
            UnityEngine.Analytics.Analytics.CustomEvent("rate_fail");
        }

        The.guiControl.ClickFeedback();
        Close();
        Open(The.guiControl.mainScreen);
    }

    public void OpenStore()
    {
        // Only ratings of 4 or 5 go on to RateButton; every rating is logged.
        if (rating > 3)
        {
            The.guiControl.RateButton();
        }

        Dictionary<string, object> rateData = new Dictionary<string, object>();
        rateData.Add("stars", rating);
        UnityEngine.Analytics.Analytics.CustomEvent("rate_complete", rateData);

        rated = true;

        CloseMenu();
    }
}
