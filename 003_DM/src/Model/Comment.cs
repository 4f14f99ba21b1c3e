/*
 * Holds one comment (author, author id, time, text and agree flag), mapped by Newtonsoft.Json to
 * upper-case keys.
 */
using System;
using Newtonsoft.Json;

namespace DM.Model
{
    public class Comment
    {
        public Comment()
        {
        }

        [JsonProperty("USER")]
        public string UserName { get; set; }

        [JsonProperty("USERID")]
        public string UserId { get; set; }

        [JsonProperty("DATE")]
        public DateTime Date { get; set; }

        [JsonProperty("TEXT")]
        public string Message { get; set; }

        /// <summary>
        /// Unlike the boolean ISAGREED in Agreement, this flag is read as a string.
        /// </summary>
        [JsonProperty("ISAGREE")]
        public string IsAgree { get; set; }

    }
}
