/*
 * Lets the user pick one User from a supplied collection, narrowing the list as text is typed. The
 * constructor stores the full collection in the view model and seeds the filtered list from it.
 * Each text change refilters through the view model. Picking an item raises OnUserChoosed with
 * that user and then pops the page.
 */
using System;
using Common.CoreStandard.Controls;
using Common.CoreStandard.Model;
using Common.CoreStandard.View;
using Common.CoreStandard.Properties;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseUserPage
    {
        public ChooseUserPage(Common.CoreStandard.Tools.ObservableCollectionFast<User> users, string title = null,
            string placeholder = null)
        {
            InitializeComponent();
            ViewModel.AllUsers = users;
            ViewModel.FilteredUsers.Reset(ViewModel.AllUsers);
            // A null or empty title or placeholder falls back to a localized resource string.
            ViewModel.Title = string.IsNullOrEmpty(title) ? Common.CoreStandard.Properties.Resources.ChooseUser : title;
            ViewModel.Placeholder = string.IsNullOrEmpty(placeholder) ? Common.CoreStandard.Properties.Resources.NotSpecifiedM : placeholder;
            filterEntry.Focus();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Repeats the constructor's focus request once the page has loaded.
            filterEntry.Focus();
        }

        void onTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ViewModel.FilterUsers(e.NewTextValue);
        }

        public event EventHandler<UserChooseEventArgs> OnUserChoosed;

        private async void OnUserSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // A null selection or an item that is not a User is ignored.
            if (e.SelectedItem == null)
            {
                return;
            }

            var user = e.SelectedItem as User;
            if (user == null)
            {
                return;
            }

            // Subscribers are notified before the page is popped.
            OnUserChoosed?.Invoke(this, new UserChooseEventArgs(user));
            await Navigation.PopAsync();
        }
    }
}
