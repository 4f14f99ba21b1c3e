// Stand-in for the modernhttpclient-updated package (not served here): an HttpClientHandler carrying the client certificate and the request timeout.
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class ClientCertificate
    {
        /// <summary>
        /// The PKCS#12 (.pfx) file, base64.
        /// </summary>
        public string RawData { get; set; }
        public string Passphrase { get; set; }
    }

    public class TLSConfig
    {
        public ClientCertificate ClientCertificate { get; set; }
        public bool DangerousAcceptAnyServerCertificateValidator { get; set; }
    }

    public class NativeMessageHandler : HttpClientHandler
    {
        /// <summary>
        /// throwOnCaptiveNetwork has no meaning here: this host has no captive-portal check.
        /// </summary>
        public NativeMessageHandler(bool throwOnCaptiveNetwork, TLSConfig tlsConfig)
        {
            if (tlsConfig?.ClientCertificate != null)
            {
                var certificate = new X509Certificate2(Convert.FromBase64String(tlsConfig.ClientCertificate.RawData),
                    tlsConfig.ClientCertificate.Passphrase);
                ClientCertificateOptions = ClientCertificateOption.Manual;
                ClientCertificates.Add(certificate);
            }
            if (tlsConfig != null && tlsConfig.DangerousAcceptAnyServerCertificateValidator)
            {
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true;
            }
        }

        /// <summary>
        /// How long a request may take before it is cancelled.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeout.CancelAfter(Timeout);
                return await base.SendAsync(request, timeout.Token);
            }
        }
    }
}
