/*
 * Gives .NET Framework strings a Contains and a Replace that take a StringComparison, and turns a
 * nullable number into text.
 */
using System;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// The string calls with a StringComparison that newer frameworks have and .NET Framework 4.8 lacks.
	/// </summary>
	internal static class StringExtensions
	{
		public static bool Contains(this string text, string value, StringComparison comparisonType)
		{
			return text.IndexOf(value, comparisonType) >= 0;
		}

		public static string Replace(this string text, string oldValue, string newValue, StringComparison comparisonType)
		{
			int pos = text.IndexOf(oldValue, comparisonType);
			while (pos >= 0)
			{
				text = text.Substring(0, pos) + newValue + text.Substring(pos + oldValue.Length);
				// The search resumes after the inserted text, so a replacement holding oldValue is
				// not matched again: replacing "a" with "aa" in "ab" gives "aab".
				pos = text.IndexOf(oldValue, pos + newValue.Length, comparisonType);
			}
			return text;
		}

		public static string GetStringOrEmpty(this uint? value)
		{
			// Null gives "", so the value can be written straight into text.
			return value.HasValue ? value.Value.ToString() : string.Empty;
		}
	}
}
