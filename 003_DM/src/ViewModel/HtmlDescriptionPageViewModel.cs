/*
 * Holds the HTML source shown in a web view and notifies bindings whenever that source is
 * replaced.
 */
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class HtmlDescriptionPageViewModel : BaseViewModel
    {
        private HtmlWebViewSource _htmlDescriptionSource;

        public HtmlWebViewSource HtmlDescriptionSource
        {
            get => _htmlDescriptionSource;
            set => SetPropertyChanged(ref _htmlDescriptionSource, value);
        }
    }
}
