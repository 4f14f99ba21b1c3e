/*
 * Reads a dialog type and message from DIALOG and MESSAGE. Result has no attribute, so Json.NET
 * uses the key Result.
 */
using Newtonsoft.Json;

namespace DM.Model
{
    public class DocumentDialogParams
    {
        [JsonProperty("DIALOG")]
        public string DialogType { get; set; }

        [JsonProperty("MESSAGE")]
        public string Message { get; set; }

        public bool Result { get; set; }
    }
}
