/*
 * Holds a participant's user id, USERFIO text, name and role from JSON. The role is always stored
 * upper-cased.
 */
using System;
using Newtonsoft.Json;

namespace DM.Model
{
    public class Participant
    {
        string _role;
        public Participant()
        {
        }
        /// <summary>
        /// Role goes through the property setter, so it is upper-cased here too.
        /// </summary>
        public Participant(string userId, string name, string role)
        {
            UserId = userId;
            Name = name;
            Role = role;
        }

        [JsonProperty("USERID")]
        public string UserId { get; set; }

        [JsonProperty("USERFIO")]
        public string UserFio { get; set; }

        [JsonProperty("NAME")]
        public string Name { get; set; }

        [JsonProperty("ROLE")]
        public string Role
        {
            get => _role;
            set
            {
                // Upper-casing lets role checks compare against upper-case constants; for example,
                // observer is stored as OBSERVER. Null stays null.
                _role = value?.ToUpper();
            }
        }

    }
}
