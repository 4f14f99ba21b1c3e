/*
 * Combines bound values with logical OR, where a null value counts as false. Any value that is not
 * a bool or null throws on the cast.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Common.CoreStandard.Converters.MultiValue
{
    public class MultiBoolOrConverter : IMultiValueConverter
    {
        public object Convert(IEnumerable<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Aggregate(false, (aggregator, value) => aggregator || ((bool?)value).GetValueOrDefault());
        }
    }
}
