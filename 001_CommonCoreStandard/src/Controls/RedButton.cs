/*
 * Button with white text, a fixed hex background colour and, on Android only, a 40-unit height
 * request.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class RedButton : Button
    {
        public RedButton()
        {
            TextColor = Color.White;
            BackgroundColor = Color.FromHex("#D06577");
            if (Device.RuntimePlatform == Device.Android)
                HeightRequest = 40;
        }
    }
}
