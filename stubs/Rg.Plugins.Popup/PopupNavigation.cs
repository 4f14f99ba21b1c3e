// Stand-in for the Rg.Plugins.Popup package (not served here): popups go on a stack of their own that covers
// every page (as on the device they cover the whole window); a popup belongs to the application's main page and
// navigates with its navigation, so the modal stack it sees is the application's, without the popups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            var main = Application.Current.MainPage;
            page.Parent = main;
            ((Xamarin.Forms.Internals.NavigationProxy)page.Navigation).Inner = main.Navigation;
            _stack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = _stack.LastOrDefault();
            if (page == null)
            {
                throw new IndexOutOfRangeException("No Page in PopupStack");
            }
            _stack.Remove(page);
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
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
