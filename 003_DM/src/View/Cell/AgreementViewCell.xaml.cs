/*
 * A XAML-built list cell whose root view keeps just one tap recognizer, with no handler attached.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementViewCell : Xamarin.Forms.ViewCell
    {
        public AgreementViewCell ()
		{
            InitializeComponent();
            // Must follow InitializeComponent, which assigns View and any recognizers declared in
            // the XAML.
            this.View.GestureRecognizers.Clear();
            this.View.GestureRecognizers.Add(new TapGestureRecognizer());
        }

        protected override void OnAppearing()
        {
        }
  
    }
}
