/*
 * Extends the ZXing Forms scanner page with a string set, ScannedQr, which starts empty, and
 * passes options and overlay unchanged to the base page.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Common.CoreStandard
{
    public class CustomZXingScannerPage : ZXingScannerPage
    {
        public HashSet<string> ScannedQr { get; set; }

        public CustomZXingScannerPage(MobileBarcodeScanningOptions options = null, Xamarin.Forms.View customOverlay = null) : base(options, customOverlay)
        {
            ScannedQr = new HashSet<string>();
        }
    }
}
