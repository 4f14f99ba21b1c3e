using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Common.CoreStandard.Tools
{
	/// <summary>
	/// Text helpers of the converters and controls.
	/// </summary>
	public static class Text
	{
		private static readonly Regex _extraSpaces = new Regex(@"\s{2,}");

		/// <summary>
		/// Parts of a date shown by Convert.
		/// </summary>
		[Flags]
		public enum DateTimeView
		{
			/// <summary>
			/// "HH:mm".
			/// </summary>
			Time = 1,

			/// <summary>
			/// Adds ":ss" to the time.
			/// </summary>
			Seconds = 2,

			/// <summary>
			/// The date with a two-digit year, "dd.MM.yy".
			/// </summary>
			Year2 = 4
		}

		/// <summary>
		/// Formats the date: Year2 gives "dd.MM.yy", Time "HH:mm", Time | Seconds "HH:mm:ss", and
		/// both together "dd.MM.yy HH:mm".
		/// </summary>
		public static string Convert(DateTime dateTime, DateTimeView view)
		{
			var format = new StringBuilder();
			if (view.HasFlag(DateTimeView.Year2))
			{
				format.Append("dd.MM.yy");
			}
			if (view.HasFlag(DateTimeView.Time) || view.HasFlag(DateTimeView.Seconds))
			{
				if (format.Length > 0)
				{
					format.Append(' ');
				}
				format.Append(view.HasFlag(DateTimeView.Seconds) ? "HH:mm:ss" : "HH:mm");
			}

			return dateTime.ToString(format.ToString(), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Replaces every occurrence of oldValue, optionally without regard to case.
		/// </summary>
		public static string Replace(string s, string oldValue, string newValue, bool ignoreCase)
		{
			if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(oldValue))
			{
				return s;
			}

			return Regex.Replace(s, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"),
				ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
		}

		/// <summary>
		/// Splits the text at line breaks (\r\n, \n or \r).
		/// </summary>
		public static string[] SplitToLines(string s, bool removeEmptyLines)
		{
			if (s == null)
			{
				return new string[0];
			}

			return s.Split(new[] { "\r\n", "\n", "\r" }, removeEmptyLines ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}

		/// <summary>
		/// Collapses every run of white space into one space.
		/// </summary>
		public static string RemoveExtraSpaces(string s)
		{
			return s == null ? null : _extraSpaces.Replace(s, " ");
		}
	}
}
