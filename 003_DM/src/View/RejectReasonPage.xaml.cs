/*
 * Shows a popup that collects a free-text reason and, once the popup has closed, passes that
 * reason to a command supplied by the caller.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace DM.View
{
    public partial class RejectReasonPage : PopupPage
    {
        private readonly ICommand _rejectCommand;

        private string _emptyError;

        public RejectReasonPage(ICommand rejectCommand, string title, string okButtonLabel, string emptyError)
        {
            InitializeComponent();

            titleLabel.Text = title;
            rejectButton.Text = okButtonLabel;

            _emptyError = emptyError;
            _rejectCommand = rejectCommand;
        }

        async void onRejectClicked(object sender, EventArgs e)
        {
            var reason = reasonEditor.Text;

            // A null or empty reason keeps the popup open and shows the caller's error text as a
            // toast; whitespace-only text still passes.
            if (string.IsNullOrEmpty(reason))
            {
                UserDialogs.Instance.Toast(_emptyError);
            }
            else
            {
                // The popup is closed first and 200 ms pass before the reason reaches the command;
                // a null command is skipped.
                await Navigation.PopPopupAsync(true);

                await Task.Delay(200);

                _rejectCommand?.Execute(reason);
            }
        }
    }
}
