using System;
using System.Collections.Generic;
using System.Globalization;

namespace Common.CoreStandard.Converters.MultiValue
{
	/// <summary>
	/// Turns the values of several bindings into one value. One-way, unlike
	/// Xamarin.Forms.IMultiValueConverter.
	/// </summary>
	public interface IMultiValueConverter
	{
		object Convert(IEnumerable<object> values, Type targetType, object parameter, CultureInfo culture);
	}
}
