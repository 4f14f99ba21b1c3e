/*
 * Combines bound values with logical AND, where a null value counts as true. A value that is
 * neither null nor bool fails the unboxing cast.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Common.CoreStandard.Converters.MultiValue
{
    public class MultiBoolAndConverter : IMultiValueConverter
    {
        public object Convert(IEnumerable<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Aggregate(true, (aggregator, value) => aggregator && (((bool?)value) ?? true));
        }
    }
}
