using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	/// <summary>
	/// A filled box with rounded corners (the background of BadgeView).
	/// </summary>
	public class CircleCorner : BoxView
	{
	}
}
