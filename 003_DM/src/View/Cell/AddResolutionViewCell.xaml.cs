/*
 * Code-behind for a Xamarin.Forms ViewCell whose layout is built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddResolutionViewCell : ViewCell
	{
		public AddResolutionViewCell()
		{
			InitializeComponent();
		}
	}
}
