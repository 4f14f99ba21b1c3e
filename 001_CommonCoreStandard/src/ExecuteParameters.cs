/*
 * Groups request options with their defaults: not anonymous, three connection tries, a token that
 * can never be cancelled, not a long request, and no custom URL or client certificate unless one
 * is set.
 */
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Newtonsoft.Json;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using System.Net.Http;

namespace Common.CoreStandard
{
    public class ExecuteParameters
    {
        public bool IsAnonymous { get; set; } = false;

        public string CustomUrl { get; set; }

        public int TryConnectCount { get; set; } = 3;

        public System.Threading.CancellationToken CancellationToken { get; set; } = new System.Threading.CancellationToken();

        public bool IsLongRequest { get; set; } = false;

        public ClientCertificate Certificate { get; set; }
    }
}
