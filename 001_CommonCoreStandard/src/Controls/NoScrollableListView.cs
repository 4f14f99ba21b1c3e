/*
 * ListView subclass that adds a bindable Scrollable flag, defaulting to true; the class itself
 * only stores the flag and changes no scrolling.
 */
using System;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class NoScrollableListView : ListView
    {
        public static readonly BindableProperty ScrollableProperty = BindableProperty.Create(
                propertyName: nameof(Scrollable),
                returnType: typeof(bool),
                declaringType: typeof(NoScrollableListView),
                defaultValue: true,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: onScrollablePropetyChanged);

        public bool Scrollable
        {
            // Convert.ToBoolean maps a null stored value to false.
            get => Convert.ToBoolean(GetValue(ScrollableProperty));
            set { SetValue(ScrollableProperty, value); }
        }

        private static void onScrollablePropetyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is NoScrollableListView listview))
                return;

            // Assigns the value that was just stored, so the property ends up holding newvalue.
            listview.Scrollable=Convert.ToBoolean(newvalue);
        }
    }
}
