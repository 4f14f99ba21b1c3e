/*
 * Maps a reply holding the SUCCESS, LOG, HIDEDOC and DATE_K values and a nested PARAMS object.
 * DialogParams stays null when PARAMS is missing.
 */
using System;
using Newtonsoft.Json;

namespace DM.Model
{
    public class DocumentMoveResult
    {
        [JsonProperty("SUCCESS")]
        public bool Success { get; set; }

        [JsonProperty("LOG")]
        public string Log { get; set; }

        [JsonProperty("HIDEDOC")]
        public bool HideDoc { get; set; }

        [JsonProperty("DATE_K")]
        public DateTime DateEdit { get; set; }

        [JsonProperty("PARAMS")]
        public DocumentDialogParams DialogParams { get; set; }
    }
}
