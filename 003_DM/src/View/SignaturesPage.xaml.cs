/*
 * Shows signatures for one attachment in a popup page, binding a SignaturesViewModel built from
 * the attachment's id and file path, and reloading the signatures through that view model whenever
 * the page appears or the refresh handler fires.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DM.ViewModel;

namespace DM.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturesPage : PopupPage
    {
        public SignaturesViewModel ViewModel;

        public SignaturesPage(long attachmentId, string attachmentFilePath)
        {
            InitializeComponent();

            ViewModel = new SignaturesViewModel(attachmentId, attachmentFilePath);
            // Bindings resolve against the view model set here.
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            RefreshSignatures();
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            RefreshSignatures();
        }

        /// <summary>
        /// Async void, so callers cannot await completion.
        /// </summary>
        public async void RefreshSignatures()
        {
            await ViewModel.RefreshSignatures();
        }
    }
}
