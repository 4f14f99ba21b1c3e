/*
 * Frame with zero padding; on iOS it also drops the shadow and makes its border and background
 * transparent.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class CardView : Frame
    {
        public CardView()
        {
            Padding = 0;
            if (Device.RuntimePlatform != Device.iOS)
                return;
            HasShadow = false;
            BorderColor = Color.Transparent;
            BackgroundColor = Color.Transparent;
        }
    }
}
