/*
 * Code-behind for a XAML-defined content view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentContentView : ContentView
    {
        public DocumentContentView ()
        {
            // Builds the elements declared in XAML; without it the view stays empty.
            InitializeComponent ();           
        }
    }
}
