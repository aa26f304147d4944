// Stand-in for the Heyzap ads SDK (namespace Heyzap): no ad network behind it. An ad is available once
// fetched (the fetch lands on the next frame, and fails without internet); Show plays the fetched ad:
// the display listener that the game set hears "show" on the next frame, then, on the frame after,
// "incentivized_result_complete" (rewarded ads only) and "hide". Showing with no ad fetched answers
// "failed". The banner and the consent are logged.
using System;
using UnityEngine;
using StubServices;

namespace Heyzap
{
	/// <summary>
	/// HeyzapAds keeps the started and consent flags, HZIncentivizedAd and HZInterstitialAd each
	/// own one HZAdUnit that holds the fetched ad, the show in progress and the listener, and
	/// HZBannerAd keeps whether the banner is shown. Every one of these is reset when ServiceClock
	/// raises Restarted, so a display listener has to be set again after a restart. Listener calls
	/// are queued with ServiceClock.NextFrame rather than made at once.
	/// </summary>
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		static bool started;
		static bool gdprConsent;

		static HeyzapAds()
		{
			ServiceClock.Restarted += () =>
			{
				started = false;
				gdprConsent = false;
			};
		}

		public static void Start(string publisherId, int options)
		{
			ServiceClock.Check();
			Debug.Log("Heyzap: started (publisher " + publisherId + ", consent " + gdprConsent + (started ? ", again" : "") + ")");
			started = true;
		}

		public static void SetGdprConsent(bool consent)
		{
			ServiceClock.Check();
			gdprConsent = consent;
			Debug.Log("Heyzap: GDPR consent " + (consent ? "given" : "not given"));
		}

		public static void ShowMediationTestSuite()
		{
			ServiceClock.Check();
			Debug.Log("Heyzap: mediation test suite (no networks; incentivized " + (HZIncentivizedAd.IsAvailable() ? "ready" : "not ready") + ", interstitial " + (HZInterstitialAd.IsAvailable() ? "ready" : "not ready") + ")");
		}
	}

	/// <summary>One ad unit: its fetched ad and the listener that hears what happens to it.</summary>
	internal class HZAdUnit
	{
		readonly string name;
		readonly bool rewarded;
		bool available;
		bool fetching;
		bool showing;
		Action<string, string> listener;

		internal HZAdUnit(string name, bool rewarded)
		{
			this.name = name;
			this.rewarded = rewarded;
			ServiceClock.Restarted += () =>
			{
				available = false;
				fetching = false;
				showing = false;
				listener = null;
			};
		}

		internal void SetListener(Action<string, string> newListener)
		{
			ServiceClock.Check();
			listener = newListener;
		}

		internal void Fetch()
		{
			ServiceClock.Check();
			if (available || fetching)
				return;
			fetching = true;
			ServiceClock.NextFrame(() =>
			{
				fetching = false;
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.Log("Heyzap: " + name + " fetch failed (no internet)");
					Notify("fetch_failed");
					return;
				}
				available = true;
				Notify("available");
			});
		}

		internal bool IsAvailable()
		{
			ServiceClock.Check();
			return available;
		}

		internal void Show()
		{
			ServiceClock.Check();
			if (!available || showing)
			{
				Debug.Log("Heyzap: no " + name + " ad to show");
				ServiceClock.NextFrame(() => Notify("failed"));
				return;
			}
			available = false;
			showing = true;
			Debug.Log("Heyzap: showing " + name + " ad");
			ServiceClock.NextFrame(() =>
			{
				Notify("show");
				ServiceClock.NextFrame(() =>
				{
					showing = false;
					if (rewarded)
					{
						Debug.Log("Heyzap: " + name + " ad watched to the end");
						Notify("incentivized_result_complete");
					}
					Debug.Log("Heyzap: " + name + " ad closed");
					Notify("hide");
				});
			});
		}

		void Notify(string state)
		{
			Action<string, string> current = listener;
			if (current != null)
				ServiceClock.Run(() => current(state, "default"));
		}
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static readonly HZAdUnit unit = new HZAdUnit("incentivized", true);

		public static void Fetch()
		{
			unit.Fetch();
		}

		public static bool IsAvailable()
		{
			return unit.IsAvailable();
		}

		public static void Show()
		{
			unit.Show();
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			unit.SetListener(listener == null ? null : new Action<string, string>(listener));
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static readonly HZAdUnit unit = new HZAdUnit("interstitial", false);

		public static void Fetch()
		{
			unit.Fetch();
		}

		public static bool IsAvailable()
		{
			return unit.IsAvailable();
		}

		public static void Show()
		{
			unit.Show();
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			unit.SetListener(listener == null ? null : new Action<string, string>(listener));
		}
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_BOTTOM = "bottom";

		public string Position = POSITION_BOTTOM;
	}

	public static class HZBannerAd
	{
		static bool shown;

		static HZBannerAd()
		{
			ServiceClock.Restarted += () => shown = false;
		}

		public static void ShowWithOptions(HZBannerShowOptions showOptions)
		{
			ServiceClock.Check();
			string position = showOptions != null && showOptions.Position != null ? showOptions.Position : HZBannerShowOptions.POSITION_BOTTOM;
			Debug.Log("Heyzap: banner " + (shown ? "already shown" : "shown") + " at the " + position);
			shown = true;
		}

		public static void Destroy()
		{
			ServiceClock.Check();
			if (shown)
				Debug.Log("Heyzap: banner removed");
			shown = false;
		}
	}
}
