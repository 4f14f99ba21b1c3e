/*
 * Wraps an Image in a frame to make a tappable image button with a bindable command, image source
 * and aspect. The constructor copies the current image and aspect into the inner Image once, and
 * OnPropertyChanged forwards later changes. A tap plays a short shrink-and-restore animation,
 * executes the command and raises Clicked. A flag ignores taps that arrive before that sequence
 * has finished.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class ImageButton : ContentView
    {
        public event EventHandler<EventArgs> Clicked;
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
        public static readonly BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(FileImageSource), typeof(CustomButton), default);
        public FileImageSource Image
        {
            get => (FileImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Registered under the name Aspect, while the property wrapper is named ImageAspect.
        /// OnPropertyChanged matches on the registered name.
        /// </summary>
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(Aspect), Aspect.AspectFill);
        public Aspect ImageAspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        /// <summary>
        /// Created once in the constructor and kept for the control's lifetime, so
        /// OnPropertyChanged can always update them.
        /// </summary>
        private readonly Frame _frame;
        private readonly Image _image;
        public ImageButton()
        {
            // The class declares no background property of its own, so this reads the inherited
            // VisualElement.BackgroundColor. Its later changes are forwarded in OnPropertyChanged.
            _frame = new Frame()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HasShadow = false, BackgroundColor = BackgroundColor,
                Padding = 0
            };
            // ImageAspect is applied here, then reaches the image through OnPropertyChanged when it changes.
            _image = new Image()
            {
                Source = Image,
                Aspect = ImageAspect,
                VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions =  LayoutOptions.FillAndExpand
            };
            _frame.Content = _image;
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (s, e) =>
            {
                // Copying the delegate first means the subscribers present at tap time are the
                // ones invoked, even if the subscriber list changes during the awaits.
                var handler = Clicked;
                // While a tap's roughly 100 ms animation and its command are still running,
                // further taps find the flag set and do nothing.
                if (!_isClicked)
                {
                    _isClicked = true;
                    await this.ScaleTo(0.95, 50, Easing.CubicOut);
                    await this.ScaleTo(1, 50, Easing.CubicIn);
                    Command?.Execute(CommandParameter);
                    handler?.Invoke(this, e);
                    // Cleared only after the command and Clicked have both run, and from then on
                    // taps are accepted again.
                    _isClicked = false;
                }
            };
            _frame.GestureRecognizers.Add(tapGesture);
            Content = _frame;
        }
        /// <summary>
        /// Set and cleared only by the tap handler in the constructor.
        /// </summary>
        private bool _isClicked;
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Uses VisualElement's property because this class defines none, so setting the
            // control's BackgroundColor recolours the inner frame.
            if (propertyName == VisualElement.BackgroundColorProperty.PropertyName)
                _frame.BackgroundColor = BackgroundColor;
            if (propertyName == ImageProperty.PropertyName)
                _image.Source = Image;
            if (propertyName == AspectProperty.PropertyName)
                _image.Aspect = ImageAspect;
        }
    }
}
