/*
 * Shows a page where users are picked through an autocomplete token box and a list; the choice is
 * reported by raising OnUsersChoosed and then popping the page. The constructor wraps each
 * supplied user in a UserSelectableViewModel in ViewModel.AllUsers, marks the preselected ones and
 * collects them into ViewModel.SelectedObjects. SelectedObjects is the shared selection: tapping a
 * list row toggles an item in or out of it, and token changes in the autocomplete rebuild it
 * together with every IsSelected flag. Typing filters the list through ViewModel.FilterUsers, and
 * the Done item turns the autocomplete's SelectedItem back into User objects for subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.CoreStandard.Model;
using Common.CoreStandard.ViewModel;

using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseUsersPage : ChooseUsersPageXaml
    {
        #region Event Handlers

        /// <summary>
        /// Raised on each Done tap with the chosen users, just before the page is popped.
        /// </summary>
        public event EventHandler<UsersChooseEventArgs> OnUsersChoosed;

        #endregion

        public ChooseUsersPage(Tools.ObservableCollectionFast<Model.User> users, ObservableCollection<Model.User> selectedItems, string title = null, string placeholder = null)
        {
            InitializeComponent();

            var done = new ToolbarItem
            {
                Text = Properties.Resources.Done
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                done.Priority = -1;
            }

            done.Clicked += onDoneClicked;

            ToolbarItems.Add(done);

            autoComplete.Focus();

            foreach (var user in users)
            {
                ViewModel.AllUsers.Add(new UserSelectableViewModel(user));
            }

            if (selectedItems != null)
            {

                foreach (var selectedUser in selectedItems)
                {
                    if (selectedUser != null)
                    {
                        // Preselected users are matched by Id rather than by reference, and null
                        // entries are skipped. For example, if selectedItems holds Ids 3 and 9 but
                        // users contains only Id 3, one item ends up selected.
                        var autoCompleteItem = ViewModel.AllUsers.FirstOrDefault((u) => u.Id == selectedUser.Id);

                        if (autoCompleteItem != null)
                        {
                            autoCompleteItem.IsSelected = true;
                            ViewModel.SelectedObjects.Add(autoCompleteItem);
                        }
                    }
                }
            }

            // The filtered list starts out as the full set of wrapped users.
            ViewModel.FilteredUsers.Reset(ViewModel.AllUsers);
            // A null or empty title or placeholder falls back to a resource string.
            ViewModel.Title = string.IsNullOrEmpty(title) ? Properties.Resources.ChooseUser : title;
            ViewModel.Placeholder = string.IsNullOrEmpty(placeholder) ? Properties.Resources.NotSpecifiedM : placeholder;

            autoComplete.TokenSettings = new TokenSettings()
            {
                FontSize = 16
            };
        }

        #region Methods

        protected override void OnLoaded()
        {
            base.OnLoaded();
            autoComplete.Focus();
            // SelectedItem is bound to ViewModel.SelectedObjects here, after loading, so later
            // replacements of that collection by the handlers below are shown as tokens.
            autoComplete.SetBinding(Syncfusion.SfAutoComplete.XForms.SfAutoComplete.SelectedItemProperty, "SelectedObjects");
        }

        void onSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e?.Value != null && ViewModel.SelectedObjects != null)
            {
                // Only a List<object> token value is handled; any other value leaves the selection
                // unchanged.
                var sfAutoCompleteTokens = e.Value as List<object>;

                if (sfAutoCompleteTokens != null)
                {

                    // All flags are cleared and then set again from the tokens, so a token removed
                    // in the box also deselects its row.
                    foreach (var user in ViewModel.AllUsers)
                    {
                        user.IsSelected = false;
                    }

                    var collectionItems = new ObservableCollection<object>();
                    foreach (var selectedItem in sfAutoCompleteTokens)
                    {
                        var selectedUser = selectedItem as UserSelectableViewModel;
                        collectionItems.Add(selectedUser);

                        var autoCompleteItem = ViewModel.AllUsers.FirstOrDefault((u) => u.Id == selectedUser.Id);
                        if (autoCompleteItem != null)
                        {
                            autoCompleteItem.IsSelected = true;
                        }
                    }
                    // A new collection replaces the old one rather than being edited, and the list
                    // filter is reset to show every user.
                    ViewModel.SelectedObjects = collectionItems;
                    ViewModel.FilterUsers("");
                }
            }
        }

        void onDoneClicked(object sender, EventArgs e)
        {
            usersChoosed();
        }

        async void usersChoosed()
        {
            // A null SelectedItem counts as no selection. Otherwise the value is cast to
            // ObservableCollection<object>, the type the handlers store in SelectedObjects, and
            // each element is cast to UserSelectableViewModel.
            var list = autoComplete.SelectedItem == null ? new ObservableCollection<object>() : (ObservableCollection<object>)autoComplete.SelectedItem;

            var selectedUsers = new ObservableCollection<User>();

            foreach (UserSelectableViewModel item in list)
            {
                selectedUsers.Add(item.ToUser());
            }

            // Subscribers run while the page is still on the navigation stack.
            OnUsersChoosed?.Invoke(this, new UsersChooseEventArgs(selectedUsers));

            await Navigation.PopAsync();
        }
        #endregion

        #region Events Handlers

        void AutoComplete_OnValueChanged(object sender, Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Each change to the typed text refilters the list.
            ViewModel.FilterUsers(e.Value);
        }

        void OnUserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e?.SelectedItem != null)
            {
                var item = e.SelectedItem as UserSelectableViewModel;

                if (item != null)
                {
                    // The current selection is copied so the toggle works on a fresh collection,
                    // which is then assigned back.
                    var collectionItems = ViewModel.SelectedObjects == null ? new ObservableCollection<object>() : new ObservableCollection<object>(ViewModel.SelectedObjects);


                    // Tapping a row flips its flag. For example, if A and B are selected and B is
                    // tapped, B's IsSelected becomes false and the collection ends up holding only
                    // A.
                    item.IsSelected = !item.IsSelected;


                    if (item.IsSelected)
                    {
                        collectionItems.Add(item);
                    }
                    else
                    {
                        collectionItems.Remove(item);
                    }
                    // The typed text is cleared so the full list shows again after a pick.
                    autoComplete.Text = string.Empty;


                    ViewModel.FilterUsers("");


                    // An empty selection is stored as an empty collection so that
                    // onSelectionChanged keeps handling later token changes.
                    if (collectionItems.Count == 0)
                    {
                        ViewModel.SelectedObjects = new ObservableCollection<object>();
                    }
                    else
                    {
                        ViewModel.SelectedObjects = new ObservableCollection<object>(collectionItems);
                    }
                }
            }

            // The list's selection is cleared so the same row can be tapped again to toggle it
            // back.
            usersListView.SelectedItem = null;
        }
        #endregion
    }
}
