// Stand-in for the Rg.Plugins.Popup package (not served here): popups go on the modal stack of the page's navigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        private readonly INavigation _navigation;

        public PopupNavigation(INavigation navigation)
        {
            _navigation = navigation;
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return _navigation.PushModalAsync(page, animate);
        }

        public Task PopAsync(bool animate = true)
        {
            return _navigation.PopModalAsync(animate);
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return new PopupNavigation(navigation).PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return new PopupNavigation(navigation).PopAsync(animate);
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Called by the Android head with its activity and bundle; popups need no set-up on this
        /// host.
        /// </summary>
        public static void Init(object context, object bundle)
        {
        }
    }
}
