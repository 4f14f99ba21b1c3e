/*
 * Button with white text and a background parsed from ApplicationBase.Current's confirm hex
 * string, with a 40-unit height request on Android.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class GreenButton : Button
    {
        public GreenButton()
        {
            TextColor = Color.White;
            BackgroundColor = Color.FromHex(ApplicationBase.Current.ConfirmHexColorHex);
            if (Device.RuntimePlatform == Device.Android)
                HeightRequest = 40;
        }
    }
}
