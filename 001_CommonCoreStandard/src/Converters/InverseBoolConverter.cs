using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.CoreStandard.Converters
{
	/// <summary>
	/// true becomes false and back; anything that is not true counts as false.
	/// </summary>
	public class InverseBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool && (bool)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool && (bool)value);
		}
	}
}
