/*
 * Closes BaseTabbedPage over AuthenticationViewModel as a concrete, parameterless page type.
 */
using Common.CoreStandard.ViewModel;

namespace Common.CoreStandard.View
{
    public class AuthenticationPageXaml : BaseTabbedPage<AuthenticationViewModel>
    {
        public AuthenticationPageXaml()
        {
        }
    }
}
