/*
 * Formats the bound values as positional arguments {0}, {1} and so on of the Format string, in the
 * order the bindings supply them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Common.CoreStandard.Converters.MultiValue
{
    public class MultiStringFormatConverter : IMultiValueConverter
    {
        public string Format { get; set; }

        public object Convert(IEnumerable<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(Format, values.ToArray());
        }
    }
}
