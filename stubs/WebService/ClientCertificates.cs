// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// A second port that serves the same calls over HTTPS and wants a client certificate, as a server
// behind a TLS gateway with client authentication does:
//   --tls-url https://127.0.0.1:5096   where it listens (the --urls ones stay as they are)
//   --tls-cert server.pem              its own certificate and private key (PEM, one file)
//   --client-ca ca.pem                 the CA that issues the client certificates it accepts
// A connection without a certificate, or with one the CA did not issue, fails in the TLS handshake.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Configuration;

namespace WebService
{
    public static class ClientCertificates
    {
        /// <summary>
        /// Listens on the --urls addresses (plain HTTP) and on --tls-url with client certificates.
        /// </summary>
        public static void Listen(WebApplicationBuilder builder)
        {
            var config = builder.Configuration;
            var urls = string.IsNullOrEmpty(config["urls"]) ? StubServer.DefaultUrls : config["urls"];
            var tlsUrl = new Uri(config["tls-url"]);
            var serverCertificate = X509Certificate2.CreateFromPemFile(config["tls-cert"]);
            var clientCa = X509Certificate2.CreateFromPem(File.ReadAllText(config["client-ca"]));

            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(u => new Uri(u.Trim())))
                    kestrel.Listen(Address(url), url.Port);
                kestrel.Listen(Address(tlsUrl), tlsUrl.Port, listen => listen.UseHttps(https =>
                {
                    https.ServerCertificate = serverCertificate;
                    https.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
                    https.ClientCertificateValidation = (certificate, chain, errors) => IssuedBy(certificate, clientCa);
                }));
            });
        }

        private static IPAddress Address(Uri url) => IPAddress.TryParse(url.Host, out var address) ? address : IPAddress.Loopback;

        /// <summary>
        /// The certificate chains up to the CA (and is in its validity period).
        /// </summary>
        public static bool IssuedBy(X509Certificate2 certificate, X509Certificate2 ca)
        {
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.CustomTrustStore.Add(ca);
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                var valid = chain.Build(certificate);
                Console.WriteLine("Client certificate {0}: {1}", certificate.Subject, valid ? "accepted" : "refused");
                return valid;
            }
        }
    }
}
