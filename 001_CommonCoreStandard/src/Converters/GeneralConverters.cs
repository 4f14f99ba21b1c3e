/*
 * Value converters for Xamarin.Forms bindings that turn strings, lists, dates and counts into
 * booleans, placeholder text, colors, relative date labels and heights. Each class stands alone.
 * DateToStringShort is the most involved: it picks a label by comparing the value's year, week and
 * day with the current clock, then calls its overridable formatting helpers. Settings.Culture
 * supplies the culture for day and month names.
 */
using System;
using System.Collections;
using System.Globalization;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Xamarin.Forms;

namespace Common.CoreStandard.Converters
{
    public class IsNotNullOrEmptyToBoolConverter : IValueConverter
    {
        /// <summary>
        /// The as cast turns non-string values into null, so they count as empty and give false, as
        /// does text that is only whitespace.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? false : true;
        }
    }

    public class IsNullOrEmptyToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || ((string)value) == string.Empty ? true : false;
        }
    }

    public class IsNotEmptyConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not an IList, null included, gives false. An empty list also gives
        /// false, and a list with at least one item gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IList list ? list.Count > 0 : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IList list ? list.Count > 0 : false;
        }
    }

    public class TextPlaceholderConverter : IValueConverter
    {
        /// <summary>
        /// A shared static instance that can be used instead of creating a new converter.
        /// </summary>
        public static TextPlaceholderConverter Instance = new TextPlaceholderConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-blank value is shown through its ToString. Null, empty or whitespace values
            // get the fixed placeholder text instead.
            if (!string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return value.ToString();
            }

            return "PlaceHolder text";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return value.ToString();
            }

            return "PlaceHolder text";
        }
    }

    public class TextPlaceholderColorConverter : IValueConverter
    {
        public static TextPlaceholderColorConverter Instance = new TextPlaceholderColorConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gray matches the blank case in which TextPlaceholderConverter shows its placeholder,
            // and black matches real text.
            return string.IsNullOrWhiteSpace(value?.ToString()) ? Color.Gray : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value?.ToString()) ? Color.Gray : Color.Black;
        }
    }

    public class DateToStringShort : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The optional parameter selects the dd.MM.yy form for other years and drops the time
            // in the different-week branch. A null parameter means false.
            var t = parameter != null ? System.Convert.ToBoolean(parameter) : false;
            DateTime dt;
            if (value is DateTime)
            {
                dt = (DateTime)value;
            }
            else if (value is string)
            {
                dt = DateTime.Parse((string)value);
            }
            else
            {
                // Values that are neither DateTime nor string pass through unchanged.
                return value;
            }

            // An unset date, either DateTime.MinValue itself or its local-time conversion, is
            // shown as an empty string.
            if (dt == DateTime.MinValue || dt == DateTime.MinValue.ToLocalTime())
            {
                return string.Empty;
            }

            int year = dt.Year;
            int weekOfYear = Date.WeekOfYear(dt);
            // The checks run from coarsest to finest, so a date in another year never reaches the
            // week or day checks.
            if (year != DateTime.Now.Year)
            {
                return t ? dt.ToString("dd.MM.yy") : Text.Convert(dt, Text.DateTimeView.Year2);
            }

            if (weekOfYear != Date.WeekOfYear(DateTime.Now))
            {
                return GetShortYearString(dt, t);
            }

            // Within the current week, a day of month outside yesterday to today gets the weekday
            // form. For example, with today the 15th, a date on the 13th returns the abbreviated
            // day name plus its time.
            if (!(dt.Day >= DateTime.Now.AddDays(-1).Day && dt.Day <= DateTime.Now.Day))
            {
                return GetWeekString(dt);
            }

            if (dt.Day == DateTime.Now.AddDays(-1).Day)
            {
                return GetYesterdayString(dt);
            }

            if (dt.Day == DateTime.Now.Date.Day)
            {
                return GetTodayString(dt);
            }

          return JustNowString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// These members are protected virtual, so a subclass can change the wording of each label
        /// while keeping the selection logic in Convert.
        /// </summary>
        protected virtual string JustNowString => Resources.JustNow;

        protected virtual string GetYesterdayString(DateTime dt)
        {
            var ctime = Text.Convert(dt, Text.DateTimeView.Time);
            // A time of exactly "00:00" is treated as a date without a time, so only the label is
            // returned.
            if (ctime == "00:00")
            {
                return Resources.Yesterday;
            }

            return Resources.Yesterday + " " + ctime;
        }

        protected virtual string GetTodayString(DateTime dt)
        {
            var ctime = Text.Convert(dt, Text.DateTimeView.Time);
            if (ctime == "00:00")
            {
                return Resources.Today;
            }

            return ctime;
        }

        protected virtual string GetWeekString(DateTime dt)
        {
            string result = string.Empty;
            // The abbreviated day name is added only when Date.DayOfWeek gives a value from 1 to
            // 7.
            if (Date.DayOfWeek(dt) > 0 && Date.DayOfWeek(dt) < 8)
            {
                CultureInfo ci = new CultureInfo(Settings.Culture);
                result = result + ci.DateTimeFormat.GetAbbreviatedDayName(dt.DayOfWeek) + " ";
            }

            var ctime = Text.Convert(dt, Text.DateTimeView.Time);
            if (ctime == "00:00")
            {
                return result;
            }

            return result + Text.Convert(dt, Text.DateTimeView.Time);
        }

        protected virtual string GetShortYearString(DateTime dt, bool withoutTime = false)
        {
            string result = string.Empty;

            result = result + dt.Day + " ";
            if (dt.Month > 0 && dt.Month < 13)
            {
                string month;
                // Under the ru culture, May uses a fixed word. Other months and cultures take the
                // first three characters of the culture's abbreviated month name.
                if (string.Equals(Settings.Culture, "ru", StringComparison.OrdinalIgnoreCase) && dt.Month == 5)
                    month = "мая";
                else
                    {
                    CultureInfo ci = new CultureInfo(Settings.Culture);
                    month = ci.DateTimeFormat.GetAbbreviatedMonthName(dt.Month).Substring(0, 3);
                    }
                result = result + month + " ";
            }

            var ctime = Text.Convert(dt, Text.DateTimeView.Time);
            // Either a "00:00" time or withoutTime drops the time part. For example, the 3rd of
            // March at 00:00 gives the day, the month and a trailing space.
            if (ctime == "00:00" | withoutTime)
            {
                return result;
            }

            return result + Text.Convert(dt, Text.DateTimeView.Time);
        }
    }

    public class ItemsCountToHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The parameter is the height of one item, and the result is that single height when
            // the count is positive, not multiplied by it. A null parameter or value converts to
            // 0.
            int itemHeight = System.Convert.ToInt32(parameter);
            int itemCount = System.Convert.ToInt32(value);
            return itemCount > 0 ? itemHeight : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
