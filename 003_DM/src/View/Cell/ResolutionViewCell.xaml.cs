/*
 * Cell whose Switch toggle handler calls ChangeResponsible on the ResolutionViewModel bound to
 * that switch.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DM.ViewModel;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResolutionViewCell : ViewCell
    {
        private bool _autoToggle;

        public ResolutionViewCell()
        {
            InitializeComponent();
        }

        private void onToggled(object sender, ToggledEventArgs e)
        {
            // The cast yields null when the switch's binding context is not a ResolutionViewModel,
            // and the check below then ignores the toggle.
            var vm = (sender as Switch).BindingContext as ResolutionViewModel;
            if (vm != null)
            {
                vm.ChangeResponsible();
            }
        }
    }
}
