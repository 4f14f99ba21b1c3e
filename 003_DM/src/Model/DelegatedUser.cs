/*
 * Holds a user id and name, read from the USERID and USERNAME JSON keys.
 */
using Newtonsoft.Json;

namespace DM.Model
{
    public class DelegatedUser
    {
        [JsonProperty("USERID")]
        public string UserId { get; set; }

        [JsonProperty("USERNAME")]
        public string Name { get; set; }
    }
}
