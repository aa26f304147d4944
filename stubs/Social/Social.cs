// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): no server. The
// active platform is the local one until another (Google Play Games) activates itself; its local user
// signs in on the next frame, and the scores it reports are kept by leaderboard for this run of the app.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SocialPlatforms;
using StubServices;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
	}

	/// <summary>Unity's own platform, active until another one is.</summary>
	public class Local : ISocialPlatform
	{
		readonly SocialAccount account = new SocialAccount("Local");

		public ILocalUser localUser
		{
			get { return account.user; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			account.ReportScore(score, board, callback);
		}
	}

	/// <summary>A signed-in player and the scores that platform keeps, shared by the stand-in platforms.</summary>
	internal class SocialAccount
	{
		internal readonly string platform;
		internal readonly LocalUser user;
		readonly Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

		internal SocialAccount(string platform)
		{
			this.platform = platform;
			user = new LocalUser(platform);
		}

		internal void ReportScore(long score, string board, Action<bool> callback)
		{
			ServiceClock.Check();
			bool success = user.authenticated && !string.IsNullOrEmpty(board);
			if (success)
			{
				List<long> scores;
				if (!boards.TryGetValue(board, out scores))
				{
					scores = new List<long>();
					boards[board] = scores;
				}
				scores.Add(score);
				Debug.Log(platform + ": score " + score + " reported to " + board);
			}
			else
			{
				Debug.Log(platform + ": score " + score + " not reported (" + (user.authenticated ? "no leaderboard" : "not signed in") + ")");
			}
			if (callback != null)
				callback(success);
		}

		/// <summary>The board's scores, best first.</summary>
		internal string Describe(string board)
		{
			List<long> scores;
			if (board == null || !boards.TryGetValue(board, out scores) || scores.Count == 0)
				return "leaderboard " + board + ": no scores";
			List<long> sorted = new List<long>(scores);
			sorted.Sort((a, b) => b.CompareTo(a));
			StringBuilder text = new StringBuilder("leaderboard " + board + ":");
			for (int i = 0; i < sorted.Count && i < 10; i++)
				text.Append(" " + (i + 1) + ". " + user.userName + " " + sorted[i]);
			return text.ToString();
		}
	}

	internal class LocalUser : ILocalUser
	{
		readonly string platform;

		public bool authenticated { get; internal set; }
		internal string userName { get; private set; }

		internal LocalUser(string platform)
		{
			this.platform = platform;
			userName = "Player";
		}

		public void Authenticate(Action<bool> callback)
		{
			ServiceClock.Check();
			ServiceClock.NextFrame(() =>
			{
				authenticated = true;
				Debug.Log(platform + ": " + userName + " signed in");
				if (callback != null)
					callback(true);
			});
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;

		static Social()
		{
			ServiceClock.Restarted += () => active = null;
		}

		public static ISocialPlatform Active
		{
			get
			{
				ServiceClock.Check();
				if (active == null)
					active = new Local();
				return active;
			}
			set
			{
				ServiceClock.Check();
				active = value;
			}
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}
	}
}
