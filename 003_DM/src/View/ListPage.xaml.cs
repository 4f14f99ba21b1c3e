/*
 * A popup page that lists items and, when one is tapped, closes itself and then hands the tapped
 * item to a command supplied by the caller.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DM.View
{
	public partial class ListPage : PopupPage
    {
        private const int listRowHeight = 60;

        ICommand _itemChoseCommand;

        public ListPage()
		{
			InitializeComponent();
		}

        public ListPage(List<Model.ListItem> items, ICommand itemChoseCommand, bool limitedHeight = false) : this()
        {
            listView.ItemsSource = items;

            if (Device.RuntimePlatform != Device.UWP)
                listView.RowHeight = listRowHeight;

            // Without a height limit the list grows with its items, for example 5 items give 5 *
            // 60 + 10 = 310.
            listHeight.Height = limitedHeight ? new GridLength(Device.Idiom == TargetIdiom.Phone ? 300 : 400) : new GridLength(items.Count * listRowHeight + 10);

            _itemChoseCommand = itemChoseCommand;
        }

        private async void onItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            await Navigation.PopPopupAsync();
            // The command runs only after the popup has been dismissed and a further 500 ms have
            // passed.
            await Task.Delay(500);

            if (_itemChoseCommand.CanExecute(e.SelectedItem))
            {
                _itemChoseCommand.Execute(e.SelectedItem);
            }
        }
    }
}
