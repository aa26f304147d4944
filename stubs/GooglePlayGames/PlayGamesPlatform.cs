// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): no Google account. Activate makes
// it Social.Active; its local user signs in on the next frame; reported scores are kept by leaderboard,
// and ShowLeaderboardUI prints the board to the log. SignOut signs the user out.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using StubServices;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;

		readonly SocialAccount account = new SocialAccount("PlayGames");

		static PlayGamesPlatform()
		{
			ServiceClock.Restarted += () => instance = null;
		}

		PlayGamesPlatform()
		{
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				ServiceClock.Check();
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform platform = Instance;
			Social.Active = platform;
			if (DebugLogEnabled)
				Debug.Log("PlayGames: activated as the social platform");
			return platform;
		}

		public ILocalUser localUser
		{
			get { return account.user; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			account.ReportScore(score, board, callback);
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			ServiceClock.Check();
			if (!account.user.authenticated)
			{
				Debug.Log("PlayGames: leaderboard " + leaderboardId + " not shown (not signed in)");
				return;
			}
			Debug.Log("PlayGames: " + account.Describe(leaderboardId));
		}

		public void SignOut()
		{
			ServiceClock.Check();
			if (account.user.authenticated)
				Debug.Log("PlayGames: signed out");
			account.user.authenticated = false;
		}
	}
}
