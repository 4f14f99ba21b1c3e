/*
 * Checks and sets up connections to the web service. CheckConnection first sends an anonymous PING
 * to the given URL. If that fails, it tries a normalised form with an https scheme and the web
 * service path, then the same form with http. It writes each candidate into Settings.Url before
 * pinging it; the working URL stays on success, and the previous URL and certificate flag are
 * restored on failure. EstablishSecureConnection opens a signed tunnel through a gateway for a
 * known secure URL, verifies it with CheckConnection on the local port and saves the result into
 * Settings.Urls. Ping probes the host directly, then tries the same three candidates as CustomUrl.
 */
using Acr.UserDialogs;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.ViewModel;
using EUSignStandardCommon;
using EUSignStandardCommon.Model;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public static class ConnectionHelper
    {
        /// <summary>
        /// Shape of the PING reply; only the Result flag is read.
        /// </summary>
        private class PingResult
        {
            public bool Result { get; set; }
        }

        public static async Task<string> CheckConnection(string webServiceUrl, bool showLoading = false, ClientCertificate certificate = null)
        {
            if (string.IsNullOrEmpty(webServiceUrl))
            {
                LogHelper.WriteToLog(nameof(CheckConnection), "Url not set");
                return null;
            }

            if (!ApplicationBase.IsNetworkReachable)
            {
                LogHelper.WriteToLog(nameof(CheckConnection), "No active network connection (CrossConnectivity)");
                UserDialogs.Instance.Toast(Resources.NoNetworkConnection);
                return null;
            }

            var src = new CancellationTokenSource();
            var fullWebServiceUrl = webServiceUrl;
            // Every PING here allows up to five connection tries, is sent without authentication
            // and is bound to the token that the loading dialog's cancel button fires.
            var parameters = new ExecuteParameters { TryConnectCount = 5, IsAnonymous = true, CancellationToken = src.Token }; 
            IProgressDialog loading = null;
            if (showLoading)
            {
                loading = UserDialogs.Instance.Loading(Resources.CheckingServerConnection, () => {
                    src.Cancel();
                }, Environment.NewLine + Resources.Cancel, true);
            }

            var previousUrl = Settings.Url;
            bool previousUseCertificate = Settings.UseClientCertificate;
            if (certificate != null)
            {
                Settings.UseClientCertificate = true;
                parameters.Certificate = certificate;
            }

            bool isCorrect = false;
            Settings.Url = webServiceUrl;
            PingResult pingResult = new PingResult();

            // The short delay also observes the token. A cancel pressed right away therefore ends
            // the method with a cancellation exception before any PING is sent.
            await Task.Delay(TimeSpan.FromMilliseconds(250), src.Token);
            pingResult = await WebServiceHelper.Execute<PingResult>("PING", null, parameters).ConfigureAwait(false);
            if (pingResult != null && pingResult.Result)
            {
                LogHelper.WriteToLog(nameof(CheckConnection), "URL - " + webServiceUrl, "Success");
                isCorrect = true;
                fullWebServiceUrl = Settings.Url;
            }
            else
            {
                LogHelper.WriteToLog(nameof(CheckConnection), "URL - " + webServiceUrl, "Fail");

                var url = Settings.Url;
                var urlArray = url.Split('?');
                if (!urlArray[0].StartsWith("https://") && !urlArray[0].StartsWith("http://"))
                {
                    urlArray[0] = "https://" + urlArray[0];
                }
                if (!urlArray[0].EndsWith("/ws/webservice.asmx"))
                {
                    urlArray[0] += "/ws/webservice.asmx";
                }
                Settings.Url = string.Join("?", urlArray);
                pingResult = await WebServiceHelper.Execute<PingResult>("PING", null, parameters).ConfigureAwait(false);
                if (pingResult != null && pingResult.Result)
                {
                    LogHelper.WriteToLog(nameof(CheckConnection), "URL - " + Settings.Url, "Success");
                    isCorrect = true;
                    fullWebServiceUrl = Settings.Url;
                }
                else
                {
                    LogHelper.WriteToLog(nameof(CheckConnection), "URL - " + Settings.Url, "Fail");
                    Settings.Url = Settings.Url.Replace("https", "http");
                    pingResult = await WebServiceHelper.Execute<PingResult>("PING", null, parameters).ConfigureAwait(false);
                    if (pingResult != null && pingResult.Result)
                    {
                        LogHelper.WriteToLog(nameof(CheckConnection), "URL - " + Settings.Url, "Success");
                        isCorrect = true;
                        fullWebServiceUrl = Settings.Url;
                    }
                    else
                    {
                        LogHelper.WriteToLog(nameof(CheckConnection), "URL - " + Settings.Url, "Fail");
                    }
                }
            }
            if (showLoading)
                loading?.Hide();

            // The successful candidate is returned and stays in Settings.Url. On failure the URL
            // and the certificate flag are put back, so a failed check leaves settings as they
            // were before the call.
            if (isCorrect)
                return fullWebServiceUrl;
            else
            {
                Settings.Url = previousUrl;
                Settings.UseClientCertificate = previousUseCertificate;
                LogHelper.WriteToLog(nameof(CheckConnection), 
                    ApplicationBase.IsNetworkReachable
                    ? "Unable connect to server"
                    : "Cannot check connection");
                UserDialogs.Instance.Toast(ApplicationBase.IsNetworkReachable
                    ? Resources.UnableConnectToServer + " " + webServiceUrl
                    : Resources.CannotCheckConnection);
                return null;
            }
        }

        /// <summary>
        /// Uses the stored file key and certification centre. When a hardware key is configured,
        /// the user is only asked to reconnect it, and null is returned.
        /// </summary>
        public static async Task<string> EstablishSecureConnection(string url)
        {
            if (!EUSettings.UseHardwareKey)
            {
                return await EstablishSecureConnection(EUSettings.PrivateKeyName, EUSettings.CertificationCenter, url);
            }
            else
            {
                UserDialogs.Instance.Alert(Resources.ReconnectHardwareKeyAndSpecify);
                return null;
            }
        }

        public static async Task<string> EstablishSecureConnection(string keyName, KCC certificateCenter, string url)
        {
            var webServiceUrls = Settings.Urls;
            // Only URLs already listed in Settings.Urls and marked secure go on; unknown or
            // non-secure URLs yield null.
            var wsUrl = webServiceUrls.FirstOrDefault(u => u.FullWebServiceUrl == url);
            if (wsUrl != null && !wsUrl.IsSecure)
                return null;

            if (wsUrl == null)
                return null;

            // Any tunnel on the entry's previous local port is closed before a new one is opened
            // to the entry's gateway.
            SignatureManager.SecurityDisconnect(wsUrl.LocalPort);
            var connectionResult = await SignatureManager.SecurityConnect(keyName, certificateCenter, wsUrl.Title, wsUrl.GatewayAddress, wsUrl.GatewayPort);

            if (!connectionResult.Success)
            {
                UserDialogs.Instance.Alert(connectionResult.Error);
                return null;
            }

            // Only the port of the URL is replaced, using the local port reported by the new
            // connection.
            var builder = new UriBuilder(url)
            {
                Port = connectionResult.LocalPort,
            };
            var connectionUrl = await CheckConnection(builder.ToString());
            if (string.IsNullOrEmpty(connectionUrl))
                return null;

            // The entry's stored URL is overwritten with the checked one. The whole list is then
            // written back to Settings.Urls together with the new port, centre and key name.
            Settings.Url = wsUrl.FullWebServiceUrl = connectionUrl;
            wsUrl.LocalPort = connectionResult.LocalPort;
            wsUrl.CertificationCenter = certificateCenter;
            wsUrl.FileKeyName = keyName;
            Settings.Urls = webServiceUrls;
            return connectionUrl;
        }

        /// <summary>
        /// Returns WrongUrl for an empty URL or an unreachable host and NoNetworkConnection when
        /// offline. It returns Success as soon as a candidate answers the PING, and Failed when
        /// none does.
        /// </summary>
        public static async Task<PingStatus> Ping(string url)
        {
            if (string.IsNullOrEmpty(url))
                return PingStatus.WrongUrl;

            if (!ApplicationBase.IsNetworkReachable)
                return PingStatus.NoNetworkConnection;

            string ip = url.Split('?')[0];
            ip = ip.Replace("https://", string.Empty).Replace("http://", string.Empty).Split('/')[0];
            var ipArr = ip.Split(':');
            bool isReachable;
            if (ipArr.Length == 1)
            {
                isReachable = await CrossConnectivity.Current.IsRemoteReachable(ip, 80, 5000);
            }
            else
            {
                isReachable = await CrossConnectivity.Current.IsRemoteReachable(ipArr[0], int.Parse(ipArr[1]), 5000);
            }
            if (!isReachable)
                return PingStatus.WrongUrl;

            PingResult pingResult = new PingResult();
            // Each PING is run through AsyncHelpers.RunSync with the candidate passed as
            // CustomUrl, so Settings.Url is never touched here.
            AsyncHelpers.RunSync(async () => pingResult = await WebServiceHelper.Execute<PingResult>("PING", null, new ExecuteParameters { IsAnonymous = true, CustomUrl = url }));
            if (pingResult != null && pingResult.Result)
                return PingStatus.Success;

            var urlArray = url.Split('?');
            if (!urlArray[0].StartsWith("https://") && !urlArray[0].StartsWith("http://"))
            {
                urlArray[0] = "https://" + urlArray[0];
            }
            if (!urlArray[0].EndsWith("/ws/webservice.asmx"))
            {
                urlArray[0] += "/ws/webservice.asmx";
            }
            url = string.Join("?", urlArray);
            AsyncHelpers.RunSync(async () => pingResult = await WebServiceHelper.Execute<PingResult>("PING", null, new ExecuteParameters { IsAnonymous = true, CustomUrl = url }));
            if (pingResult != null && pingResult.Result)
                return PingStatus.Success;

            // Same http fallback as in CheckConnection, applied to this method's local copy of the
            // normalised URL.
            url = url.Replace("https", "http");
            AsyncHelpers.RunSync(async () => pingResult = await WebServiceHelper.Execute<PingResult>("PING", null, new ExecuteParameters { IsAnonymous = true, CustomUrl = url }));
            if (pingResult != null && pingResult.Result)
                return PingStatus.Success;

            return PingStatus.Failed;
        }
    }
}
