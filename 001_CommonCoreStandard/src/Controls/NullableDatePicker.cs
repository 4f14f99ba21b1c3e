using System;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	/// <summary>
	/// A date picker whose date may be unset. NullableDate binds two-way; while it is null the
	/// picker shows no date (a blank format) and reports none until the user picks one.
	/// </summary>
	public class NullableDatePicker : DatePicker
	{
		private const string _unsetFormat = "' '";
		private string _format;

		public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
			propertyName: nameof(NullableDate),
			returnType: typeof(DateTime?),
			declaringType: typeof(NullableDatePicker),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: onNullableDateChanged);

		public NullableDatePicker()
		{
			_format = Format;
			Format = _unsetFormat;
			DateSelected += (sender, e) => NullableDate = e.NewDate;
			// The dialog's OK takes the focus away; a date equal to the picker's (today while
			// unset) selects nothing, so it is recorded then.
			Unfocused += (sender, e) => NullableDate = Date;
		}

		public DateTime? NullableDate
		{
			get { return (DateTime?)GetValue(NullableDateProperty); }
			set { SetValue(NullableDateProperty, value); }
		}

		/// <summary>
		/// A format given while no date is set is kept for when one is.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == FormatProperty.PropertyName && Format != _unsetFormat)
			{
				_format = Format;
				if (!NullableDate.HasValue)
				{
					Format = _unsetFormat;
				}
			}
		}

		private static void onNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var picker = (NullableDatePicker)bindable;
			var date = (DateTime?)newValue;
			picker.Format = date.HasValue ? picker._format : _unsetFormat;
			if (date.HasValue && picker.Date != date.Value.Date)
			{
				picker.Date = date.Value.Date;
			}
		}
	}
}
