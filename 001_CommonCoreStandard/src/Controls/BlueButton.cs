/*
 * Button with white text on a #6577D0 background and a height request of 60 on Android only.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class BlueButton: Button
	{
		public BlueButton()
		{
			this.TextColor = Color.White;
			this.BackgroundColor = Color.FromHex("#6577D0");
			if (Device.RuntimePlatform == Device.Android)
				this.HeightRequest = 60;
		}
	}
}
