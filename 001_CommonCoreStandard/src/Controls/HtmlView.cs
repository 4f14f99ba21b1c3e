/*
 * Defines a view that holds HTML text along with colour, font, font-family and style-flag
 * settings, all as bindable properties. Whenever Text changes, the static callback asks the
 * DependencyService for an ILinkReplacer. If one is found, the new text is run through it and the
 * result is written back into Text, so the stored value is the rewritten string. No rendering
 * happens here; the class only carries these values.
 */
using System;
using Xamarin.Forms;
using Common.CoreStandard.Interfaces;

namespace Common.CoreStandard.Controls
{
    public class HtmlView:Xamarin.Forms.View
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way by default, so a rewritten value also
        /// flows back to a bound source.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(HtmlView), string.Empty, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(textValueChanged));

        public string Text
        {
            // Convert.ToString turns a null stored value into an empty string.
            get => Convert.ToString(GetValue(TextProperty));
            set => SetValue(TextProperty, value);
        }
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Editor), defaultValue: Color.Default, propertyChanged: null);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// The default is the system font at Small size on iOS and at Default size on other
        /// platforms, evaluated once when the type is initialised.
        /// </summary>
        public static readonly BindableProperty FontProperty = BindableProperty.Create("Font", typeof(Font), typeof(HtmlView), Font.SystemFontOfSize(Device.RuntimePlatform == "iOS" ? NamedSize.Small : NamedSize.Default));

        public Font Font
        {
            get => (Font)GetValue(FontProperty);
            set => SetValue(FontProperty, value);
        }

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(HtmlView), null);
        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
        /// <summary>
        /// Static and fixed: always WordWrap, neither bindable nor settable.
        /// </summary>
        public static LineBreakMode LineBreakMode => LineBreakMode.WordWrap; 

        public static readonly BindableProperty HasHtmlStyleProperty = BindableProperty.Create("HasHtmlStyle", typeof(bool), typeof(HtmlView), false);
        public bool HasHtmlStyle
        {
            get => (bool)GetValue(HasHtmlStyleProperty);
            set => SetValue(HasHtmlStyleProperty, value);
        }

        public HtmlView()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
        }


        static void textValueChanged(BindableObject obj, object oldTextValue, object newTextValue)
        {
            // Returns early when the owner is not an HtmlView or when both values are the same
            // object, since == on object compares references.
            if (!(obj is HtmlView view) || oldTextValue == newTextValue)
                return;

            var linkReplacer = DependencyService.Get<ILinkReplacer>();

            if (linkReplacer != null)
                newTextValue =  linkReplacer.Exec(newTextValue as string);

            // Writing back through Text stores the rewritten string; when no replacer was
            // resolved, the value set is the one just received.
            view.Text = newTextValue as string;
        }

    }
}
