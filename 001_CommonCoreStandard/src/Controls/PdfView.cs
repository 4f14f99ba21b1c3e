/*
 * WebView subclass that adds a string Uri bindable property, defaulting to null; the class itself
 * never passes it to the WebView's Source.
 */
using System;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class PdfView:WebView
    {
        public readonly static BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(PdfView), null);

        public string Uri
        {
            set => SetValue(UriProperty, value);
            get => (string)GetValue(UriProperty);
        }

        public PdfView()
        {
        }
    }
}
