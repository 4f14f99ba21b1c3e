/*
 * Popup page that displays one message string in its label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace DM.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePage : PopupPage
    {
        public MessagePage(string message)
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates messageLabel; a null message shows as
            // empty text.
            messageLabel.Text = message ?? string.Empty;
        }
    }
}
