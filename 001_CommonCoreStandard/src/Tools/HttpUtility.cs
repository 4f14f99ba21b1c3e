/*
 * Thin wrappers over WebUtility for URL encoding and decoding, plus a query-string parser that
 * builds a string-to-string dictionary. ParseQueryString removes a leading '?' and hands the rest
 * to the internal overload, which HTML-decodes the whole query and walks it pair by pair. The
 * returned dictionary is an HttpQsCollection, whose ToString joins the pairs back with '=' and
 * '&'.
 */
using System;
using System.Net;
using System.Text;
using System.Collections.Generic;

namespace Common.CoreStandard.Tools
{
    public sealed class HttpUtility
    {
        /// <summary>
        /// Reference: http://msdn.microsoft.com/en-us/library/system.net.webutility.urldecode.aspx
        /// </summary>
        /// <param name="url">Request url to decode.</param>
        /// <returns>Url as String.</returns>
        public static string UrlDecode(String url)
        {
            return WebUtility.UrlDecode(url);
        }

        /// <summary>
        /// Reference: http://msdn.microsoft.com/en-us/library/system.net.webutility.urlencode.aspx
        /// </summary>
        /// <param name="url"></param>
        /// <returns>Url as String.</returns>
        public static string UrlEncode(String url)
        {
            return WebUtility.UrlEncode(url);
        }

        private sealed class HttpQsCollection : Dictionary<string, string>
        {
            public override string ToString()
            {
                var count = Count;
                if (count == 0)
                    return string.Empty;

                var sb = new StringBuilder();

                // Keys and values are written as stored, without URL-encoding; the trailing '&' is
                // then removed.
                foreach (String key in Keys)
                    sb.AppendFormat("{0}={1}&", key, this[key]);
                if (sb.Length > 0)
                    sb.Length--;

                return sb.ToString();
            }
        }

        public static Dictionary<string, string> ParseQueryString(string query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            // Empty input or a lone "?" yields an empty collection of the same type, whose
            // ToString gives an empty string.
            if (query.Length == 0 || (query.Length == 1 && query[0] == '?'))
                return new HttpQsCollection();
            if (query[0] == '?')
                query = query.Substring(1);

            var result = new HttpQsCollection();
            ParseQueryString(query, result);
            return result;
        }

        internal static void ParseQueryString(string query, Dictionary<string, string> result)
        {
            if (query.Length == 0)
                return;

            // HTML entities are decoded before splitting, so an encoded &amp; separates pairs just
            // like '&'.
            string decoded = WebUtility.HtmlDecode(query);
            int decodedLength = decoded.Length;
            int namePos = 0;
            bool first = true;
            while (namePos <= decodedLength)
            {
                int valuePos = -1, valueEnd = -1;
                // Finds the first '=' of the pair and the '&' that ends it; any later '=' stays
                // part of the value.
                for (int q = namePos; q < decodedLength; q++)
                {
                    if (valuePos == -1 && decoded[q] == '=')
                    {
                        valuePos = q + 1;
                    }
                    else if (decoded[q] == '&')
                    {
                        valueEnd = q;
                        break;
                    }
                }

                if (first)
                {
                    first = false;
                    if (decoded[namePos] == '?')
                        namePos++;
                }

                string name;
                // A pair without '=' gets the empty name and its whole text as value.
                if (valuePos == -1)
                {
                    name = string.Empty;
                    valuePos = namePos;
                }
                else
                {
                    name = UrlDecode(decoded.Substring(namePos, valuePos - namePos - 1));
                }
                // The last pair has no '&': setting namePos to -1 ends the loop once this value is
                // stored.
                if (valueEnd < 0)
                {
                    namePos = -1;
                    valueEnd = decoded.Length;
                }
                else
                {
                    namePos = valueEnd + 1;
                }
                string value = WebUtility.UrlDecode(decoded.Substring(valuePos, valueEnd - valuePos));

                // Example: "a=1&a=2&b" yields a = "1,2" and "" = "b"; repeated names join values
                // with commas, and a trailing '&' adds an empty value under the empty name.
                if (result.ContainsKey(name))
                    result[name] = result[name] + "," + value;
                else
                    result.Add(name, value);
                if (namePos == -1)
                    break;
            }
        }
    }
}
