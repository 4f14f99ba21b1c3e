/*
 * XAML-compiled plain ViewCell whose constructor builds its layout from the matching markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoItemsViewCell : ViewCell
    {
        public NoItemsViewCell()
        {
            InitializeComponent();
        }
    }
}
