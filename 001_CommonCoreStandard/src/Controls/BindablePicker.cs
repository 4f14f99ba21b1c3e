/*
 * Picker that adds a bindable ItemsSource and a two-way SelectedItem kept in step with
 * SelectedIndex. Setting ItemsSource rebuilds Items, picking an index writes SelectedItem, and
 * setting SelectedItem looks up its string in Items to set the index.
 */
using Xamarin.Forms;
using System;
using System.Collections;

namespace Common.CoreStandard.Controls
{
	public class BindablePicker : Picker
	{
		public BindablePicker()
		{
			SelectedIndexChanged += onSelectedIndexChanged;
		}

		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			propertyName: nameof(ItemsSource),
			returnType: typeof(IEnumerable),
			declaringType: typeof(BindablePicker),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: onItemsSourceChanged);

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
			propertyName: nameof(SelectedItem),
			returnType: typeof(Object),
			declaringType: typeof(BindablePicker),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: onSelectedItemChanged);

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		private static void onItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (!(bindable is BindablePicker bindablePicker))
			{
				return;
			}

			bindablePicker.Items.Clear();

			if (newvalue == null)
			{
				return;
			}

			foreach (var item in (IEnumerable)newvalue)
			{
				// Only strings are shown as text; any other item is added as a null entry.
				bindablePicker.Items.Add(item is string val ? val : null);
			}
		}

		private void onSelectedIndexChanged(object sender, EventArgs eventArgs)
		{
			// An index of -1, or any index past the end of the list, clears SelectedItem.
			if (SelectedIndex < 0 || SelectedIndex > Items.Count - 1)
			{
				SelectedItem = null;
				return;
			}

			SelectedItem = Items[SelectedIndex];
		}

		private static void onSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var bindablePicker = bindable as BindablePicker;

			// A null selection is ignored, so the picker keeps its current index.
			if (newValue == null)
			{
				return;
			}

			if (bindablePicker != null)
			{
				// Setting the index fires SelectedIndexChanged, which writes the same string back;
				// values that are not strings are looked up as null.
				bindablePicker.SelectedIndex = bindablePicker.Items.IndexOf(newValue is string val? val : null);
			}
		}
	}
}
