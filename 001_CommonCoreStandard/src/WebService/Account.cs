/*
 * Describes one saved login for a server, which ChangePasswordHelper stores after a password
 * change; each property maps to an upper-case JSON key such as LOGIN.
 */
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Newtonsoft.Json;
using System;

namespace Common.CoreStandard.WebService
{
    public class Account
    {
        [JsonProperty("LOGIN")]
        public string Login { get; set; }

        [JsonProperty("PASSWORD")]
        public string Password { get; set; }

        [JsonProperty("SERVERURL")]
        public string ServerUrl { get; set; }

        [JsonProperty("TYPE")]
        public int Type { get; set; }
    }
}
