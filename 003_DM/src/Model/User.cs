/*
 * Maps ID and FIO to Id and Name. ToString returns the Id, not the name.
 */
using Newtonsoft.Json;

namespace DM.Model
{
    public class User
    {
        [JsonProperty("ID")]
        public string Id { get; set; }

        [JsonProperty("FIO")]
        public string Name { get; set; }

        public override string ToString()
        {
            // A null Id makes ToString return null.
            return Id;
        }
    }
}
