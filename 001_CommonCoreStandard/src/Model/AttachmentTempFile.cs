/*
 * Holds an attachment record, with Newtonsoft.Json mapping its fields to the upper-case keys ID,
 * FILENAME and FILETYPE.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.CoreStandard.Model
{
    public class AttachmentTempFile
    {
        [JsonProperty("ID")]
        public string Id;
        [JsonProperty("FILENAME")]
        public string FileName;
        [JsonProperty("FILETYPE")]
        public string FileType;
    }
}
