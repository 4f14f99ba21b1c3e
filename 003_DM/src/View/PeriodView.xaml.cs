/*
 * Stack layout holding two XAML-defined date controls for a from/to range, optionally preset
 * through the two-argument constructor.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodView : StackLayout
    {
        public PeriodView()
        {
            InitializeComponent();
            // Clearing first leaves exactly one tap recognizer, dropping any declared in the XAML.
            GestureRecognizers.Clear();
            GestureRecognizers.Add(new TapGestureRecognizer());
        }

        public PeriodView(DateTime dateFrom, DateTime dateTo) : this()
        {
            // Chaining to this() runs InitializeComponent first, so the named DateFrom and DateTo
            // controls exist before their dates are set.
            DateFrom.Date = dateFrom;
            DateTo.Date = dateTo;
        }
    }
}
