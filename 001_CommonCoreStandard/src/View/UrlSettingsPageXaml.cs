/*
 * Page class typed to UrlSettingsViewModel; the second constructor passes a supplied view model to
 * the base.
 */
using Common.CoreStandard.Controls;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace Common.CoreStandard.View
{
	public class UrlSettingsPageXaml : BaseContentPage<UrlSettingsViewModel>
	{
		public UrlSettingsPageXaml()
		{
		}

		public UrlSettingsPageXaml(UrlSettingsViewModel viewModel) : base(viewModel)
		{
		}
	}
}
