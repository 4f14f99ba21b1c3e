/*
 * A Xamarin.Forms ViewCell whose layout is declared in XAML and built on construction.
 */
using Xamarin.Forms;
using Common;
using Common.CoreStandard;

namespace DM.View.Cell
{
	public partial class DocumentViewCell : ViewCell
    {
        public DocumentViewCell()
        {
            InitializeComponent();
        }
    }
}
