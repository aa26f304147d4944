/*
 * Unlocks shop ships whose challenge has been met, using counters kept in Var.
 * CheckGameOverChallanges handles counter challenges, and CheckPlaysDaysCompleteChallenges handles
 * the days-in-a-row type. Both skip ships already in Var.boughtShips, add new unlocks to
 * unlockedShips and turn on the shop exclamation mark. GetDescription and GetProgress map each
 * ChallengeType to its display text and current counter, and ResetChallenges zeroes those
 * counters. Awake registers the instance as The.challanges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Challenges : MonoBehaviour
{
    /// <summary>
    /// Ships unlocked so far, added to by both checks and never cleared here. Start creates the
    /// list, so the checks must not run before it.
    /// </summary>
    public List<ShipSkin> unlockedShips;

    private void Awake()
    {
        The.challanges = this;
    }

    private void Start()
    {
        this.unlockedShips = new List<ShipSkin>();
    }

    public void CheckGameOverChallanges()
    {
        // Nothing unlocks before the tutorial is finished.
        if (!Var.tutorialCompleted)
        {
            return;
        }
        foreach (ShipSkin skin in The.gameLogic.shipSkins)
        {
            // A boat whose challenge is a counter unlocks once that counter reaches its value; the
            // popups for the list are shown when the coins are collected (GuiControl.ResetGame).
            // Days in a row is checked at the start of a day, and social boats unlock by following.
            if (!Var.boughtShips.Contains(skin.name) && skin.challengeType != ChallengeType.None && skin.challengeType != ChallengeType.PlayDaysInARow && skin.challengeType != ChallengeType.Facebook && skin.challengeType != ChallengeType.Instagram && skin.challengeType != ChallengeType.Twitter && GetProgress(skin.challengeType) >= skin.challengeValue)
            {
                The.guiControl.shopMenu.UnlockSkin(skin);
                The.guiControl.mainScreen.shopExclamationMark.SetActive(true);
                this.unlockedShips.Add(skin);
                The.guiControl.ShowCallengeComplete();
            }
        }
    }

    public void CheckPlaysDaysCompleteChallenges()
    {
        if (!Var.tutorialCompleted)
        {
            return;
        }
        foreach (ShipSkin skin in The.gameLogic.shipSkins)
        {
            // Compared with Var.daysInARow directly, because GetProgress returns 0 for this type.
            if (!Var.boughtShips.Contains(skin.name) && skin.challengeType == ChallengeType.PlayDaysInARow && Var.daysInARow >= skin.challengeValue)
            {
                The.guiControl.shopMenu.UnlockSkin(skin);
                The.guiControl.mainScreen.shopExclamationMark.SetActive(true);
                this.unlockedShips.Add(skin);
            }
        }
        // Shows the popups whenever the list holds any ship, including ships added by earlier
        // checks.
        if (this.unlockedShips.Count > 0)
        {
            The.guiControl.ShowUnlockedBoat();
            The.guiControl.ShowCallengeComplete();
        }
    }

    public static string GetDescription(ChallengeType type, double val)
    {
        // Types with no case in the switch keep this text. val is a double and is added with
        // default double formatting.
        string description = "Free";
        switch (type)
        {
            case ChallengeType.Wins:
                description = "赢得" + val + "场比赛";
                break;
            case ChallengeType.TotalFlips:
                description = "做" + val + "个翻转";
                break;
            case ChallengeType.CoinsTotal:
                description = "获得" + val + "枚硬币";
                break;
            case ChallengeType.CoinsOnTrack:
                description = "在赛道上收集" + val + "枚硬币";
                break;
            case ChallengeType.CoinsFromFlips:
                description = "从翻转中获得" + val + "枚硬币";
                break;
            case ChallengeType.DoubleFlips:
                description = "做" + val + "次翻转";
                break;
            case ChallengeType.TripleFlips:
                description = "做" + val + "次三次翻转";
                break;
            case ChallengeType.Jumps:
                description = "做" + val + "次跳跃";
                break;
            case ChallengeType.WaveJumps:
                description = "在波浪上跳跃" + val + "次";
                break;
            case ChallengeType.RampJumps:
                description = "在坡道上跳跃" + val + "次";
                break;
            case ChallengeType.OvertakeOpponents:
                description = "累积超过" + val + "个玩家";
                break;
            case ChallengeType.BumpOpponents:
                description = "累积撞击" + val + "个玩家";
                break;
            case ChallengeType.CollectXLuckyFinds:
                description = "收集" + val + "个幸运发现";
                break;
            case ChallengeType.Instagram:
                description = "Follow us on Instagram to unlock this ship!";
                break;
            case ChallengeType.Facebook:
                description = "Like us on Facebook to unlock this ship!";
                break;
            case ChallengeType.Twitter:
                description = "Follow us on Twitter to unlock this ship!";
                break;
            case ChallengeType.None:
                description = string.Empty;
                break;
            // Also shows the current streak from Var.daysInARow on a second line.
            case ChallengeType.PlayDaysInARow:
                description = "连续玩游戏" + val + "天.\n累积天数: " + Var.daysInARow;
                break;
            case ChallengeType.GetCrownsXTimes:
                description = "获得" + val + "次冠军";
                break;
            case ChallengeType.ReachFinishXTimes:
                description = "到达终点线" + val + "次";
                break;
            case ChallengeType.CrashOutXTimes:
                description = "翻船" + val + "次";
                break;
        }
        return description;
    }

    public static double GetProgress(ChallengeType type)
    {
        switch (type)
        {
            case ChallengeType.Wins:
                return Var.timesWon;
            case ChallengeType.TotalFlips:
                return Var.flipCount;
            case ChallengeType.CoinsTotal:
                return Var.coinsEarned;
            case ChallengeType.CoinsOnTrack:
                return Var.coinsCollectedOnTrack;
            case ChallengeType.CoinsFromFlips:
                return Var.coinsFromFlips;
            case ChallengeType.DoubleFlips:
                return Var.doubleFlips;
            case ChallengeType.TripleFlips:
                return Var.tripleFlips;
            case ChallengeType.Jumps:
                return Var.jumps;
            case ChallengeType.WaveJumps:
                return Var.waveJumps;
            case ChallengeType.RampJumps:
                return Var.rampJumps;
            case ChallengeType.OvertakeOpponents:
                return Var.overtakes;
            case ChallengeType.BumpOpponents:
                return Var.timesBumpedOppenent;
            case ChallengeType.CollectXLuckyFinds:
                return Var.luckyFindCount;
            case ChallengeType.PlayDaysInARow:
                // Always 0 here; CheckPlaysDaysCompleteChallenges reads the streak from
                // Var.daysInARow instead.
                return 0;
            case ChallengeType.GetCrownsXTimes:
                return Var.crownRecievedTimes;
            case ChallengeType.ReachFinishXTimes:
                return Var.timesFinished;
            case ChallengeType.CrashOutXTimes:
                return Var.timesCrashed;
        }
        // None, the social types and any type without a case report 0 progress.
        return 0;
    }

    public static void ResetChallenges()
    {
        // Zeroes the challenge counters and the daily second-currency count; Var.daysInARow and
        // Var.boughtShips are left as they are.
        Var.crownRecievedTimes = 0;
        Var.secondCurrencyRecievedDaily = 0;
        Var.flipCount = 0;
        Var.timesWon = 0;
        Var.timesFinished = 0;
        Var.timesCrashed = 0;
        Var.coinsEarned = 0;
        Var.coinsCollectedOnTrack = 0;
        Var.coinsFromFlips = 0;
        Var.doubleFlips = 0;
        Var.tripleFlips = 0;
        Var.jumps = 0;
        Var.waveJumps = 0;
        Var.rampJumps = 0;
        Var.overtakes = 0;
        Var.timesBumpedOppenent = 0;
        Var.luckyFindCount = 0;
    }
}
