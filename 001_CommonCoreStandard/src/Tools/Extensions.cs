/*
 * A string.Format shortcut and conversions between DateTime and Unix time in whole seconds,
 * measured from an epoch DateTime with unspecified Kind.
 */
using System;

namespace Common.CoreStandard.Tools
{
    public static class Extensions
    {
        public static string Fmt(this string s, params object[] args) => string.Format(s, args);

        /// <summary>
        /// Subtraction ignores the date's Kind, and the cast drops fractional seconds, so 90.7
        /// seconds past the epoch gives 90.
        /// </summary>
        private static readonly DateTime _unixStartDate = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Конвертирует дату в Unix-метку
        /// </summary>
        public static long ToUnixTimestamp(this DateTime date) => (long)(date - _unixStartDate).TotalSeconds;

        /// <summary>
        /// Конвертирует Unix-метку в дату
        /// </summary>
        public static DateTime UnixTimestampToDate(this string timestamp)
        {
            // Null or empty gives DateTime.MinValue; other non-numeric text makes long.Parse
            // throw.
            if (!string.IsNullOrEmpty(timestamp))
            {
                var unix = long.Parse(timestamp);
                return UnixTimestampToDate(unix);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Конвертирует Unix-метку в дату
        /// </summary>
        public static DateTime UnixTimestampToDate(this long timestamp) => _unixStartDate.AddSeconds(timestamp);
    }
}
