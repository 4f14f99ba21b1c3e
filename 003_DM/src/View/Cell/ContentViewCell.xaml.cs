/*
 * A list cell whose layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentViewCell : ViewCell
    {
        public ContentViewCell()
        {
            // Builds that XAML layout; without it the cell stays empty.
            InitializeComponent();
        }
    }
}
