/*
 * Declares a page whose base class is parameterized by
 * UrlSettingsViewModel.WebServiceURLViewModel, with an empty and a view-model-taking constructor.
 */
using Common.CoreStandard.ViewModel;

namespace Common.CoreStandard.View
{
    public class UrlEditPageXaml : BaseContentPage<UrlSettingsViewModel.WebServiceURLViewModel>
    {
        public UrlEditPageXaml()
        {
        }

        /// <summary>
        /// Forwards the given view model unchanged to the base constructor.
        /// </summary>
        public UrlEditPageXaml(UrlSettingsViewModel.WebServiceURLViewModel viewModel) : base(viewModel)
        {
        }
    }
}
