// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): no server. The keys come from a JSON
// object in the file that the environment variable GAME_REMOTE_SETTINGS names, read with System.Text.Json
// at first use (and again by Reload, or when the app starts again); no variable or no file, no keys.
// A value of the wrong kind, or a missing key, gives the default that the caller passed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using StubServices;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		static Dictionary<string, JsonElement> keys;

		static RemoteSettings()
		{
			ServiceClock.Restarted += () => keys = null;
		}

		/// <summary>Not part of Unity: reads the file again (tests point GAME_REMOTE_SETTINGS elsewhere).</summary>
		public static void Reload()
		{
			keys = Load();
		}

		public static int GetCount()
		{
			return Keys().Count;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement value;
			if (!Keys().TryGetValue(key, out value))
				return defaultValue;
			double number;
			if (!TryNumber(value, out number) || number < int.MinValue || number > int.MaxValue)
				return defaultValue;
			return (int)number;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			JsonElement value;
			if (!Keys().TryGetValue(key, out value))
				return defaultValue;
			double number;
			if (!TryNumber(value, out number))
				return defaultValue;
			return (float)number;
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			JsonElement value;
			if (!Keys().TryGetValue(key, out value))
				return defaultValue;
			switch (value.ValueKind)
			{
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.String:
					bool parsed;
					if (bool.TryParse(value.GetString(), out parsed))
						return parsed;
					return defaultValue;
				default:
					return defaultValue;
			}
		}

		static Dictionary<string, JsonElement> Keys()
		{
			ServiceClock.Check();
			if (keys == null)
				keys = Load();
			return keys;
		}

		static bool TryNumber(JsonElement value, out double number)
		{
			if (value.ValueKind == JsonValueKind.Number)
				return value.TryGetDouble(out number);
			if (value.ValueKind == JsonValueKind.String)
				return double.TryParse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			number = 0;
			return false;
		}

		static Dictionary<string, JsonElement> Load()
		{
			Dictionary<string, JsonElement> loaded = new Dictionary<string, JsonElement>();
			string path = Environment.GetEnvironmentVariable("GAME_REMOTE_SETTINGS");
			if (string.IsNullOrEmpty(path))
				return loaded;
			if (!File.Exists(path))
			{
				Debug.LogWarning("RemoteSettings: no file at " + path + ", no keys");
				return loaded;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
				{
					if (document.RootElement.ValueKind != JsonValueKind.Object)
					{
						Debug.LogWarning("RemoteSettings: " + path + " is not a JSON object, no keys");
						return loaded;
					}
					foreach (JsonProperty property in document.RootElement.EnumerateObject())
						loaded[property.Name] = property.Value.Clone();
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("RemoteSettings: could not read " + path + ": " + e.Message);
				loaded.Clear();
				return loaded;
			}
			Debug.Log("RemoteSettings: " + loaded.Count + " keys from " + path);
			return loaded;
		}
	}
}
