using System;
using System.Globalization;

namespace Common.CoreStandard.Tools
{
	public static class Date
	{
		/// <summary>
		/// Week of the year, weeks starting on Monday (ISO 8601).
		/// </summary>
		public static int WeekOfYear(DateTime dateTime)
		{
			// ISO weeks: the week belongs to the year of its Thursday.
			var day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(dateTime);
			if (day >= System.DayOfWeek.Monday && day <= System.DayOfWeek.Wednesday)
			{
				dateTime = dateTime.AddDays(3);
			}

			return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday);
		}

		/// <summary>
		/// Day of the week from 1 (Monday) to 7 (Sunday).
		/// </summary>
		public static int DayOfWeek(DateTime dateTime)
		{
			return dateTime.DayOfWeek == System.DayOfWeek.Sunday ? 7 : (int)dateTime.DayOfWeek;
		}
	}
}
