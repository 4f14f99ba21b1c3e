/*
 * Extends Resolution with document fields read from DOC_-prefixed JSON keys: type, caption,
 * organization, plain and HTML text, a planned date and an importance flag. A Document therefore
 * also carries every Resolution field and its role-based properties.
 */
using System;
using Newtonsoft.Json;

namespace DM.Model
{
    public class Document : Resolution
    {
        public Document()
        {
        }

      [JsonProperty("DOC_TYPE")]
        public string DocType { get; set; }

        [JsonProperty("DOC_CAPTION")]
        public string Caption { get; set; }

        [JsonProperty("DOC_ORG")]
        public string Organization { get; set; }

        [JsonProperty("DOC_TEXT")]
        public string DocText { get; set; }

        [JsonProperty("DOC_TEXTHTML")]
        public string DocTextHtml { get; set; }

        /// <summary>
        /// Non-nullable, so a missing DOC_PLANDATE leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("DOC_PLANDATE")]
        public DateTime DocPlanDate { get; set; }

        [JsonProperty("DOC_IMPORTANT")]
        public bool IsImportant { get; set; }
    }
}
