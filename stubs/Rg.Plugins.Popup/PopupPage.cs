// Stand-in for the Rg.Plugins.Popup package (not served here): a popup page is a ContentPage shown modally.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public event EventHandler BackgroundClicked;

        /// <summary>
        /// A tap outside the popup: the console host calls this. The popup is told, then it closes (FilterPage
        /// saves its choice on BackgroundClicked as the popup goes).
        /// </summary>
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (Services.PopupNavigation.Instance.PopupStack.LastOrDefault() == this)
            {
                Services.PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
