// Stand-in for the Syncfusion.Xamarin.Core package (not served here): the input layout, a ContentView around its Entry with a hint.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled,
        Outlined
    }

    /// <summary>
    /// Hint, ContainerType, ReserveSpaceForAssistiveLabels and EnablePasswordVisibilityToggle are
    /// only stored: this stub shows just its Content, with no hint, border, assistive labels or
    /// visibility toggle, unlike Syncfusion's layout, which draws them around the input.
    /// </summary>
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty = BindableProperty.Create(
            nameof(Hint), typeof(string), typeof(SfTextInputLayout));

        public static readonly BindableProperty ContainerTypeProperty = BindableProperty.Create(
            nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Filled);

        public static readonly BindableProperty ReserveSpaceForAssistiveLabelsProperty = BindableProperty.Create(
            nameof(ReserveSpaceForAssistiveLabels), typeof(bool), typeof(SfTextInputLayout), true);

        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = BindableProperty.Create(
            nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);

        private View _input;

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public ContainerType ContainerType
        {
            get => (ContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        public bool ReserveSpaceForAssistiveLabels
        {
            get => (bool)GetValue(ReserveSpaceForAssistiveLabelsProperty);
            set => SetValue(ReserveSpaceForAssistiveLabelsProperty, value);
        }

        public bool EnablePasswordVisibilityToggle
        {
            get => (bool)GetValue(EnablePasswordVisibilityToggleProperty);
            set => SetValue(EnablePasswordVisibilityToggleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ContentProperty.PropertyName)
            {
                // The layout is focused while its input is, so its Focused and Unfocused events
                // follow the input's.
                if (_input != null)
                {
                    _input.Focused -= onInputFocusChanged;
                    _input.Unfocused -= onInputFocusChanged;
                }
                _input = Content;
                if (_input != null)
                {
                    _input.Focused += onInputFocusChanged;
                    _input.Unfocused += onInputFocusChanged;
                }
            }
        }

        private void onInputFocusChanged(object sender, FocusEventArgs e)
        {
            ((IElementController)this).SetValueFromRenderer(IsFocusedPropertyKey, e.IsFocused);
        }
    }
}
