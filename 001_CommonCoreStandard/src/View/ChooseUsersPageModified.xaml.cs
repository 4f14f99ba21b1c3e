/*
 * Runs a page for picking several users from a list that can be filtered by search text, with some
 * users optionally marked as already chosen. The constructor wraps each User in a
 * UserSelectableViewModel, marks the pre-chosen ones, and fills the filtered list. Tapping a row
 * toggles that user in the view model's SelectedUsers, and a delete tap takes the user out of it.
 * Search and autocomplete input is passed to the view model's FilterUsers. The Done toolbar item
 * turns SelectedUsers back into User objects, raises OnUsersChoosed, then pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.CoreStandard.Controls;
using Common.CoreStandard.Model;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseUsersPageModified
    {
        /// <summary>
        /// Raised once per Done tap, before the page is popped, so handlers run while the page is
        /// still on the navigation stack.
        /// </summary>
        public event EventHandler<UsersChooseEventArgs> OnUsersChoosed;

        public ChooseUsersPageModified(ObservableCollectionFast<User> users,
            ObservableCollection<User> selectedItems,string title=null, string placeholder=null)
        {
            InitializeComponent();
            ToolbarItem toolbarItem = new ToolbarItem() {Text = Properties.Resources.Done};
            // The toolbar item's priority is changed only on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                toolbarItem.Priority = -1;
            }
            toolbarItem.Clicked += onDoneClicked;
            ToolbarItems.Add(toolbarItem);

            foreach (var u in users)
            {
                ViewModel.AllUsers.Add(new UserSelectableViewModel(u));
            }
            // Pre-selection matches users by Id, not by reference. Null entries and Ids not found
            // among users are skipped. A duplicate Id adds the same wrapper to SelectedUsers
            // twice.
            if (selectedItems != null)
            {
                foreach (var selectedUser in selectedItems)
                {
                    if (selectedUser != null)
                    {
                        var selected =
                            ViewModel.AllUsers.FirstOrDefault(
                                u => u.Id == selectedUser.Id);
                        if (selected != null)
                        {
                            selected.IsSelected = true;
                            ViewModel.SelectedUsers.Add(selected);
                        }
                    }
                }
            }

            // FilteredUsers is filled only after the IsSelected flags are set, so the first list
            // shown already carries the pre-selection.
            ViewModel.FilteredUsers.Reset(ViewModel.AllUsers);
            ViewModel.Title = String.IsNullOrEmpty(title) ? Properties.Resources.ChooseUser : title;
            ViewModel.Placeholder = String.IsNullOrEmpty(placeholder) ? Properties.Resources.NotSpecifiedM : placeholder;
        }

        private void onDoneClicked(object sender, EventArgs e)
        {
            usersChoosed();
        }

        private async void usersChoosed()
        {
            // With nothing selected, subscribers receive an empty collection rather than null.
            var selected = ViewModel.SelectedUsers ?? new ObservableCollection<UserSelectableViewModel>();

            ObservableCollection<User> result = new ObservableCollection<User>();
            
            foreach (var u in selected)
            {
                result.Add(u.ToUser());
            }

            OnUsersChoosed?.Invoke(this, new UsersChooseEventArgs(result));

            await Navigation.PopAsync();
        }


        private void AutoComplete_OnValueChanged(object sender, Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            ViewModel.FilterUsers(e.Value);
        }

        private void OnUserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem as UserSelectableViewModel;

                if (item != null)
                {
                    var selected = ViewModel.SelectedUsers;

                    // Each tap flips the row. An unselected user becomes selected and joins
                    // SelectedUsers, and a second tap removes them.
                    item.IsSelected = !item.IsSelected;
                    if (item.IsSelected)
                    {
                        selected.Add(item);
                    }
                    else
                    {
                        selected.Remove(item);
                    }

                    // After every toggle the search text is cleared and the filter is reapplied
                    // with an empty term.
                    if (!String.IsNullOrEmpty(searchBar.Text))
                    {
                        searchBar.Text = String.Empty;
                    }
                    
                    ViewModel.FilterUsers("");

                }
            }
            // Clearing the selection lets the same row be tapped again. The null-selection event
            // this raises falls through the null check above.
            usersListView.SelectedItem = null;
        }

        private void onDeleteUserTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e.ItemData != null)
            {
                var u = e.ItemData as UserSelectableViewModel;
                if (u != null)
                {
                    u.IsSelected = !u.IsSelected;
                    ViewModel.SelectedUsers.Remove(u);
                }
            }
        }

        private void onSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            this.ViewModel.FilterUsers(e.NewTextValue);
        }
    }
}
