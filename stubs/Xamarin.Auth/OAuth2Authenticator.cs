// Stand-in for the Xamarin.Auth package (not served here): an OAuth2 sign-in with a service; the service's page is the console.
using System;
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class OAuth2Authenticator
    {
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            ClientId = clientId;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
        }

        public string ClientId { get; }
        public string Scope { get; }
        public Uri AuthorizeUrl { get; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        internal void OnCompleted(Account account)
        {
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        /// <summary>
        /// False when the user cancelled the sign-in.
        /// </summary>
        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }

    public class Account
    {
        public Account(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }
}
