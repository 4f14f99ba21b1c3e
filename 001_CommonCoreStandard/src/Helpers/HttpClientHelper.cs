/*
 * Builds a new HttpClient for each call, choosing between the native handler, a platform-provided
 * handler and the default handler. Callers own the returned client and dispose it, as the other
 * helpers do with using blocks.
 */
using System;
using System.Net.Http;
using Common.CoreStandard.Interfaces;
using ModernHttpClient;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public class HttpClientHelper
    {
        public static HttpClient GetHttpClient(bool longRequest = false, Common.CoreStandard.Model.ClientCertificate certificate = null)
        {
            // Long requests get 600 seconds, others 100.
            var timeout = longRequest ? 600 : 100;
            return getHttpClient(timeout, certificate);
        }

        private static HttpClient getHttpClient(int timeout, Common.CoreStandard.Model.ClientCertificate certificate)
        {
            HttpClient httpClient;
            // The native handler is used whenever a client certificate is required, even when
            // UseNativeHttpClient is off.
            if (ApplicationBase.Current.UseNativeHttpClient || Settings.UseClientCertificate)
            {
                var tlsConfig = new TLSConfig();
                if (Settings.UseClientCertificate)
                {
                    // If the caller passes no certificate, one is looked up for the service
                    // address in Settings.Url; if that also finds none, the client is built
                    // without a client certificate.
                    if (certificate == null)
                    {
                        var certificateProvider = DependencyService.Get<IClientCertificateStorage>();
                        certificate = certificateProvider.FindCertificateForService(Settings.Url);
                    }
                    if (certificate != null)
                    {
                        tlsConfig.ClientCertificate = new ModernHttpClient.ClientCertificate
                        {
                            RawData = certificate.RawData,
                            Passphrase = certificate.PassPhrase
                        };
                    }
                }
                tlsConfig.DangerousAcceptAnyServerCertificateValidator = false;
                httpClient = new HttpClient(new NativeMessageHandler(false, tlsConfig)
                {
                    Timeout = TimeSpan.FromSeconds(timeout)
                });
            }
            else
            {
                // When no handler provider is registered, a plain HttpClient with the same timeout
                // is used.
                IHttpClientHandlerProvider httpHandlerProvider = DependencyService.Get<IHttpClientHandlerProvider>();

                if (httpHandlerProvider == null)
                {
                    httpClient = new HttpClient()
                    {
                        Timeout = TimeSpan.FromSeconds(timeout)
                    };
                }
                else
                {
                    // The timeout is set on both the provided handler and the client itself.
                    httpClient = new HttpClient(httpHandlerProvider.CreateHandler(timeout))
                    {
                        Timeout = TimeSpan.FromSeconds(timeout)
                    };
                }
            }
            return httpClient;
        }
    }
}
