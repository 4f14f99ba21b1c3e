/*
 * Carries a client certificate's file name, raw data, pass phrase and server URL as strings, each
 * serialized by Newtonsoft.Json under an upper-case key.
 */
using Newtonsoft.Json;

namespace Common.CoreStandard.Model
{
    public class ClientCertificate
    {
        [JsonProperty("FILENAME")]
        public string FileName { get; set; }

        [JsonProperty("RAWDATA")]
        public string RawData { get; set; }

        [JsonProperty("PASSPHRASE")]
        public string PassPhrase { get; set; }
        [JsonProperty("SERVERURL")]
        public string ServerUrl { get; set; }
    }
}
