/*
 * Contact record whose fields Newtonsoft.Json maps to upper-case keys, with FIO going to Name and
 * PHOTO to PhotoName.
 */
using Newtonsoft.Json;

namespace Common.CoreStandard.Model
{
    public class Contact
    {
        [JsonProperty("USERID")]
        public string UserId;
        [JsonProperty("PHONE")]
        public string Phone;
        [JsonProperty("EMAIL")]
        public string Email;
        [JsonProperty("PHOTO")]
        public string PhotoName;
        [JsonProperty("HASH")]
        public string Hash;
        [JsonProperty("FIO")]
        public string Name;

        public Contact() { }

        /// <summary>
        /// Leaves every field except UserId and Hash null, and starts Hash as an empty string.
        /// </summary>
        public Contact(string id)
        {
            UserId = id;
            Hash = "";
        }
    }
}
