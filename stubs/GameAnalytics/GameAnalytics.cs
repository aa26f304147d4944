// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): no server. Each progression event is
// written to the log with its status, its progression parts (joined by ':' as GameAnalytics joins
// them) and its score when given.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}

	public static class GameAnalytics
	{
		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			Write(progressionStatus, progression01, null, null, null);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			Write(progressionStatus, progression01, progression02, null, null);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			Write(progressionStatus, progression01, null, null, score);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
		{
			Write(progressionStatus, progression01, progression02, null, score);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			Write(progressionStatus, progression01, progression02, progression03, score);
		}

		static void Write(GAProgressionStatus status, string progression01, string progression02, string progression03, int? score)
		{
			string progression = progression01;
			if (progression02 != null)
				progression += ":" + progression02;
			if (progression03 != null)
				progression += ":" + progression03;
			Debug.Log("GameAnalytics: progression " + status + " " + progression + (score.HasValue ? " (score " + score.Value + ")" : ""));
		}
	}
}
