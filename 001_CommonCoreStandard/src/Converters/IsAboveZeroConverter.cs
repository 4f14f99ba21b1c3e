using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.CoreStandard.Converters
{
	/// <summary>
	/// True for a number above zero (a text length, a count); false for anything else.
	/// </summary>
	public class IsAboveZeroConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return false;
			}

			try
			{
				return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
