using System.Collections.Generic;
using Newtonsoft.Json;

namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// A key certification centre, one element of the CA list file (CAs.json). Its service
    /// addresses become the library's TSP, OCSP and CMP settings.
    /// </summary>
    public class KCC
    {
        [JsonProperty("issuerCNs")]
        public List<string> Names { get; set; }

        [JsonProperty("tspAddress")]
        public string TspAddress { get; set; }

        [JsonProperty("tspAddressPort")]
        public string TspPort { get; set; }

        [JsonProperty("ocspAccessPointAddress")]
        public string OcspAccessPointAddress { get; set; }

        [JsonProperty("ocspAccessPointPort")]
        public string ocspAccessPointPort { get; set; }

        [JsonProperty("cmpAddress")]
        public string CmpAddress { get; set; }

        [JsonProperty("cmpAddressPort")]
        public string CmpPort { get; set; }
    }
}
