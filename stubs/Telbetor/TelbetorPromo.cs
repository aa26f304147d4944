// Stand-in for the publisher's promotion and consent SDK (namespace Telbetor; the game's
// KetchappPromotionController knew it by its older Ketchapp names). No promotion server: a request
// answers on the next frame through every TelbetorCallbackBehaviour in the scene, first OnGDPRResult
// with the consent, then OnPromotionLoadResult with no promotion to show. The player is in a consent
// (GDPR) country only when the environment variable GAME_GDPR_COUNTRY is 1/true/yes; outside one the
// consent is given, inside one it is what GAME_GDPR_CONSENT says (0/false/no refuses; anything else,
// or unset, accepts), as if the player answered the consent form so.
using System;
using UnityEngine;
using StubServices;

namespace Telbetor
{
	public static class TelbetorPromo
	{
		internal const string GdprCountryVariable = "GAME_GDPR_COUNTRY";
		internal const string GdprConsentVariable = "GAME_GDPR_CONSENT";

		public class OnGDPRResultArgs
		{
			public bool HasBeenAccepted { get; private set; }

			internal OnGDPRResultArgs(bool accepted)
			{
				HasBeenAccepted = accepted;
			}
		}

		public class OnPromotionResultArgs
		{
			public enum PromotionResultEnum
			{
				SUCCESS,
				ALREADY_OPENED,
				NOT_AVAILABLE
			}

			public PromotionResultEnum PromotionResult { get; private set; }

			internal OnPromotionResultArgs(PromotionResultEnum result)
			{
				PromotionResult = result;
			}
		}

		public static bool IsInGDPRCountry()
		{
			string value = Environment.GetEnvironmentVariable(GdprCountryVariable);
			return value != null && IsAny(value, "1", "true", "yes", "on");
		}

		public static void RequestTelbetorPromo(bool forceShow)
		{
			ServiceClock.Check();
			Debug.Log("Telbetor: promotion requested" + (IsInGDPRCountry() ? " (consent country)" : ""));
			ServiceClock.NextFrame(() =>
			{
				SendConsent();
				Send(behaviour => behaviour.OnPromotionLoadResult(new OnPromotionResultArgs(OnPromotionResultArgs.PromotionResultEnum.NOT_AVAILABLE)));
			});
		}

		public static void ShowGDPR()
		{
			ServiceClock.Check();
			Debug.Log("Telbetor: consent form shown");
			ServiceClock.NextFrame(SendConsent);
		}

		public static void FetchSquare()
		{
			ServiceClock.Check();
			Debug.Log("Telbetor: no square promotion to fetch");
		}

		public static void RemoveSquare()
		{
			// No square promotion is ever shown, so there is none to remove.
			ServiceClock.Check();
		}

		static void SendConsent()
		{
			string answer = Environment.GetEnvironmentVariable(GdprConsentVariable);
			bool refused = answer != null && IsAny(answer, "0", "false", "no", "off", "refuse");
			bool accepted = !IsInGDPRCountry() || !refused;
			Debug.Log("Telbetor: consent " + (accepted ? "accepted" : "refused"));
			Send(behaviour => behaviour.OnGDPRResult(new OnGDPRResultArgs(accepted)));
		}

		static void Send(Action<TelbetorCallbackBehaviour> call)
		{
			TelbetorCallbackBehaviour[] behaviours = UnityEngine.Object.FindObjectsOfType<TelbetorCallbackBehaviour>();
			if (behaviours == null || behaviours.Length == 0)
			{
				Debug.LogWarning("Telbetor: no callback behaviour in the scene to answer");
				return;
			}
			foreach (TelbetorCallbackBehaviour behaviour in behaviours)
			{
				if (behaviour != null)
					ServiceClock.Run(() => call(behaviour));
			}
		}

		static bool IsAny(string value, params string[] words)
		{
			string word = value.Trim().ToLowerInvariant();
			return Array.IndexOf(words, word) >= 0;
		}
	}

	/// <summary>The scene object that hears the SDK's answers; the game derives its controller from it.</summary>
	public class TelbetorCallbackBehaviour : MonoBehaviour
	{
		public virtual void OnGDPRResult(TelbetorPromo.OnGDPRResultArgs args)
		{
		}

		public virtual void OnPromotionLoadResult(TelbetorPromo.OnPromotionResultArgs args)
		{
		}

		public virtual void OnPromotionClosed()
		{
		}
	}
}
