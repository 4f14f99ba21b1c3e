/*
 * Code-behind for a XAML content view that only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterDivider : ContentView
    {
        public FooterDivider()
        {
            InitializeComponent();
        }
	}
}
