/*
 * Fills the shared welcome screen from the app's resource strings and uses the application's main
 * color for the sign-in button; the base constructor runs first.
 */
namespace DM.ViewModel
{
    class WelcomeViewModel : Common.CoreStandard.ViewModel.WelcomeViewModel
    {
        public WelcomeViewModel() : base()
        {
            Title = Properties.Resources.Welcome;
            FirstLabelText = Properties.Resources.AppDescription;
            SecondLabelText = Properties.Resources.PleaseLogIn;
            AuthButtonText = Properties.Resources.EnterCaps;
            AuthButtonColor = Common.CoreStandard.ApplicationBase.Current.MainAppColor;
        }
    }
}
