/*
 * Extends Entry with a HasBorder bindable property that defaults to true and binds two-way; this
 * class only stores the value, and code that reads it decides how it is drawn.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(ExtendedEntry), true, BindingMode.TwoWay);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public ExtendedEntry()
        {
        }
    }
}
