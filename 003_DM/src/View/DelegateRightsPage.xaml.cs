/*
 * Lets the user pick a user and delegate rights to them through DelegateRightsViewModel. Users
 * load each time the page appears. Tapping the entry either opens a UsersPage popup or picks a
 * match at once, and chooseUser stores the pick on the view model. The delegate button needs a
 * selection, then closes the top popup on success or shows an error toast.
 */
using System;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using DM.ViewModel;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using DM.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegateRightsPage
    {
        private const int _toggleLineLength = 20;
        private const int _attachmentsLength = 100;
        private const int _columnWidth = 250;
        private const int _rowHeightPhone = 200;
        private const int _rowHeightTablet = 300;

        private double _width;
        private double _height;

        private Common.CoreStandard.Interfaces.DeviceOrientation _orientation;
        private RowDefinition _dateAndUsersRow;
        public DelegateRightsViewModel ViewModel;

        public DelegateRightsPage()
        {
            InitializeComponent();
            ViewModel = new DelegateRightsViewModel();
            BindingContext = ViewModel;
            initView();
        }

        protected override async void OnAppearing()
        {
            // Users reload on every appearance, so AllUsers is filled before the entry handler
            // filters it.
            base.OnAppearing();
            await ViewModel.LoadUsers().ExecuteWithLoading(Properties.Resources.UsersLoading);
        }

        private void initView()
        {

        }

        /// <summary>
        /// Empty text lists all users; otherwise names are matched by case-insensitive ordinal
        /// prefix. For example, "an" against Anna and Andrew opens a popup with both, against only
        /// Anna picks her directly, and with no match nothing happens and no message is shown.
        /// </summary>
        private async void onEnterUserTapped(object sender, EventArgs e)
        {
            string searchText = userEntry.Text;
            if (string.IsNullOrEmpty(searchText))
            {
                var usersPage = new UsersPage(ViewModel.AllUsers,
                    new Command(chooseUser));
                await Navigation.PushPopupAsync(usersPage);
                return;
            }

            List<User> filteredUsers = new List<User>();
            foreach (var user in ViewModel.AllUsers)
            {
                if (user.Name.StartsWith(searchText, 
                    StringComparison.OrdinalIgnoreCase))
                {
                    filteredUsers.Add(user);
                }
            }

            if (filteredUsers.Count == 0)
            {
                return;
            }

            if (filteredUsers.Count == 1)
            {
                chooseUser(filteredUsers[0]);
            }
            else
            {
                var usersPage = new UsersPage(filteredUsers,
                    new Command(chooseUser));
                await Navigation.PushPopupAsync(usersPage);
            }
        }

        private void onDeleteUserTapped(object sender, EventArgs eventArgs)
        {
            // With no selection, the next delegate tap shows the SpecifyUser toast instead of
            // calling the view model.
            ViewModel.SelectedUser = null;
        }

        /// <summary>
        /// Called directly with a single match or as UsersPage's command with the tapped item; null
        /// is ignored. Clearing the entry makes the next tap list every user again.
        /// </summary>
        private void chooseUser(object choseItem)
        {
            if (choseItem == null)
            {
                return;
            }

            ViewModel.SelectedUser = choseItem as User;
            userEntry.Text = String.Empty;
        }

        private async void onDelegateClicked(object sender, EventArgs e)
        {
            if (ViewModel.SelectedUser == null)
            {
                UserDialogs.Instance.Toast(Properties.Resources.SpecifyUser);
                return;
            }

            // The view model returns whether delegation succeeded; the toast is the only failure
            // feedback.
            var success = await ViewModel.DelegateRights().
                ExecuteWithLoading(Properties.Resources.DelegatingRights);

            if (success)
            {
                await Navigation.PopPopupAsync();
            }
            else
            {
                UserDialogs.Instance.Toast(Properties.Resources.
                    ErrorWhileDelegatingRights);
            }
        }
    }
}
