// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): the scanner page; this host has no camera, so the code in front of it is typed on the console.
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            if (customOverlay != null)
            {
                Content = customOverlay;
            }
        }

        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// True while the page reads codes; it starts when the page appears.
        /// </summary>
        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            scan();
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// Each typed code is one read of the camera; reading stops when a handler sets
        /// IsScanning to false, or on an empty answer (the page stays until the user goes back).
        /// </summary>
        private async void scan()
        {
            while (IsScanning)
            {
                var text = await UserDialogs.Ask("[scanner] Code in front of the camera (empty = stop):");
                if (string.IsNullOrWhiteSpace(text) || !IsScanning)
                {
                    IsScanning = false;
                    return;
                }
                OnScanResult?.Invoke(new Result(text.Trim()));
                await Task.Yield();
            }
        }
    }
}
