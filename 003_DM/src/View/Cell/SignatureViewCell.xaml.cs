/*
 * A list cell showing a signature; tapping its image re-runs verification on the bound
 * SignatureViewModel.
 */
using System;
using DM.ViewModel;
using Xamarin.Forms;

namespace DM.View.Cell
{
    public partial class SignatureViewCell : ViewCell
    {
        public SignatureViewCell()
        {
            InitializeComponent();
        }

        async void onRefreshStatusTapped(object sender, EventArgs e)
        {
            var element = (sender as Image).BindingContext as SignatureViewModel;
            // Skips verification when there is no SignatureViewModel bound or its status is
            // already "+".
            if (element != null && element.VerificationStatus != "+")
            {
                await element.Verify();
            }
        }
    }
}
