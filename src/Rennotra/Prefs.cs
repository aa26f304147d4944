using System.Globalization;
using UnityEngine;

namespace Rennotra
{
	/// <summary>
	/// PlayerPrefs for the types it lacks, and the game settings kept across starts.
	/// </summary>
	public static class Prefs
	{
		/// <summary>
		/// A bool is stored as the int 1 or 0.
		/// </summary>
		public static bool GetBool(string key, bool defaultValue = false)
		{
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		/// <summary>
		/// A double is stored as a string, since PlayerPrefs only holds floats. A missing key or a
		/// value that is not a number gives the default.
		/// </summary>
		public static double GetDouble(string key, double defaultValue = 0)
		{
			double value;
			if (double.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Keeps the sound and vibration options, which live outside the save file.
		/// </summary>
		public static void SaveGameSettings()
		{
			PlayerPrefs.SetInt("soundEnabled", Audio.enabled ? 1 : 0);
			PlayerPrefs.SetInt("vibrationEnabled", Vibration.isEnabled ? 1 : 0);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Both options are on until the player turns them off.
		/// </summary>
		public static void LoadGameSettings()
		{
			Audio.enabled = GetBool("soundEnabled", true);
			Vibration.isEnabled = GetBool("vibrationEnabled", true);
		}
	}
}
