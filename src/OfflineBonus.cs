/*
 * Handles two rewards for returning players: a count of consecutive play days and coins earned
 * while away. The pause handler stores the current file time in PlayerPrefs, and AddOfflinePoints
 * later turns the elapsed time into coins and opens the OfflineCoins popup. Closing the popup,
 * directly or after doubling, plays a coin flight and counts the coins into Var.totalScore. The
 * used flag stops a second close from paying out again.
 */
using Heyzap;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OfflineBonus : MonoBehaviour
{
    public Text pointsGained;
    private float pointsToGain;
    public Text doublePointsText;

    public Transform coinPosition;
    public Button doublePointsButton;
    [HideInInspector()]
    public bool used;

    void Awake()
    {
        The.offlineBonus = this;
    }

    public void SetDaysInARow()
    {
        var currentDay = DateTime.Now.DayOfYear;

        // A second call on the same day changes nothing and does not save.
        if (currentDay == Var.lastDay && DateTime.Now.Year == Var.currentYear)
        {
            return;
        }

        var currentYear = DateTime.Now.Year;
        Debug.Log("current year: " + Var.currentYear);

        if (currentYear == Var.currentYear)
        {
            // Playing the day after the stored day extends the streak, and a gap of more than one
            // day resets it to 1. A day earlier than the stored one leaves it unchanged.
            if(currentDay == Var.lastDay + 1)
            {
                AddDayInARow(); 
            }

            if(currentDay > Var.lastDay + 1)
            {
                ResetDaysInARow();
            }
        }
        else
        {
                      
            int daysLastYear = 365;

            if (DateTime.IsLeapYear(Var.currentYear))
            {
                daysLastYear = 366;
            }

            // Across a year change, the streak continues only when the stored day was the previous
            // year's last day (365, or 366 if that year was a leap year) and today is day 1.
            // Anything else resets it.
            if (Var.lastDay == daysLastYear && currentDay == 1)
            {
                AddDayInARow();
            }
            else
            {
                ResetDaysInARow();
            }
        }

        //set variables
        Var.currentYear = currentYear;
        Var.lastDay = currentDay;        
        The.challanges.CheckPlaysDaysCompleteChallenges();
        Debug.Log("Current: " + currentDay + "Days in a row: " + Var.daysInARow);
        Var.SaveData();
    }

    private void ResetDaysInARow()
    {
        Var.daysInARow = 1;
    }

    private void AddDayInARow()
    {
        Var.daysInARow++;
    }

    private void AddOfflinePoints()
    {
        // The "-1" default marks that no session time has ever been stored.
        long sessionTime = long.Parse(PlayerPrefs.GetString("lastSessionTime", "-1"));

        if (sessionTime == -1)
        {
            return;
        }
        float secondsSinceLastSession;

        // get offline time
        {
            var timeBeforeQuit = sessionTime;
            var timeNow = DateTime.Now;
            // ToFileTime counts 100-nanosecond intervals, the same unit as TimeSpan ticks, so
            // dividing by TicksPerSecond gives seconds. For example, two hours away gives 7200
            // seconds, which is 2 hours and twice GetOfflineCoinAmount coins; anything past 24
            // hours is capped at 24.
            secondsSinceLastSession = (timeNow.ToFileTime() - timeBeforeQuit)/TimeSpan.TicksPerSecond;
        }

        float hoursSinceLastSession = Mathf.Min(24f, secondsSinceLastSession / 3600f);

        //convert time to points
        pointsToGain = Mathf.RoundToInt(Var.GetOfflineCoinAmount() * hoursSinceLastSession);

        //show on screen
        if (pointsToGain >= 1)
        {
            pointsGained.text = Rennotra.Math.Math.GetNumberWithSuffix(pointsToGain, 1, false, Var.suffixSize);
            doublePointsText.text = Rennotra.Math.Math.GetNumberWithSuffix(pointsToGain * 2f, 1, false, Var.suffixSize);

            MenuScreen.Open("OfflineCoins");
            The.guiControl.EnableInteractivity();

            // This method resets the stored time only when coins are actually shown.
            PlayerPrefs.SetString("lastSessionTime", DateTime.Now.ToFileTime().ToString());
            PlayerPrefs.Save();
        }

        doublePointsButton.interactable = HZIncentivizedAd.IsAvailable() && Var.adsEnabled && !Cheats.noAds;
    }

    public void ClosePopup()
    {
        if (used)
        {
            return;
        }

        The.guiControl.ClickFeedback();
        used = true;
        The.guiControl.Refresh();

        StartCoroutine(CloseSequence());
    }

    IEnumerator CloseSequence()
    {
        // At most 30 coins fly to the currency icon, however large the reward is.
        The.guiControl.StartCoroutine(The.guiControl.CoinFlyEffect(coinPosition.position, The.guiControl.primaryCurencyImage.transform, false, (int)Mathf.Min(30, pointsToGain), CurrencyType.Primary, true));

        float t = 0;
        double totalScore = Var.totalScore;
        double endScore = Var.totalScore + (int)pointsToGain;
        yield return new WaitForSeconds(1f);
        while (t < 1f)
        {
            // After a one-second wait, t runs from 0 to 1 over about 0.925 seconds of unscaled
            // time, moving the total score up and the shown reward down together. Lerp clamps t,
            // so the last frame lands exactly on the end values.
            t += Time.unscaledDeltaTime / 0.925f;
            Var.totalScore = (int)Mathf.Lerp((float)totalScore, (float)endScore, t);
            pointsGained.text = Rennotra.Math.Math.GetNumberWithSuffix((int)Mathf.Lerp(pointsToGain, 0, t), 1, false, Var.suffixSize);

            The.guiControl.Refresh();
            yield return null;
        }
        MenuScreen.Close("OfflineCoins");
    }

    public void DoublePointsButton()
    {
        Debug.Log("Double: Started");
        if (used)
        {
            return;
        }
        if (!Cheats.noAds)
        {
            Ads.ShowRewardedAd(adType.offlineDouble);
        }
        else
        {
            AddDoublePoints();
        }
    }

    public void AddDoublePoints()
    {
        // Clearing used lets ClosePopup run again, and the reward is added to itself, so 40 coins
        // become 80.
        used = false;
        pointsToGain += (int)(pointsToGain);
        ClosePopup();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            PlayerPrefs.SetString("lastSessionTime", System.DateTime.Now.ToFileTime().ToString());
            Var.SaveData();
        }
    }
}
