// Stand-in for the Rg.Plugins.Popup package (not served here): a popup page is a ContentPage shown modally.
using System;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public event EventHandler BackgroundClicked;

        /// <summary>
        /// A tap outside the popup: the console host calls this.
        /// </summary>
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
