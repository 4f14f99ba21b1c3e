/*
 * Compiles the mobile ID page's XAML and derives it from a non-generic class bound to its view
 * model type.
 */
using Common.CoreStandard.ViewModel;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileIDPage : MobileIDPageXaml
    {
        public MobileIDPage()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Closes the generic base page over the mobile ID view model so the partial page can inherit
    /// from it.
    /// </summary>
    public class MobileIDPageXaml : BaseContentPage<MobileIDPageViewModel>
    {
    }
}
