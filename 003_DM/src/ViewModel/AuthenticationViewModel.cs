using Common.CoreStandard;

namespace DM.ViewModel
{
    public class AuthenticationViewModel : Common.CoreStandard.ViewModel.AuthenticationViewModel
    {
        public AuthenticationViewModel()
        {
            // Reads the app's MainColor resource at construction; a missing key throws.
            AuthButtonColor = (Xamarin.Forms.Color)ApplicationBase.Current.Resources["MainColor"];
        }
    }
}
