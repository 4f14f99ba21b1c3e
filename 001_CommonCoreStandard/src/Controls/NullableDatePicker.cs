using System;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	/// <summary>
	/// A date picker whose date may be unset. NullableDate binds two-way; while it is null the
	/// picker shows its own Date but reports no date until the user picks one.
	/// </summary>
	public class NullableDatePicker : DatePicker
	{
		public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
			propertyName: nameof(NullableDate),
			returnType: typeof(DateTime?),
			declaringType: typeof(NullableDatePicker),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: onNullableDateChanged);

		public NullableDatePicker()
		{
			DateSelected += (sender, e) => NullableDate = e.NewDate;
		}

		public DateTime? NullableDate
		{
			get { return (DateTime?)GetValue(NullableDateProperty); }
			set { SetValue(NullableDateProperty, value); }
		}

		private static void onNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var picker = (NullableDatePicker)bindable;
			var date = (DateTime?)newValue;
			if (date.HasValue && picker.Date != date.Value.Date)
			{
				picker.Date = date.Value.Date;
			}
		}
	}
}
