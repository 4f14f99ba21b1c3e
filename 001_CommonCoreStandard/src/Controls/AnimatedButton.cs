/*
 * Button that briefly scales to 1.2 and back, 100 ms each way, every time it is clicked.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class AnimatedButton : Button
	{
		public AnimatedButton()
		{
			this.Clicked += async (sender, e) =>
			{
				var btn = (AnimatedButton)sender;
				await btn.ScaleTo(1.2, 100);
				await btn.ScaleTo(1, 100);
			};
		}
	}
}
