/*
 * Builds a tappable button from a frame holding a centered label, and exposes bindable colour,
 * text, font, alignment and command properties. The constructor copies each property's value into
 * the inner frame and label once, and OnPropertyChanged pushes later changes across. The inner
 * views stay in step only through that override. A tap plays a short shrink-and-restore animation,
 * then runs the bound command with its parameter, and then raises Clicked.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class CustomButton : ContentView
    {
        public event EventHandler<EventArgs> Clicked;

        /// <summary>
        /// The default is read from ApplicationBase.Current once, when the static fields are
        /// initialized, and every button then shares that captured Color value as its default.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(CustomButton), ApplicationBase.Current.MainAppColor);
        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(CustomButton), null);
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(CustomButton), Color.White);
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// The default size is resolved once, at type initialization, as the platform's Small size
        /// for a Label.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(CustomButton), Device.GetNamedSize(NamedSize.Small, typeof(Label)));
        /// <summary>
        /// Lets XAML give FontSize as a named size as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(CustomButton), FontAttributes.None);
        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create("TextAlignment", typeof(TextAlignment), typeof(CustomButton), TextAlignment.Center);
        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(CustomButton), default);
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(CustomButton), default);
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Both inner views are created once in the constructor and never replaced, so
        /// OnPropertyChanged can always write to them.
        /// </summary>
        private readonly Label _textLabel;
        private readonly Frame _frame;
        public CustomButton()
        {
            // Values read here are whatever the properties hold during construction, normally
            // their defaults. Values set later, for example from XAML, reach the frame and label
            // only through OnPropertyChanged.
            _frame = new ExtendedFrame { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HasShadow = false, BackgroundColor = BackgroundColor, Padding = 10 };
            _textLabel = new Label
            {
                FontSize = FontSize,
                FontAttributes = FontAttributes,
                Text = Text,
                TextColor = TextColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment
            };
            _frame.Content = _textLabel;
            // The recognizer sits on the frame, which fills the content view, so a tap anywhere on
            // the button is caught.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (s, e) =>
            {
                // An InvalidOperationException from either animation step is swallowed, so the
                // command and Clicked still fire when the animation cannot run.
                try
                {
                    // Scales the whole control to 95% over 50 ms and back over 50 ms, so the
                    // command runs about 100 ms after the tap.
                    await this.ScaleTo(0.95, 50, Easing.CubicOut);
                    await this.ScaleTo(1, 50, Easing.CubicIn);
                }
                catch (InvalidOperationException) { }

                // The command runs before Clicked, with CommandParameter read at tap time. Execute
                // is called directly, without checking CanExecute.
                Command?.Execute(CommandParameter);
                Clicked?.Invoke(this, e);
            };
            _frame.GestureRecognizers.Add(tapGesture);
            Content = _frame;
        }

        /// <summary>
        /// Only properties shown on the inner views are mirrored here. Command and CommandParameter
        /// need no copy because the tap handler reads them when it runs.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // The match is on the name string, so any change reported as BackgroundColor copies
            // this class's BackgroundColor value onto the frame.
            if (propertyName == BackgroundColorProperty.PropertyName)
                _frame.BackgroundColor = BackgroundColor;
            if (propertyName == TextProperty.PropertyName)
                _textLabel.Text = Text;
            if (propertyName == TextColorProperty.PropertyName)
                _textLabel.TextColor = TextColor;
            if (propertyName == FontSizeProperty.PropertyName)
                _textLabel.FontSize = FontSize;
            if (propertyName == FontAttributesProperty.PropertyName)
                _textLabel.FontAttributes = FontAttributes;
            if (propertyName == TextProperty.PropertyName)
                _textLabel.Text = Text;
            if (propertyName == TextAlignmentProperty.PropertyName)
                _textLabel.HorizontalTextAlignment = TextAlignment;
        }
    }
}
