/*
 * XAML-compiled list cell deriving from NonHighlightViewCell; its constructor builds the layout
 * defined in markup.
 */
using DM.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemCell : NonHighlightViewCell
    {
        public MenuItemCell()
        {
            InitializeComponent();
        }
    }
}
