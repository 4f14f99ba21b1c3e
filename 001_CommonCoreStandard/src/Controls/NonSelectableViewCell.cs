/*
 * ViewCell subclass adding no members; its constructor does nothing.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class NonSelectableViewCell : ViewCell
	{
		public NonSelectableViewCell()
		{
		}
	}
}
