/*
 * A content page whose generic base is typed to MenuPageViewModel; it adds only an empty
 * constructor.
 */
using Xamarin.Forms;
using DM.ViewModel;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Essentials;

namespace DM.View
{
    public class MenuPageXaml : Common.CoreStandard.ViewModel.BaseContentPage<MenuPageViewModel>
    {
        /// <summary>
        /// The parameterless base constructor runs implicitly before this empty body.
        /// </summary>
        public MenuPageXaml()
        {
        }
    }
}
