// Stand-in for the Xamarin.Auth package (not served here): shows the service's sign-in, here a question on the console.
using System;
using System.Collections.Generic;
using Acr.UserDialogs;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        /// <summary>
        /// Asks which account of the service signs in; an empty answer cancels. The service then
        /// issues a new access token for that account.
        /// </summary>
        public async void Login(OAuth2Authenticator authenticator)
        {
            UserDialogs.Print($"[sign-in] {authenticator.AuthorizeUrl} (client {authenticator.ClientId}, scope {authenticator.Scope})");
            var email = (await UserDialogs.Ask("[sign-in] Account (e-mail) to sign in with (empty = cancel):"))?.Trim();
            if (string.IsNullOrEmpty(email))
            {
                authenticator.OnCompleted(null);
                return;
            }
            authenticator.OnCompleted(new Account(new Dictionary<string, string>
            {
                { "email", email },
                { "access_token", Guid.NewGuid().ToString("N") },
                { "token_type", "Bearer" }
            }));
        }
    }
}
