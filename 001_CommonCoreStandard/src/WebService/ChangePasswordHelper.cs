/*
 * Changes the user's password on the server and, if asked, re-saves the stored credentials.
 * ChangePasssword checks its input and the connection, then awaits changePassword through
 * WebServiceHelper.GetSafe. changePassword gets raw JSON from changePassWithReconnect, which posts
 * up to three times, then deserializes it and shows a toast on failure. All three methods read the
 * login, ticket, URL and culture from the shared Settings. A null result means the flow stopped
 * early; a result with Success false carries the server's reason.
 */
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Common.CoreStandard.WebService
{
    public static class ChangePasswordHelper
    {
        public static async Task<ChangePasswordInfo> ChangePasssword(string oldPassword, string newPassword, bool remember)
        {
            // If either password is empty, the method returns null before any network call.
            if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword))
            {
                return null;
            }

            // An empty result is treated as no connection; the returned URL is only tested, since
            // the request itself is built from Settings.Url.
            var stringServerUrl = await ConnectionHelper.CheckConnection(Settings.Url);
            if (string.IsNullOrEmpty(stringServerUrl))
            {
                return null;
            }

            var changePassResponse = await WebServiceHelper.GetSafe<ChangePasswordInfo>(changePassword(oldPassword, newPassword));
            if (changePassResponse == null)
            {
                return null;
            }

            // A failed change is returned as is, so the stored credentials keep the old password.
            if (!changePassResponse.Success)
            {
                return changePassResponse;
            }

            if (remember)
            {
                // The saved entry for this login and server is deleted first, then replaced by an
                // Account with the login upper-cased and the new password.
                Settings.Utility.Delete(Settings.UserLogin, Settings.ServerId);
                Account account = new Account { Login = Settings.UserLogin.ToUpper(), Password = newPassword, ServerUrl = Settings.ServerId };
                Settings.Utility.Save(account);
            }

            return changePassResponse;
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>System.Threading.Tasks.Task&lt;Common.CoreStandard.ChangePasswordInfo&gt;.</returns>
        private static async Task<ChangePasswordInfo> changePassword(string oldPassword, string newPassword)
        {
            var jsonResult = await WebServiceHelper.GetSafe<string>(changePassWithReconnect(oldPassword, newPassword));
            // When every try fails, the loop returns an empty string, which Newtonsoft
            // deserializes to null, so the generic toast below is shown.
            ChangePasswordInfo changePassInfo = JsonConvert.DeserializeObject<ChangePasswordInfo>(jsonResult);

            if (changePassInfo == null)
            {
                UserDialogs.Instance.Toast(Resources.CannotChangePassword);
            }
            else if (!changePassInfo.Success)
            {
                // Shows the server's FailReason if one is present, otherwise the generic message.
                UserDialogs.Instance.Toast(!string.IsNullOrEmpty(changePassInfo.FailReason) ? changePassInfo.FailReason : Resources.CannotChangePassword);
            }

            return changePassInfo;
        }

        /// <summary>
        /// Changes the pass with reconnect.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="trys">The trys.</param>
        private static async Task<string> changePassWithReconnect(string oldPassword, string newPassword, int trys = 0)
        {
            // Runs up to three attempts counted from trys; a caller passing 3 or more skips the
            // loop and gets an empty string.
            while (trys < 3)
            {
                var success = true;
                string responseStr = null;
                try
                {
                    var charDate = new { login = Settings.UserLogin, oldpwd = oldPassword, newpwd = newPassword, ticket = Settings.Ticket };

                    string[] urlParts = Settings.Url.Split('?');
                    // Moves any query in Settings.Url after the new path and appends an empty
                    // pureJson: base?a=1 becomes base/ChangePassword?a=1&pureJson=, and base alone
                    // becomes base/ChangePassword?&pureJson=.
                    Uri uri = new Uri(urlParts[0] + "/ChangePassword?" + (urlParts.Length > 1 ? urlParts[1] : string.Empty) + "&pureJson=");
                    using (HttpClient httpClient = HttpClientHelper.GetHttpClient())
                    {
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        string content = JsonConvert.SerializeObject(charDate);
                        var request = new HttpRequestMessage(HttpMethod.Post, uri) { Headers = { AcceptLanguage = { new StringWithQualityHeaderValue(Settings.Culture) } }, Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json") };

                        HttpResponseMessage response = await httpClient.SendAsync(request);
                        // The body is read whatever the HTTP status.
                        responseStr = await response.Content.ReadAsStringAsync();
                    }
                }

                catch (Exception ex)
                {
                    // Any exception shows a connection toast and is tracked, then the loop tries
                    // again.
                    success = false;
                    UserDialogs.Instance.Toast(Resources.CannotConnectToServer);
                    ApplicationBase.TrackException(ex);
                }

                // An empty body also counts as a failed attempt.
                if (success && string.IsNullOrEmpty(responseStr))
                    success = false;

                if (success)
                    return responseStr;

                trys++;
                responseStr = null;
            }

            // After three failed attempts, the method returns an empty string rather than null.
            return string.Empty;
        }
    }
}
