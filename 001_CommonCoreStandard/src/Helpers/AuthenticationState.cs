/*
 * Holds one process-wide OAuth2 authenticator in a static field for shared access.
 */
using Xamarin.Auth;

namespace Common.CoreStandard.Helpers
{
    public class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
