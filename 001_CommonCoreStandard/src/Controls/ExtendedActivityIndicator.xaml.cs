/*
 * Wraps a spinner and a text label in a content view whose own visibility follows the running
 * state. Both bindable properties push their new values into the named child elements through
 * static change callbacks, so setting IsRunning to true starts the spinner and shows the view, and
 * false stops and hides both.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtendedActivityIndicator : ContentView
    {
        public static readonly BindableProperty LoadingTextProperty = BindableProperty.Create(nameof(LoadingText), typeof(string), typeof(ActivityIndicator), string.Empty, BindingMode.TwoWay, null, loadingTextChanged);

        public string LoadingText
        {
            get { return (string)GetValue(LoadingTextProperty); }
            set { SetValue(LoadingTextProperty, value); }
        }

        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator), false, BindingMode.TwoWay, null, isRunningChanged);

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public ExtendedActivityIndicator()
        {
            InitializeComponent();

            // IsRunning defaults to false, so no change callback fires for an initial false; the
            // spinner and the view are stopped and hidden here directly instead.
            Indicator.IsRunning = false;
            IsVisible = false;
        }

        #region Static Methods

        private static void loadingTextChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The as cast turns a non-string value into null, which clears the label.
            if (bindable is ExtendedActivityIndicator indicator)
                indicator.LoadingTextLabel.Text = newvalue as string;
        }

        private static void isRunningChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is ExtendedActivityIndicator indicator))
                return;

            // A value that is not a bool leaves the spinner and visibility unchanged.
            if (!(newvalue is bool value))
                return;

            indicator.Indicator.IsRunning = value;
            indicator.IsVisible = value;
        }

        #endregion
    }
}
