using System.Globalization;

namespace Rennotra.Math
{
	/// <summary>
	/// Number formatting for the game's counters and prices.
	/// </summary>
	public static class Math
	{
		private static readonly string[] suffixes = { string.Empty, "K", "M", "B", "T" };

		/// <summary>
		/// Writes a number with a K, M, B or T letter from a thousand up, e.g. 12345 with 2 decimals
		/// gives "12.35K"; below a thousand the whole number, e.g. "850".
		/// decimals: digits after the point once a letter is shown.
		/// shortened: drops the zeros at the end of those digits, so "1.50K" is "1.5K" and "2.00K"
		/// is "2K".
		/// suffix: a size above 0 writes the letter in that rich-text size, "&lt;size=50&gt;K&lt;/size&gt;".
		/// roundUp: rounds up instead of to the nearest, for prices, so a price never shows less
		/// than it costs.
		/// </summary>
		public static string GetNumberWithSuffix(this double number, int decimals = 1, bool shortened = true, float suffix = 0f, bool roundUp = false)
		{
			string sign = number < 0 ? "-" : string.Empty;
			double value = System.Math.Abs(number);

			int tier = 0;
			while (value >= 1000 && tier < suffixes.Length - 1)
			{
				value /= 1000;
				tier++;
			}

			int digits = tier == 0 ? 0 : System.Math.Max(0, decimals);
			double rounded = Round(value, digits, roundUp);
			// Rounding can reach the next thousand: 999,999 is 1000.00K, which is 1.00M.
			if (rounded >= 1000 && tier < suffixes.Length - 1)
			{
				tier++;
				digits = System.Math.Max(0, decimals);
				rounded = Round(rounded / 1000, digits, roundUp);
			}
			value = rounded;
			if (value == 0)
			{
				sign = string.Empty;
			}

			string text = value.ToString("F" + digits, CultureInfo.InvariantCulture);
			if (shortened && digits > 0)
			{
				text = text.TrimEnd('0').TrimEnd('.');
			}

			string letter = suffixes[tier];
			if (letter.Length > 0 && suffix > 0)
			{
				letter = "<size=" + suffix.ToString(CultureInfo.InvariantCulture) + ">" + letter + "</size>";
			}
			return sign + text + letter;
		}

		/// <summary>
		/// The same for a float, e.g. an amount a tween counts up.
		/// </summary>
		public static string GetNumberWithSuffix(this float number, int decimals = 1, bool shortened = true, float suffix = 0f, bool roundUp = false)
		{
			return GetNumberWithSuffix((double)number, decimals, shortened, suffix, roundUp);
		}

		private static double Round(double value, int digits, bool roundUp)
		{
			if (!roundUp)
			{
				return System.Math.Round(value, digits, System.MidpointRounding.AwayFromZero);
			}
			// The small margin keeps a value like 110.0001 (1.1f * 100) from rounding up to 111.
			double scale = System.Math.Pow(10, digits);
			return System.Math.Max(0, System.Math.Ceiling(value * scale - 0.001) / scale);
		}

		/// <summary>
		/// The English ending for a place: 1st, 2nd, 3rd, 4th, and 11th, 12th, 13th.
		/// </summary>
		public static string GetLastIntegerSuffix(int number)
		{
			int lastTwo = System.Math.Abs(number) % 100;
			if (lastTwo >= 11 && lastTwo <= 13)
			{
				return "th";
			}
			switch (lastTwo % 10)
			{
				case 1:
					return "st";
				case 2:
					return "nd";
				case 3:
					return "rd";
			}
			return "th";
		}

		public static bool IsEven(int number)
		{
			return number % 2 == 0;
		}
	}
}
