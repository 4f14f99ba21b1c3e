/*
 * Backs a StackLayout whose content is declared in XAML that is compiled ahead of time.
 */
using DM.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusView : StackLayout
    {
        public StatusView()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }
    }
}
