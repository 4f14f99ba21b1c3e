/*
 * Shows an error: ErrorPage loads its XAML, then puts the message it is given into its view
 * model's ErrorMessage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{
	public class ErrorPageXaml : ViewModel.BaseContentPage<ViewModel.ErrorViewModel>
	{
		public ErrorPageXaml() { }
	}

	public partial class ErrorPage : ErrorPageXaml
	{
		public ErrorPage(string errorMessage)
		{
			InitializeComponent();
			ViewModel.ErrorMessage = errorMessage;
		}
	}
}
