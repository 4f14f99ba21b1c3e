/*
 * Shows or hides a toolbar item by adding it to or removing it from the ToolbarItems collection of
 * the page held in Parent, driven by the IsVisible bindable property. The change callback returns
 * early while Parent is null, so visibility changes take effect only once Parent is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class HideableToolbarItem : ToolbarItem
    {
        #region Properties

        public ContentPage Parent { get; set; }

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), false, BindingMode.TwoWay, null, onIsVisibleChanged);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        #endregion

        #region Constructors

        public HideableToolbarItem() : base()
        {
            initVisibility();
        }

        private async void initVisibility()
        {
            // Awaiting the delay hands control back to the constructor. Property setters, object
            // initialisers and XAML can then assign Parent and IsVisible before the current value
            // is applied.
            await Task.Delay(100);

            onIsVisibleChanged(this, false, IsVisible);
        }

        #endregion

        #region Static Methods

        private static void onIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is HideableToolbarItem itemButton) || itemButton.Parent == null)
                return;

            var itemButtons = itemButton.Parent.ToolbarItems;

            // The Contains checks keep the item from being added twice or removed when absent.
            if ((bool)newvalue && !itemButtons.Contains(itemButton))
            {
                itemButtons.Add(itemButton);
            }
            else if (!(bool)newvalue && itemButtons.Contains(itemButton))
            {
                itemButtons.Remove(itemButton);
            }
        }

        #endregion
    }
}
