/*
 * Gives the login page a base class typed to the authentication view model, adding no behaviour of
 * its own.
 */
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace Common.CoreStandard.View
{
    public class LoginPageXaml : BaseContentPage<AuthenticationViewModel>
    {
        /// <summary>
        /// The caller supplies the view model, and it is passed unchanged to the base page.
        /// </summary>
        public LoginPageXaml(AuthenticationViewModel viewModel) : base(viewModel)
        {

        }
    }
}
