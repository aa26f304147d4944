// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, ints, floats and strings by key, kept in the file
// "playerprefs.txt" in Application.persistentDataPath (read when first needed or when the folder changes, written
// on every change and on Save).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.txt";

		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static string s_LoadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		internal static void Reload()
		{
			s_LoadedFrom = null;
		}

		static void EnsureLoaded()
		{
			string path = FilePath;
			if (s_LoadedFrom == path)
				return;
			s_LoadedFrom = path;
			s_Values.Clear();
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]);
				string raw = Unescape(parts[2]);
				switch (parts[0])
				{
					case "i":
						int i;
						if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
							s_Values[key] = i;
						break;
					case "f":
						float f;
						if (float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
							s_Values[key] = f;
						break;
					case "s":
						s_Values[key] = raw;
						break;
				}
			}
		}

		/// <summary>
		/// Every SetInt, SetFloat, SetString and DeleteAll call rewrites the whole file at once in
		/// this stub. Unity instead keeps changes in memory and writes them to disk only on Save or
		/// when the application quits.
		/// </summary>
		static void Write()
		{
			string path = FilePath;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_Values)
			{
				string type;
				string raw;
				if (pair.Value is int i)
				{
					type = "i";
					raw = i.ToString(CultureInfo.InvariantCulture);
				}
				else if (pair.Value is float f)
				{
					type = "f";
					raw = f.ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					type = "s";
					raw = (string)pair.Value;
				}
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(raw)).Append('\n');
			}
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs could not be written to " + path + ": " + e.Message);
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value)
		{
			EnsureLoaded();
			s_Values[key] = value;
			Write();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			EnsureLoaded();
			object v;
			return s_Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			EnsureLoaded();
			s_Values[key] = value;
			Write();
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			EnsureLoaded();
			object v;
			return s_Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			EnsureLoaded();
			s_Values[key] = value ?? "";
			Write();
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			EnsureLoaded();
			object v;
			return s_Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static void DeleteAll()
		{
			EnsureLoaded();
			s_Values.Clear();
			Write();
		}

		public static void Save()
		{
			EnsureLoaded();
			Write();
		}
	}
}
