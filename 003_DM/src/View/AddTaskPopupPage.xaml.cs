/*
 * Popup page for adding or editing a task on a document: it collects a performer, co-performers,
 * observers and the task text, then asks the view model to add or save it. On phones it rebuilds
 * the resolution grid whenever the reported orientation changes, and in landscape it collapses the
 * date-and-users row while the text editor has focus. Each user entry filters the loaded users by
 * name prefix. An empty entry opens a picker with all users, one match is chosen directly, and
 * several matches open a picker with just those. After a successful save it sends one of three
 * MessagingCenter messages, chosen by where it was opened from, and then closes itself.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DM.View.Cell;
using DM.Model;
using Common.CoreStandard;
using Acr.UserDialogs;
using DM.Properties;
using DM.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Tools;

namespace DM.View
{
    public partial class AddTaskPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Fields

        private const int _toggleLineLength = 20;
        private const int _attachmentsLength = 100;

        /// <summary>
        /// Width of every grid column built for phones, in both orientations.
        /// </summary>
        private const int _columnWidth = 300;
        private const int _rowHeightPhone = 200;
        private const int _rowHeightTablet = 300;

        private double _width;
        private double _height;

        /// <summary>
        /// Orientation the layout was last built for. It starts at the enum's default value, so if
        /// the device already reports that value the first size allocation keeps the layout from
        /// initView.
        /// </summary>
        private DeviceOrientation _orientation;

        #endregion
        #region Controls

        /// <summary>
        /// First row of the phone landscape layout, which is the one collapsed while editing. It is
        /// null in portrait and until the first landscape rebuild, because initView creates rows
        /// without keeping a reference.
        /// </summary>
        private RowDefinition _dateAndUsersRow;

        #endregion

        #region Properties

        public AddResolutionViewModel ViewModel;

        #endregion

        #region Constructor

        public AddTaskPopupPage(AddResolutionViewModel viewModel)
        {
            // InitializeComponent must run first so the named controls used below exist.
            InitializeComponent();

            ViewModel = viewModel;
            BindingContext = ViewModel;

            initView();

            if (ViewModel.Performer != null)
            {
                // Raising the flag stops onPerformerTextChanged from treating this programmatic
                // text as a user edit and clearing the performer just shown.
                _initPerformer = true;
                performerEntry.Text = ViewModel.Performer.Name;
                _initPerformer = false;
            }
        }

        #endregion


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Users are reloaded each time the page appears, and every user lookup filters
            // AllUsers.
            await ViewModel.LoadUsers();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            DeviceOrientation newOrientation = DependencyService.Get<IDeviceOrientationProvider>().GetOrientation();

            // Size allocation fires often, for example when the keyboard appears, so the grid is
            // rebuilt only when the orientation really changes. On tablets only the new
            // orientation is recorded and the layout is left alone.
            if (newOrientation == _orientation)
            {
                return;
            }

            _orientation = newOrientation;

            int childRowHeight = Device.Idiom == TargetIdiom.Phone ? _rowHeightPhone : _rowHeightTablet;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Definitions and the text panel are removed before being re-added, so repeated
                // rotations don't pile up columns, rows or duplicate children.
                resolutionGrid.ColumnDefinitions.Clear();
                resolutionGrid.RowDefinitions.Clear();
                resolutionGrid.Children.Remove(resolutionTextPanel);

                // Cleared so the editor focus handlers do nothing in portrait.
                _dateAndUsersRow = null;

                if (_orientation == DeviceOrientation.Landscape)
                {
                    resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_columnWidth) });

                    _dateAndUsersRow = new RowDefinition { Height = new GridLength(childRowHeight) };
                    resolutionGrid.RowDefinitions.Add(_dateAndUsersRow);
                    resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(childRowHeight) });

                    // Landscape stacks the two panels in one column: the text panel sits at column
                    // 0, row 1, under the collapsible row.
                    resolutionGrid.Children.Add(resolutionTextPanel, 0, 1);
                }
                else
                {
                    resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_columnWidth) });
                    resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_columnWidth) });
                    resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(childRowHeight) });

                    // Portrait places the panels side by side in one row, with the text panel at
                    // column 1, row 0.
                    resolutionGrid.Children.Add(resolutionTextPanel, 1, 0);
                }
            }
        }

        #region Methods
        private void initView()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Initial phone layout uses the stacked arrangement, with two rows of phone
                // height.
                resolutionGrid.ColumnDefinitions.Clear();
                resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(_columnWidth)
                });

                resolutionGrid.RowDefinitions.Clear();
                resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeightPhone) });
                resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeightPhone) });

                resolutionGrid.Children.Remove(resolutionTextPanel);
                resolutionGrid.Children.Add(resolutionTextPanel, 0, 1);
            }

            resolutionEditor.Focused += (s, e) =>
            {
                // Collapsing the upper row to height 0 leaves the screen to the editor while the
                // keyboard is open in landscape.
                if (Device.Idiom == TargetIdiom.Phone && _orientation == DeviceOrientation.Landscape && _dateAndUsersRow != null)
                {
                    _dateAndUsersRow.Height = new GridLength(0);
                }
            };

            resolutionEditor.Unfocused += (s, e) =>
            {
                // Restores the phone row height whenever a kept row exists, without checking the
                // current orientation.
                if (Device.Idiom == TargetIdiom.Phone && _dateAndUsersRow != null)
                {
                    _dateAndUsersRow.Height = new GridLength(_rowHeightPhone);
                }
            };
        }

        #region UI Events
        /// <summary>
        /// True only while the constructor writes the performer's name into the entry.
        /// </summary>
        bool _initPerformer;

        private async void onEnterPerformerTapped(object sender, EventArgs e)
        {
            // Tapping while a performer is set acts as a clear button and skips the search.
            if (ViewModel.Performer != null)
            {
                ViewModel.Performer = null;
                performerEntry.Text = string.Empty;
                return;
            }

            string text = performerEntry.Text;

            if (string.IsNullOrEmpty(text))
            {
                await Navigation.PushPopupAsync(new UsersPage(this.ViewModel.AllUsers, new Command(choosePerformer)));
                return;
            }

            var users = new List<User>();

            foreach (var user in this.ViewModel.AllUsers)
            {
                // Case-insensitive prefix match. For example, "an" matches "Anna" and "Andrew" and
                // opens a picker with both, while "ann" matches only "Anna" and selects her at
                // once.
                if (user.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                {
                    users.Add(user);
                }
            }

            if (users.Count == 0)
            {
                // With no match nothing happens and no message is shown.
                return;
            }
            else if (users.Count == 1)
            {
                choosePerformer(users[0]);
            }
            else
            {
                await Navigation.PushPopupAsync(new UsersPage(users, new Command(choosePerformer)));
            }
        }

        private void onEnterCoPerformersTapped(object sender, EventArgs e)
        {
            onEnterUserTapped(coPerformersEntry.Text, chooseCoPerformer);
        }

        private void onEnterObserversTapped(object sender, EventArgs e)
        {
            onEnterUserTapped(observersEntry.Text, chooseObserver);
        }

        /// <summary>
        /// Same search as the performer entry but without the clear-on-tap step. The chosen User is
        /// passed to the given command.
        /// </summary>
        private async void onEnterUserTapped(string text, Action<object> command)
        {
            if (string.IsNullOrEmpty(text))
            {
                await Navigation.PushPopupAsync(new UsersPage(this.ViewModel.AllUsers, new Command(command)));
                return;
            }

            var users = new List<User>();

            foreach (var user in this.ViewModel.AllUsers)
            {
                if (user.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                {
                    users.Add(user);
                }
            }

            if (users.Count == 0)
            {
                return;
            }
            else if (users.Count == 1)
            {
                command(users[0]);
            }
            else
            {
                await Navigation.PushPopupAsync(new UsersPage(users, new Command(command)));
            }
        }

        void OnCoPerformerSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps rows from staying highlighted after a tap.
            choseCoPerformersListView.SelectedItem = null;
        }

        void OnObserverSelected(object sender, SelectedItemChangedEventArgs e)
        {
            choseObserversListView.SelectedItem = null;
        }

        private void onListTapping(object sender, MR.Gestures.TapEventArgs e)
        {
            // Tapping the list area removes focus from every input, which also fires the editor's
            // Unfocused handler and restores the row height.
            planDate.Unfocus();
            performerEntry.Unfocus();
            coPerformersEntry.Unfocus();
            observersEntry.Unfocus();
            resolutionEditor.Unfocus();
        }

        private void onDeleteCoPerformerTapped(object sender, EventArgs eventArgs)
        {
            // Each delete icon's binding context is the UserViewModel of its row.
            var userToDelete = (sender as Image).BindingContext as UserViewModel;
            ViewModel.CoPerformers.Remove(userToDelete);
        }

        private void onDeleteObserverTapped(object sender, EventArgs eventArgs)
        {
            var userToDelete = (sender as Image).BindingContext as UserViewModel;
            ViewModel.Observers.Remove(userToDelete);
        }

        private void choosePerformer(object choseItem)
        {
            if (choseItem == null)
            {
                return;
            }

            var user = choseItem as User;
            // Text is set before Performer on purpose. Performer is still null when the text
            // change fires, so onPerformerTextChanged does not clear the new choice.
            performerEntry.Text = user.Name;
            ViewModel.Performer = user;
        }

        private void chooseCoPerformer(object choseItem)
        {
            chooseUser(choseItem, ViewModel.CoPerformers, coPerformersEntry);
        }

        private void chooseObserver(object choseItem)
        {
            chooseUser(choseItem, ViewModel.Observers, observersEntry);
        }

        private void chooseUser(object choseItem, ObservableCollectionFast<UserViewModel> users, Entry entry)
        {
            if (choseItem == null)
            {
                return;
            }

            // The choice is wrapped in a new UserViewModel, so duplicates are found by Id rather
            // than by reference.
            var user = new UserViewModel(choseItem as User);

            if (ViewModel.GetuserById(users, user.Id) != null)
            {
                // On a duplicate the entry text is kept and the list is left unchanged.
                UserDialogs.Instance.Toast(DM.Properties.Resources.UserIsAlreadyInList);
                return;
            }

            entry.Text = string.Empty;
            // Inserting at index 0 shows the newest user at the top of the list.
            users.Insert(0, user);
        }

        public async void onAddResolutionClicked(object sender, EventArgs e)
        {
            // Performer is checked before text, so only the first missing field is reported.
            if (ViewModel.Performer == null)
            {
                UserDialogs.Instance.Toast(DM.Properties.Resources.SpecifyPerformer);
                return;
            }
            if (string.IsNullOrEmpty(resolutionEditor.Text))
            {
                UserDialogs.Instance.Toast(DM.Properties.Resources.SpecifyTaskText);
                return;
            }

            UserDialogs.Instance.ShowLoading(ViewModel.EditMode ? DM.Properties.Resources.SavingTask : DM.Properties.Resources.AddingTask);
            // EditMode chooses between saving an existing task and adding a new one. The loading
            // indicator is hidden whatever the result.
            bool saved = ViewModel.EditMode ? await ViewModel.SaveResolutionNewScheme() : await ViewModel.AddResolutionNewScheme();
            UserDialogs.Instance.HideLoading();

            if (saved)
            {
                // If the topmost modal page is DocumentsMainPage, the folders are reloaded.
                // Otherwise a positive responsible resolution id that differs from the document's
                // own triggers a responsible change, and any other case refreshes the document
                // details.
                if (Navigation.ModalStack.LastOrDefault() is DocumentsMainPage)
                {
                    MessagingCenter.Send<ApplicationBase>(ApplicationBase.Current, "ReloadFoldersAction");
                }
                else if (ViewModel.ResponsibleResolutionId > 0 && ViewModel.ResponsibleResolutionId != ViewModel.DocumentViewModel.ResponsibleResolutionId)
                {
                    MessagingCenter.Send<ApplicationBase, int>(ApplicationBase.Current, "ChangeResponsibleAction", ViewModel.ResponsibleResolutionId);
                }
                else
                {
                    MessagingCenter.Send<ApplicationBase, bool>(ApplicationBase.Current, "DocumentDetailsUpdatedAction", true);
                }

                // The popup closes only on success, and on failure it stays open with an error
                // toast.
                await Navigation.PopPopupAsync();
            }
            else
            {
                UserDialogs.Instance.Toast(ViewModel.EditMode ? DM.Properties.Resources.ErrorWhileSavingTask : DM.Properties.Resources.ErrorWhileAddingTask);
            }
        }

        private void onPerformerTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit after a performer is chosen drops that performer, so the entry never shows
            // a name that differs from the chosen user. Clearing the text raises this handler
            // again, but Performer is already null, so it stops there.
            if (ViewModel.Performer != null && !_initPerformer)
            {
                ViewModel.Performer = null;
                performerEntry.Text = string.Empty;
            }
        }

        #endregion
        #endregion
    }
}
