/*
 * Extends Document with detail data: a responsible text, REL_-prefixed string fields, and lists of
 * attachments, resolutions and comments. The list properties have no initializers, so each stays
 * null when its key is absent. Callers must check them before iterating.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DM.Model
{
    public class DocumentDetails : Document
    {
        public DocumentDetails()
        {
        }

        [JsonProperty("DOC_RESPONSIBLETEXT")]
        public string DocResponsibleText { get; set; }

        [JsonProperty("REL_ARSO")]
        public string RelArso { get; set; }

        [JsonProperty("REL_KEYVALUE")]
        public string RelKeyValue { get; set; }

        [JsonProperty("REL_KIDCOPY")]
        public string RelKidCopy { get; set; }

        [JsonProperty("REL_TYPE")]
        public string RelType { get; set; }

        [JsonProperty("REL_NAME")]
        public string RelName { get; set; }


        /// <summary>
        /// The JSON key ORIGINALS fills Attachments, and below, TASKS fills MyResolutions; the
        /// property names differ from the keys.
        /// </summary>
        [JsonProperty("ORIGINALS")]
        public List<Attachment> Attachments { get; set; }

        [JsonProperty("TASKS")]
        public List<Resolution> MyResolutions { get; set; }

        [JsonProperty("COMMENTS")]
        public List<Comment> Comments { get; set; }
    }
}
