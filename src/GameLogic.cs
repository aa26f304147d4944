/*
 * Holds the game state and shared data, and registers itself for other scripts. Awake loads
 * settings and saved data, seeds the bot skin queue and fetches remote settings on the session's
 * first run. Start resets the daily counter when the date changes and saves. In the menu and
 * during play, Update ranks pawns by z each frame. Static methods wrap Google Play Games login,
 * the leaderboard screen and score reporting, and GetSkinByName looks up skins ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rennotra;
using Rennotra.IAP;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameLogic : MonoBehaviour
{

    public GameState gameState;
    public GameOverType gameOverType;
    public Pawn.SpecificCrashType initialCrashType;
    [Header("Layer Masks")]
    public LayerMask waterLayer;
    public LayerMask groundLayers;
    public LayerMask solidLayers;

    [Reorderable]
    public ShipSkin[] shipSkins;
    public ShipSkin twitterSkin;
    public ShipSkin instagramSkin;
    public ShipSkin facebookSkin;

    [Header("Missions")]
    [Reorderable]
    public MissionData[] easyMissions;
    [Reorderable]
    public MissionData[] mediumMissions;
    [Reorderable]
    public MissionData[] hardMissions;

    public List<Pawn> pawns = new List<Pawn>();
    public bool allCoinsCollected = true;
    internal List<CoinItem> generatedCoins = new List<CoinItem>();

    /// <summary> Boosters </summary>
    public float[] perfectBoostValues;

    /// <summary> Bonus coins for in-race placements </summary>
    public float[] placeBonuses;

    private void Awake()
    {
        The.gameLogic = this;
        Rennotra.Prefs.LoadGameSettings();

        // The queue starts holding four entries of -1.
        BotBoat.usedSkins = new Queue<int>(4);
        BotBoat.usedSkins.Enqueue(-1);
        BotBoat.usedSkins.Enqueue(-1);
        BotBoat.usedSkins.Enqueue(-1);
        BotBoat.usedSkins.Enqueue(-1);

        Var.LoadData();
        if (Var.firstRunInSession)
        {
            // Runs only on the first run in a session and receives the current time.
            StartCoroutine(Var.GetRemoteSettings(Time.time));
        }
        // These two are reset every time this object wakes, whatever was loaded.
        Var.mysteryBoxCollected = false;
        BotBoat.difficultyLevel = 0;
    }

    private void Start()
    {
        // Coins are marked as not all collected until the tutorial is done.
        if (Var.tutorialCompleted == false)
        {
            allCoinsCollected = false;
        }
        // The same day of the year in another year is a new day too.
        Int32 newDay = DateTime.Now.DayOfYear;
        if (Var.lastDay != newDay || Var.currentYear != DateTime.Now.Year)
        {
            NewDayDetected();
        }
        // Saves on every start, whether or not a new day was found.
        Var.SaveData();
    }

    private void NewDayDetected()
    {
        Var.gemsForAdsToday = 0;
    }

    private void Update()
    {
        if (gameState == GameState.MainMenu || gameState == GameState.Gameplay)
        {
            // The parameters are swapped, so the sort is descending: the pawn furthest ahead in z
            // comes first.
            pawns.Sort(delegate (Pawn y, Pawn x) {
                return x.transform.position.z.CompareTo(y.transform.position.z);
            });
            for(Int32 i = 0; i < pawns.Count; i ++)
            {
                // Racers not yet spawned rank ahead: with 4 racers and 2 spawned, the leader gets
                // 0+4-2+1 = 3; with all 4 spawned, it gets 1.
                pawns[i].SetPosition(i + The.racingControl.racerCount - The.racingControl.racersSpawned + 1);
            }
        }
    }

    public static void ShowLeaderboard()
    {
        if (Var.loggedIn)
        {
            // Closes the loading screen if it is open before showing the leaderboard.
            if (MenuScreen.GetByName("IntegrationLoading").open)
            {
                MenuScreen.GetByName("IntegrationLoading").Close(true);
            }
            ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(Var.leaderboardAndroid);
        }
    }

    public static void OnAddScoreToLeaderborad(long score)
    {
        if (Var.loggedIn)
        {
            // Reports only when both the saved flag and the platform agree the user is signed in;
            // the result is only logged.
            if (Social.localUser.authenticated)
            {
                Social.ReportScore(score, Var.leaderboardAndroid, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("LEADERBOARD: successfully added score");
                    }
                    else
                    {
                        Debug.Log("LEADERBOARD: coouldnt add score");
                    }
                });
            }
        }
    }

    public static bool SocialLogIn(bool openLeaderBoard = false)
    {
        Debug.Log("LEADERBOARD: starting to log in");
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                // The flag is set before ShowLeaderboard because that method checks it; a user
                // already flagged does not get the leaderboard opened here.
                if (openLeaderBoard && !Var.loggedIn)
                {
                    Var.loggedIn = true;
                    ShowLeaderboard();
                }
                Var.loggedIn = true;
                Var.hadSuccessfulLogin = true;
                Var.SaveData();
                Debug.Log("LEADERBOARD: user logged in");
            }
            else
            {
                Var.loggedIn = false;
                Debug.Log("LEADERBOARD: login failed");
            }
        });
        // The flag is read right after Authenticate is called, so it reflects this attempt only if
        // the callback ran before the return.
        return Var.loggedIn;
    }

    public void OnLogOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }

    public ShipSkin GetSkinByName(string skinName)
    {
        // Null or empty names return null without searching.
        if (string.IsNullOrEmpty(skinName))
        {
            return null;
        }

        // Both sides are lowercased, so the match ignores case; the first matching skin in array
        // order wins, and null means none matched.
        string searchableStr = skinName.ToLower();
        foreach (ShipSkin skin in shipSkins)
        {
            if (skin.name.ToLower() == searchableStr)
            {
                return skin;
            }
        }

        return null;
    }
}
