/*
 * A Xamarin.Forms grid control that shows a title and an optional date with a status icon. Each
 * bindable property has a change callback that writes straight into the child elements dateImage,
 * dateLabel and titleLabel, so these must exist before any callback runs. A tap on the control
 * raises OnClick and leaves the response to the host.
 */
using System;
using System.Runtime.CompilerServices;
using Common.CoreStandard.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.Controls
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]

    public partial class DateTimeView : Grid
    {
        public static BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(DateTime?), typeof(DateTimeView), null, BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var view = (DateTimeView)bindable;
            // Null, DateTime.MinValue and its local-time form all count as "no date" and show the
            // gray not-specified text.
            if (newVal == null || (DateTime)newVal == DateTime.MinValue || (DateTime)newVal == DateTime.MinValue.ToLocalTime())
            {
                view.dateImage.Source = "date_choose.png";
                view.dateLabel.Text = CoreStandard.Properties.Resources.NotSpecifiedM;
                view.dateLabel.TextColor = Color.Gray;
            }
            else
            {
                // Any value earlier than the current local time gets the error icon, so yesterday
                // shows date_error.png and a date equal to or after now shows date.png.
                view.dateImage.Source = DateTime.Compare((DateTime)newVal, DateTime.Now) < 0 ? "date_error.png" : "date.png";
                // The value converter is called directly outside a binding, with null target type,
                // parameter and culture, and its result is cast to string.
                view.dateLabel.Text = (string)new DateToStringShort().Convert(newVal, null, null, null); 
                view.dateLabel.TextColor = Color.Black;
            }
        });
        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        /// <summary>
        /// The default is taken from Label's own font size default, so the label matches an
        /// ordinary Label until this property is set.
        /// </summary>
        public static BindableProperty ValueFontSizeProperty = BindableProperty.Create(nameof(ValueFontSize), typeof(double), typeof(DateTimeView), Label.FontSizeProperty.DefaultValue, BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { var view = (DateTimeView)bindable; view.dateLabel.FontSize = (double?)newVal ?? 14; });
        [TypeConverter(typeof(FontSizeConverter))]
        public double ValueFontSize { get { return (double)GetValue(ValueFontSizeProperty); } set { SetValue(ValueFontSizeProperty, value); } }

        public static BindableProperty ValueFontAttributesProperty = BindableProperty.Create(nameof(ValueFontAttributes), typeof(FontAttributes), typeof(DateTimeView), FontAttributes.Bold, BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { var view = (DateTimeView)bindable; view.dateLabel.FontAttributes = (FontAttributes?)newVal ?? FontAttributes.Bold; });
        public FontAttributes ValueFontAttributes { get { return (FontAttributes)GetValue(ValueFontAttributesProperty); } set { SetValue(ValueFontAttributesProperty, value); } }

        public static BindableProperty ValueFontFamilyProperty = BindableProperty.Create(nameof(ValueFontFamily), typeof(string), typeof(DateTimeView), null, BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { var view = (DateTimeView)bindable; view.dateLabel.FontFamily = (string)newVal; });
        public string ValueFontFamily { get { return (string)GetValue(ValueFontFamilyProperty); } set { SetValue(ValueFontFamilyProperty, value); } }

        public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DateTimeView), null, BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { var view = (DateTimeView)bindable; var text = (string)newVal; view.titleLabel.Text = string.IsNullOrEmpty(text) ? Properties.Resources.Term : text; });
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public static BindableProperty TitleFontAttributesProperty = BindableProperty.Create(nameof(TitleFontAttributes), typeof(FontAttributes), typeof(DateTimeView), FontAttributes.Bold, BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { var view = (DateTimeView)bindable; view.titleLabel.FontAttributes = (FontAttributes?)newVal ?? FontAttributes.Bold; });
        public FontAttributes TitleFontAttributes { get { return (FontAttributes)GetValue(TitleFontAttributesProperty); } set { SetValue(TitleFontAttributesProperty, value); } }

        public event EventHandler<EventArgs> OnClick;

        public DateTimeView()
        {
            InitializeComponent();
        }

        void onChooseDateTapped(object sender, EventArgs e)
        {
            // The view itself is passed as sender, with empty event arguments.
            OnClick?.Invoke(this, new EventArgs());
        }
    }
}
