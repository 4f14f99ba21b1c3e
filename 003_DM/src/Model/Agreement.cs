/*
 * Holds one approval entry (person, position, agreed flag, date, version and comment), which
 * Newtonsoft.Json maps to upper-case keys such as NAME and ISAGREED. The parameterless constructor
 * lets the deserializer create instances.
 */
using Newtonsoft.Json;

namespace DM.Model
{
    public class Agreement
    {
        public Agreement()
        {
        }

        /// <summary>
        /// Fills every property in one call, in the same order as the JSON keys below.
        /// </summary>
        public Agreement(string name, string post, bool isAgreed, string date, string version, string comment) 
        {
            Name = name;
            Post = post;
            IsAgreed = isAgreed;
            Date = date;
            Version = version;
            Comment = comment;
        }

        [JsonProperty("NAME")]
        public string Name { get; set; }

        [JsonProperty("POST")]
        public string Post { get; set; }

        [JsonProperty("ISAGREED")]
        public bool IsAgreed { get; set; }

        /// <summary>
        /// The date is kept as a string, so no date parsing happens during deserialization.
        /// </summary>
        [JsonProperty("DATE")]
        public string Date { get; set; }

        [JsonProperty("VERSION")]
        public string Version { get; set; }

        [JsonProperty("COMMENT")]
        public string Comment { get; set; }

    }
}
