/*
 * Modal page where the user changes their password: the view model's AttemptToChangePass runs
 * behind a loading indicator, and on success the forced-change flag is cleared, the modal closed
 * and a toast shown. When opened as a forced change, success also moves to the main page, while
 * cancelling or pressing back logs out instead of just closing.
 */
using System;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using Common.CoreStandard.WebService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace Common.CoreStandard.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ChangePasswordPageXaml
    {
        /// <summary>
        /// Set only by the forcing constructor; it switches cancel to logout and success to the
        /// main page.
        /// </summary>
        private bool _needChange;

		public ChangePasswordPage() 
        {
            InitializeComponent();
	        Title = Properties.Resources.ChangePassword;
            var cancelButton = new ToolbarItem {Text = Properties.Resources.Cancel};
	        cancelButton.Clicked += onCancelClicked;
            ToolbarItems.Add(cancelButton);
		}

        public ChangePasswordPage(bool needForceChange) : this()
        {
            _needChange = needForceChange;
        }

        async void onChangePasswordClicked(object sender, EventArgs e)
        {
            if (await ViewModel.AttemptToChangePass().ExecuteWithLoading(Properties.Resources.ChangingPassword))
            {
                Settings.NeedChangePassword = false;
                await Navigation.PopModalAsync();
                if (_needChange)
                {
                    ApplicationBase.Current.GotoMainPage();
                }
                ApplicationBase.Current.ShowToast(Properties.Resources.PasswordChanged, ToastPosition.Bottom);
            }
        }
        void onCancelClicked(object sender, EventArgs e)
        {
	        cancel();
        }

        protected override bool OnBackButtonPressed()
        {
	        cancel();
	        // Returning true stops the default back navigation, so cancel() alone decides what
	        // happens.
	        return true;
        }

	    private void cancel()
	    {
		    if (_needChange)
		    {
			    Logout();
		    }
		    else
		    {
			    Navigation.PopModalAsync();
		    }
	    }

	    protected void Logout()
	    {
		    LoginHelper.Logout();
		    // If modals remain stacked on the main page, pop them; otherwise restart registration.
		    if (ApplicationBase.Current.MainPage.Navigation.ModalStack.Any())
		    {
			    ApplicationBase.Current.MainPage.Navigation.SmartPopModal(true);
		    }
		    else
		    {
			    ApplicationBase.Current.StartRegistrationFlow();
		    }
	    }
    }
}
