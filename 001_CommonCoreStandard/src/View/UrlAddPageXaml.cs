/*
 * Declares a page type that takes all its behavior from its generic base, typed with the web
 * service URL view model.
 */
namespace Common.CoreStandard.View
{
    public class UrlAddPageXaml : ViewModel.BaseContentPage<ViewModel.UrlSettingsViewModel.WebServiceURLViewModel>
    {
        /// <summary>
        /// Only chains to the base constructor and adds no setup of its own.
        /// </summary>
        public UrlAddPageXaml() : base()
        {
        }
    }
}
