/*
 * Shows extra details for one item: the constructor copies its arguments into the view model, and
 * on load the page restacks the title for phones and then awaits the attachment load.
 */
using DM.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalInfoPage : AdditionalInfoPageXaml
    {
        public AdditionalInfoPage(string arso, string keyValue, string kidCopy, string caption, bool hasDate, string date)
        {
            InitializeComponent();
            ViewModel.Arso = arso;
            ViewModel.KeyValue = keyValue;
            ViewModel.KidCopy = kidCopy;
            ViewModel.Caption = caption;
            ViewModel.HasDate = hasDate;
            ViewModel.Date = date;
        }

        /// <summary>
        /// This runs after the constructor, so ViewModel.HasDate is already set when initTitlePhone
        /// reads it.
        /// </summary>
        protected async override void OnLoaded()
        {
            base.OnLoaded();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                initTitlePhone();
            }
            await ViewModel.LoadAttachment();
        }

        /// <summary>
        /// Turns the title grid into one star-width column, with the name in row 0 and, only when
        /// HasDate is true, the date grid in an auto-height row 1.
        /// </summary>
        private void initTitlePhone()
        {
            titleGrid.RowDefinitions.Clear();
            titleGrid.ColumnDefinitions.Clear();
            titleGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            // Both children are removed first so each is added back only once, in its new cell.
            titleGrid.Children.Remove(nameTitle);
            titleGrid.Children.Remove(dateTitleGrid);
            titleGrid.Children.Add(nameTitle, 0, 0);
            if (ViewModel.HasDate)
            {
                titleGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                titleGrid.Children.Add(dateTitleGrid, 0, 1);
            }
        }

        void onBackClicked(object sender, System.EventArgs e)
        {
            // Pops the top modal page off the navigation stack.
            Navigation.PopModalAsync();
        }
    }
}
