/*
 * Json.NET picks this converter through CanConvert for DateTime and DateTime? members, then
 * ReadJson branches on the token: null tokens and blank strings give the empty value, date tokens
 * the reader already parsed pass through, and other strings go to parse, which tries the Microsoft
 * form before DateTime.Parse.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Common.CoreStandard.Converters
{
	/// <summary>
	/// Reads dates of server replies given as ISO 8601 ("2020-04-01T10:30:00") or in the Microsoft
	/// form ("/Date(1585729800000)/", "/Date(1585729800000+0300)/"). A null or empty date reads as
	/// DateTime.MinValue ("no date"), or null for DateTime?. Writes ISO 8601.
	/// </summary>
	public class JsonDateTimeConverter : JsonConverter
	{
		private static readonly Regex _microsoftDate = new Regex(@"^/Date\((-?\d+)([+-]\d{4})?\)/$");

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var isNullable = objectType == typeof(DateTime?);

			switch (reader.TokenType)
			{
				case JsonToken.Null:
				case JsonToken.Undefined:
					return isNullable ? (object)null : DateTime.MinValue;

				case JsonToken.Date:
					// A reader set to parse dates as DateTimeOffset hands one over, and it is
					// shifted to the device's local time.
					if (reader.Value is DateTimeOffset)
					{
						return ((DateTimeOffset)reader.Value).LocalDateTime;
					}
					return (DateTime)reader.Value;

				case JsonToken.String:
					var text = ((string)reader.Value).Trim();
					if (text.Length == 0)
					{
						return isNullable ? (object)null : DateTime.MinValue;
					}
					return parse(text);

				default:
					throw new JsonSerializationException("Unexpected token " + reader.TokenType + " for a date at " + reader.Path);
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			// The kind and fractions of a second are dropped, so 10:30:00.750 on 1 April 2020 is
			// written as 2020-04-01T10:30:00.
			writer.WriteValue(((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
		}

		private static DateTime parse(string text)
		{
			var match = _microsoftDate.Match(text.Replace("\\/", "/"));
			if (match.Success)
			{
				var milliseconds = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
				// Example: 1585729800000 ms after the epoch is 2020-04-01 08:30 UTC, which is then
				// turned into the device's zone.
				var utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
				return utc.ToLocalTime();
			}

			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}
	}
}
