// Stand-in for Unity Analytics (UnityEngine.Analytics: Analytics.CustomEvent, AnalyticsEvent and its
// enums): no server. Each event is written to the log with its name and values, under Unity's standard
// event names and parameter names, and answers AnalyticsResult.Ok.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public enum ShareType
	{
		None,
		TextOnly,
		Image,
		Video,
		Invite,
		Achievement
	}

	public enum SocialNetwork
	{
		None,
		Facebook,
		Twitter,
		Instagram
	}

	public enum StoreType
	{
		Soft,
		Premium
	}

	public enum AcquisitionType
	{
		Soft,
		Premium
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return AnalyticsLog.Write("Analytics", customEventName, null);
		}

		/// <summary>
		/// No limit is checked here: any number of values, of any size, is logged and answered Ok,
		/// whereas Unity's CustomEvent answers TooManyItems or SizeLimitReached once an event's
		/// data is over its limits.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return AnalyticsLog.Write("Analytics", customEventName, eventData);
		}
	}

	public static class AnalyticsEvent
	{
		public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", eventName, eventData);
		}

		public static AnalyticsResult LevelStart(int levelIndex, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "level_start", AnalyticsLog.With(eventData, "level_index", levelIndex));
		}

		public static AnalyticsResult LevelComplete(int levelIndex, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "level_complete", AnalyticsLog.With(eventData, "level_index", levelIndex));
		}

		public static AnalyticsResult LevelFail(int levelIndex, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "level_fail", AnalyticsLog.With(eventData, "level_index", levelIndex));
		}

		public static AnalyticsResult LevelUp(int newLevelIndex, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "level_up", AnalyticsLog.With(eventData, "new_level_index", newLevelIndex));
		}

		public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "tutorial_start", AnalyticsLog.With(eventData, "tutorial_id", tutorialId));
		}

		public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "tutorial_complete", AnalyticsLog.With(eventData, "tutorial_id", tutorialId));
		}

		public static AnalyticsResult SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId = null, string recipientId = null, IDictionary<string, object> eventData = null)
		{
			IDictionary<string, object> data = AnalyticsLog.With(eventData, "share_type", shareType);
			data = AnalyticsLog.With(data, "social_network", socialNetwork);
			data = AnalyticsLog.With(data, "sender_id", senderId);
			data = AnalyticsLog.With(data, "recipient_id", recipientId);
			return AnalyticsLog.Write("AnalyticsEvent", "social_share", data);
		}

		public static AnalyticsResult IAPTransaction(string transactionContext, float price, string itemId, string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
		{
			IDictionary<string, object> data = AnalyticsLog.With(eventData, "transaction_context", transactionContext);
			data = AnalyticsLog.With(data, "price", price);
			data = AnalyticsLog.With(data, "item_id", itemId);
			data = AnalyticsLog.With(data, "item_type", itemType);
			data = AnalyticsLog.With(data, "level", level);
			data = AnalyticsLog.With(data, "transaction_id", transactionId);
			return AnalyticsLog.Write("AnalyticsEvent", "iap_transaction", data);
		}

		public static AnalyticsResult StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null)
		{
			return AnalyticsLog.Write("AnalyticsEvent", "store_opened", AnalyticsLog.With(eventData, "type", storeType));
		}

		public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
		{
			IDictionary<string, object> data = AnalyticsLog.With(eventData, "currency_type", currencyType);
			data = AnalyticsLog.With(data, "transaction_context", transactionContext);
			data = AnalyticsLog.With(data, "amount", amount);
			data = AnalyticsLog.With(data, "item_id", itemId);
			data = AnalyticsLog.With(data, "item_type", itemType);
			data = AnalyticsLog.With(data, "level", level);
			data = AnalyticsLog.With(data, "transaction_id", transactionId);
			return AnalyticsLog.Write("AnalyticsEvent", "item_acquired", data);
		}
	}

	/// <summary>Writes analytics events to the log, shared by the analytics stand-ins.</summary>
	internal static class AnalyticsLog
	{
		/// <summary>The event's values with one more, unless it is null (Unity leaves out unset optionals).</summary>
		internal static IDictionary<string, object> With(IDictionary<string, object> data, string key, object value)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (data != null)
			{
				foreach (KeyValuePair<string, object> pair in data)
					result[pair.Key] = pair.Value;
			}
			if (value != null)
				result[key] = value;
			return result;
		}

		internal static AnalyticsResult Write(string source, string eventName, IDictionary<string, object> data)
		{
			Debug.Log(source + ": " + eventName + Values(data));
			return AnalyticsResult.Ok;
		}

		internal static string Values(IDictionary<string, object> data)
		{
			if (data == null || data.Count == 0)
				return string.Empty;
			StringBuilder text = new StringBuilder(" {");
			bool first = true;
			foreach (KeyValuePair<string, object> pair in data)
			{
				if (!first)
					text.Append(", ");
				first = false;
				text.Append(pair.Key).Append(": ").Append(Value(pair.Value));
			}
			return text.Append("}").ToString();
		}

		static string Value(object value)
		{
			if (value == null)
				return "null";
			IFormattable formattable = value as IFormattable;
			if (formattable != null && !(value is Enum))
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}
	}
}
