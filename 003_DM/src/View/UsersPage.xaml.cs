/*
 * Popup that lists users and, when one is selected, passes it to a caller-supplied command if that
 * command accepts it, then closes itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DM.Model;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View
{
    public partial class UsersPage : PopupPage
    {
        private ICommand _chooseUserCommand;
        public UsersPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that InitializeComponent creates
        /// usersListView before its ItemsSource is set.
        /// </summary>
        public UsersPage(IEnumerable<User> users, ICommand chooseUserCommand) : this()
        {
            usersListView.ItemsSource = users;
            _chooseUserCommand = chooseUserCommand;
        }

        private async void OnUserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (_chooseUserCommand.CanExecute(e.SelectedItem))
            {
                _chooseUserCommand.Execute(e.SelectedItem);
            }

            // The popup closes whether or not the command accepted the selection.
            await Navigation.PopPopupAsync();
        }
    }
}
