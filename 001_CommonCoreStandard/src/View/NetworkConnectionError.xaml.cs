/*
 * Shows a network connection error page and sets its view model's message to the long
 * connection-error resource text while the page is being constructed.
 */
using Common.CoreStandard.Model;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms.Xaml;
using static Common.CoreStandard.Properties.Resources;

namespace Common.CoreStandard.View
{
    public partial class NetworkConnectionError : NetworkConnectionErrorXaml
    {
        public NetworkConnectionError()
        {
            InitializeComponent();

            // Set after InitializeComponent so the message is assigned once the page's components
            // exist.
            ViewModel.ErrorMessage = ConnectionErrorLongText;
        }
    }

    public class NetworkConnectionErrorXaml : BaseContentPage<ErrorViewModel>
    {
    }
}
