/*
 * Shows a given HTML string as the view model's web view source on a modal page, which closes
 * itself when back is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DM.ViewModel;

using Common.CoreStandard.ViewModel;
using Acr.UserDialogs;

namespace DM.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HtmlDescriptionPage : HtmlDescriptionPageXaml
	{
		public HtmlDescriptionPage (string html)
		{
			InitializeComponent ();

            ViewModel.HtmlDescriptionSource = new HtmlWebViewSource()
            {
                Html = html
            };
		}

        private void onBackClicked(object sender, EventArgs e)
        {
            // This pops the modal stack, so the page must have been opened with PushModalAsync.
            Navigation.PopModalAsync();
        }
    }

    /// <summary>
    /// This closes the generic base over the view model type, which gives the XAML a plain base
    /// class.
    /// </summary>
    public class HtmlDescriptionPageXaml : BaseContentPage<HtmlDescriptionPageViewModel>
    {

    }
}
