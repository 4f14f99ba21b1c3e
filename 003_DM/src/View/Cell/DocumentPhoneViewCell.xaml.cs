/*
 * List cell whose content is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentPhoneViewCell : ViewCell
	{
		public DocumentPhoneViewCell()
		{
			// Builds the cell's controls from the XAML.
			InitializeComponent();
		}
	}
}
