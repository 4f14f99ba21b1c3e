/*
 * One-way Xamarin.Forms converters that turn a DateTime into display text; ConvertBack always
 * returns null. Two of them use a fixed format, one with seconds and one without. DateToString
 * picks a relative wording from how far the date lies from the current clock. Each of its wordings
 * comes from a protected virtual member, so a subclass can change one wording without touching the
 * selection logic.
 */
using Xamarin.Forms;
using System;
using System.Globalization;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Text = Common.CoreStandard.Tools.Text;

namespace Common.CoreStandard.Converters
{
	public class DateToFullString : IValueConverter
	{
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed DateTime; the unboxing cast throws on null or on any other
			// type.
			var dt = (DateTime)value;

			return Text.Convert (dt, Text.DateTimeView.Time | Text.DateTimeView.Seconds);
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

    public class DateToFullStringWithoutSeconds : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
	        // A missing value and DateTime.MinValue both show the same "not specified" text rather
	        // than a date.
	        if (value == null)
		        return Resources.NotSpecified;
			var dt = (DateTime)value;
	        if (dt == DateTime.MinValue)
		        return Resources.NotSpecified;
            // An exact midnight is treated as a date without a time: a value at midnight gives
            // only day, month and two-digit year, and a value at 14:30 also gets " 14:30" in
            // 24-hour form.
            return dt.ToString (dt.TimeOfDay == TimeSpan.Zero ? @"dd.MM.yy" : @"dd.MM.yy HH:mm");
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class DateToString : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			var dt = (DateTime)value;

			int year = dt.Year;
			int week = Date.WeekOfYear(dt);
			// The checks run from the farthest range to the nearest, and each later test relies on
			// the earlier ones having passed. Week numbers are compared only after the year
			// matches, so weeks with the same number in different years are never confused.
			if (year != DateTime.Now.Year)
				return Text.Convert(dt, Text.DateTimeView.Year2);
			if (week != Date.WeekOfYear(DateTime.Now))
				return GetShortYearString(dt);
			// Reached only for dates in the current week, so older days in that week show a
			// weekday name.
			if (dt.Date < DateTime.Now.Date.AddDays(-1))
				return GetWeekString(dt);
			if (dt.Date != DateTime.Now.Date)
				return GetYesterdayString(dt);
			// Times from today that are more than five minutes old show "today" with the time;
			// anything newer falls through to the just-now text.
			if (dt < DateTime.Now.AddMinutes(-5))
				return GetTodayString(dt);

			return JustNowString;
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}

		protected virtual string JustNowString
		{
			get { return Resources.JustNow; }
		}

		protected virtual string GetYesterdayString(DateTime dt)
		{
			return Resources.Yesterday + " " + Text.Convert(dt, Text.DateTimeView.Time);
		}

		protected virtual string GetTodayString(DateTime dt)
		{
			return Resources.Today + " " + Text.Convert(dt, Text.DateTimeView.Time);
		}

		protected virtual string GetWeekString(DateTime dt)
		{
			string res = string.Empty;

			// Date.DayOfWeek is read as 1 for Monday through 7 for Sunday. A result outside 1–7
			// adds no day name and leaves only the time.
			if (Date.DayOfWeek(dt) == 1)
				res += Resources.WeekMon + " ";

			if (Date.DayOfWeek(dt) == 2)
				res += Resources.WeekTue + " ";

			if (Date.DayOfWeek(dt) == 3)
				res += Resources.WeekWed + " ";

			if (Date.DayOfWeek(dt) == 4)
				res += Resources.WeekThu + " ";

			if (Date.DayOfWeek(dt) == 5)
				res += Resources.WeekFri + " ";

			if (Date.DayOfWeek(dt) == 6)
				res += Resources.WeekSat + " ";

			if (Date.DayOfWeek(dt) == 7)
				res += Resources.WeekSun + " ";

			res += Text.Convert(dt, Text.DateTimeView.Time);

			return res;
		}

		protected virtual string GetShortYearString(DateTime dt)
		{
			string res = string.Empty;

			// The day number is not zero-padded. For example, day 5 of month 3 gives "5 ", then
			// the March resource and a space, then the time.
			res += dt.Day + " ";

			if (dt.Month == 1)
				res += Resources.MonthJan + " ";

			if (dt.Month == 2)
				res += Resources.MonthFeb + " ";

			if (dt.Month == 3)
				res += Resources.MonthMar + " ";

			if (dt.Month == 4)
				res += Resources.MonthApr + " ";

			if (dt.Month == 5)
				res += Resources.MonthMay + " ";

			if (dt.Month == 6)
				res += Resources.MonthJun + " ";

			if (dt.Month == 7)
				res += Resources.MonthJul + " ";
			
			if (dt.Month == 8)
				res += Resources.MonthAug + " ";
			
			if (dt.Month == 9)
				res += Resources.MonthSep + " ";

			if (dt.Month == 10)
                res += Resources.MonthOct + " ";

			if (dt.Month == 11)
                res += Resources.MonthNov + " ";

			if (dt.Month == 12)
                res += Resources.MonthDec + " ";

			res += Text.Convert(dt, Text.DateTimeView.Time);

			return res;
		}
    }
}
