/*
 * One-way converters for BadgeView: one turns text into visibility, the other into a width that
 * grows with the text length; ConvertBack returns null in both.
 */
namespace Common.CoreStandard.Controls
{
	using System;
	using System.Globalization;

	using Xamarin.Forms;

	internal class BadgeVisibleValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var text = value as string;
			return !string.IsNullOrEmpty(text);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	internal class BadgeWidthConverter : IValueConverter
	{
		private readonly double baseWidth;

		private const double widthRatio = 0.33;

		public BadgeWidthConverter(double baseWidth)
		{
			this.baseWidth = baseWidth;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var text = value as string;
			if (text != null && text.Length > 1)
			{
				// Each character after the first adds 0.33 of the base width; for example, base 16
				// with "123" gives 16 × 1.66 = 26.56.
				return baseWidth * (1 + widthRatio * (text.Length - 1));
			}

			return baseWidth;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

}
