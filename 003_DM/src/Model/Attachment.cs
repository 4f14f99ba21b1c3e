using System;
using Newtonsoft.Json;

namespace DM.Model
{
    /// <summary>
    /// Attachment of a document or task, from the ORIGINALS list of the details.
    /// </summary>
    public class Attachment
    {
        public Attachment()
        {
        }

        [JsonProperty("ID")]
        public long Id { get; set; }

        [JsonProperty("NDOR")]
        public int Ndor { get; set; }

        [JsonProperty("FILENAME")]
        public string FileName { get; set; }

        [JsonProperty("TEMPFILENAME")]
        public string TempName { get; set; }

        [JsonProperty("USER")]
        public string User { get; set; }

        [JsonProperty("DATEADD")]
        public DateTime DateAdd { get; set; }

        [JsonProperty("ISMY")]
        public bool IsMy { get; set; }

        /// <summary>
        /// Extension without the dot, e.g. "pdf".
        /// </summary>
        [JsonProperty("FILETYPE")]
        public string FileExt { get; set; }

        [JsonProperty("ISSIGN")]
        public bool IsSign { get; set; }

        [JsonProperty("ISRELATED")]
        public bool IsRelated { get; set; }
    }
}
