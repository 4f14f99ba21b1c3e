/*
 * Entry built on ExtendedEntry that adds one bindable flag, IsAutoTextSelectionEnabled, which
 * defaults to true and binds two-way; this class only declares it and holds no code that reads it.
 */
namespace Common.CoreStandard.Controls
{
    using Xamarin.Forms;


    public class AutoSelectionEntry : ExtendedEntry
    {

        public static readonly BindableProperty IsAutoTextSelectionEnabledProperty = BindableProperty.Create(propertyName: nameof(IsAutoTextSelectionEnabled),  returnType: typeof(bool),  declaringType: typeof(AutoSelectionEntry), defaultValue: true, defaultBindingMode: BindingMode.TwoWay);

        public bool IsAutoTextSelectionEnabled
        {
            get => (bool)GetValue(IsAutoTextSelectionEnabledProperty);
            set => SetValue(IsAutoTextSelectionEnabledProperty, value);
        }
    }
}
