/*
 * Shows an alternate login page and passes the SMS choice into its view model, which handles
 * sending and checking a temporary password. While the page is visible, a temporary-password
 * authentication message pops the page, announces completion and opens the main page.
 */
using Common.CoreStandard.Properties;
using Common.CoreStandard.ViewModel;
using System;
using Xamarin.Forms;
#pragma warning disable XF0003 //Skip for now

namespace Common.CoreStandard.View
{
    public partial class AltLoginPage : AltLoginPageXaml
    {

        public AltLoginPage(bool isSms)
        {
            InitializeComponent();
            ViewModel.IsSms = isSms;

            // Read after IsSms is set, so the title reflects the chosen mode.
            this.Title = ViewModel.Title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unsubscribe in OnDisappearing, so the message is only handled while
            // this page is shown.
            MessagingCenter.Subscribe<ApplicationBase>(
                this,
                "AuthenticatedByTempPass", (page) =>
                {
                    Navigation.PopAsync();
                    MessagingCenter.Send(ApplicationBase.Current, "AuthenticationComplete");
                    ApplicationBase.Current.GotoMainPage();
                });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            MessagingCenter.Unsubscribe<ApplicationBase>(
                this,
                "AuthenticatedByTempPass");
        }

        void OnIdCompleted(object sender, EventArgs e)
        {
            ViewModel.SendTempPass();
        }

        void OnPasswordCompleted(object sender, EventArgs e)
        {
            ViewModel.CheckTempPass();
        }
    }

    /// <summary>
    /// Ties the generic base page to AltLoginViewModel, which gives the page its typed ViewModel.
    /// </summary>
    public class AltLoginPageXaml : BaseContentPage<AltLoginViewModel>
    {

    }
}
