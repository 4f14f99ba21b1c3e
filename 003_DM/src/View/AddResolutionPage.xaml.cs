/*
 * Lets the user build or edit a resolution (a task) in a popup. The user picks performers from the
 * view model's users, flags one as responsible or as needing approval, enters the task text and
 * submits. On phones the grid layout is rebuilt when the orientation changes, and in portrait the
 * top row collapses while the text editor has focus. Submitting checks the inputs and calls the
 * view model's save or add. It then sends one of three MessagingCenter messages and closes the
 * popup. Every handler reads or changes the shared ViewModel.Performers collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.CoreStandard;
using Common.CoreStandard.Interfaces;
using DM.Model;
using DM.View.Cell;
using DM.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using DM.Properties;

namespace DM.View
{
    public partial class AddResolutionPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        const int _toggleLineLength = 20;
        const int _attachmentsLength = 100;
        /// <summary>
        /// Width of each grid column, used in both the portrait and the landscape phone layouts.
        /// </summary>
        const int _columnWidth = 250;
        /// <summary>
        /// Row heights for phone and tablet; on tablets the rows from the XAML are never replaced,
        /// so only the phone value is applied in this code.
        /// </summary>
        const int _rowHeightPhone = 200;
        const int _rowHeightTablet = 300;

        private double _width;
        private double _height;
        /// <summary>
        /// Last orientation acted on; it starts at the enum's default value, so the first layout
        /// pass rebuilds the grid only if the reported orientation differs from it.
        /// </summary>
        private DeviceOrientation _orientation;
        /// <summary>
        /// Top grid row in the phone portrait layout, or null otherwise; it stays null after
        /// initView, so the editor focus handlers do nothing until OnSizeAllocated has built a
        /// portrait layout.
        /// </summary>
        private RowDefinition _dateAndUsersRow;
        public AddResolutionViewModel ViewModel;

        public AddResolutionPage(AddResolutionViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            BindingContext = ViewModel;

            initView();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Users are reloaded each time the popup appears, not only when the page is built.
            await ViewModel.LoadUsers();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var orientation = DependencyService.Get<IDeviceOrientationProvider>().GetOrientation();
            // OnSizeAllocated fires on many size changes, so the grid is rebuilt only when the
            // orientation has actually changed.
            if (orientation == _orientation)
                return;

            _orientation = orientation;
            var rowsHeight = Device.Idiom == TargetIdiom.Phone ? _rowHeightPhone : _rowHeightTablet;

            // Tablets still record the new orientation but keep their XAML layout.
            if (Device.Idiom != TargetIdiom.Phone)
                return;

            // The old definitions are cleared and the text panel detached before re-adding it;
            // resetting _dateAndUsersRow means landscape has no collapsible row.
            resolutionGrid.ColumnDefinitions.Clear();
            resolutionGrid.RowDefinitions.Clear();
            resolutionGrid.Children.Remove(resolutionTextPanel);
            _dateAndUsersRow = null;

            //portret
            if (orientation == DeviceOrientation.Portrait)
            {
                // Portrait uses one column and two rows, with the text panel in row 1 below the
                // date and users.
                resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = _columnWidth });

                _dateAndUsersRow = new RowDefinition { Height = rowsHeight };
                resolutionGrid.RowDefinitions.Add(_dateAndUsersRow);
                resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = rowsHeight });

                resolutionGrid.Children.Add(resolutionTextPanel, 0, 1);
            }
            else //landscape
            {
                // Landscape uses two columns and one row, with the text panel in column 1 beside
                // the date and users.
                resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = _columnWidth });
                resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = _columnWidth });

                resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = rowsHeight });

                resolutionGrid.Children.Add(resolutionTextPanel, 1, 0);
            }
        }

        private void initView()
        {
            // Starts phones in the one-column, two-row portrait arrangement with phone row
            // heights.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                resolutionGrid.ColumnDefinitions.Clear();
                resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = _columnWidth });
                resolutionGrid.RowDefinitions.Clear();
                resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = _rowHeightPhone });
                resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = _rowHeightPhone });
                resolutionGrid.Children.Remove(resolutionTextPanel);
                resolutionGrid.Children.Add(resolutionTextPanel, 0, 1);
            }
            
            resolutionEditor.Focused += (s, e) =>
            {
                // Collapses the top row to zero height only on a phone in portrait while the
                // editor has focus.
                if (Device.Idiom == TargetIdiom.Phone && 
                    _orientation == DeviceOrientation.Portrait && 
                    _dateAndUsersRow != null)
                {
                    _dateAndUsersRow.Height = 0;
                }
            };
            
            resolutionEditor.Unfocused += (s, e) =>
            {
                // Restores the row in any orientation; in landscape _dateAndUsersRow is null, so
                // nothing happens.
                if (Device.Idiom == TargetIdiom.Phone && _dateAndUsersRow != null)
                {
                    _dateAndUsersRow.Height = _rowHeightPhone;
                }
            };
        }

        /// <summary>
        /// Empty text opens the full user list; otherwise names are matched by case-insensitive
        /// prefix. No match does nothing, one match is added at once, and several open a filtered
        /// list. For example, "an" matching "Anna" and "Andrew" opens a popup with those two.
        /// </summary>
        async void onEnterUserTapped(object sender, EventArgs e)
        {
            var text = userEntry.Text;
            if(string.IsNullOrEmpty(text))
            {
                await Navigation.PushPopupAsync(new UsersPage(ViewModel.AllUsers, new Command(chooseUser)), true);
                return;
            }

            var users = new List<User>();
            foreach(var user in ViewModel.AllUsers)
                if (user.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                    users.Add(user);

            if (users.Count == 0)
                return;

            if (users.Count == 1)
                chooseUser(users[0]);
            else
                await Navigation.PushPopupAsync(new UsersPage(users, new Command(chooseUser)), true);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps a row from staying highlighted and lets it be tapped
            // again.
            choseUsersListView.SelectedItem = null;
        }

        private void onListTapping(object sender, MR.Gestures.TapEventArgs e)
        {
            // Unfocusing the editor also fires its Unfocused handler, which restores a collapsed
            // top row.
            planDate.Unfocus();
            userEntry.Unfocus();
            resolutionEditor.Unfocus();
        }

        private void onDeleteUserTapped(object sender, EventArgs eventArgs)
        {
            // The sender must be an Image whose binding context is a performer, or the cast yields
            // null.
            var performer = (sender as Image).BindingContext as ResolutionPerformerViewModel;
            ViewModel.Performers.Remove(performer);
        }

        private void onResponsibleTapped(object sender, EventArgs eventArgs)
        {
            var performer = (sender as Image).BindingContext as ResolutionPerformerViewModel;
            setResponsible(performer);
        }

        private void setResponsible(ResolutionPerformerViewModel performer)
        {
            // While the view model reports a responsible performer, tapping that performer again
            // does not clear the flag.
            if (ViewModel.HasResponsible && performer.IsResponsible)
                return;

            performer.IsResponsible = !performer.IsResponsible;
            if (performer.IsResponsible)
            {
                // Keeps at most one responsible performer. For example, if A is responsible and B
                // is tapped, B becomes true and this loop sets A to false.
                foreach (var user in ViewModel.Performers)
                    user.IsResponsible = user.Id == performer.Id;
            }
        }

        private void onControlTapped(object sender, EventArgs eventArgs)
        {
            var performer = (sender as Image).BindingContext as ResolutionPerformerViewModel;
            // Only new performers can toggle approval; switching it on when nobody is responsible
            // makes this performer responsible.
            if(performer.IsNew)
            {
                performer.NeedApprove = !performer.NeedApprove;
                if (performer.NeedApprove && !ViewModel.Performers.Any(p => p.IsResponsible))
                    setResponsible(performer);
            }
        }

        private void removeUser(object userId)
        {
            int indexToRemove = -1;
            for (int i = 0; i < ViewModel.Performers.Count; i++)
            {
                // Casting to string throws for a non-string argument; only the first performer
                // with a matching Id is removed, and nothing happens when none match.
                if ((string)userId == ViewModel.Performers[i].Id)
                {
                    indexToRemove = i;
                    break;
                }
            }

            if (indexToRemove >= 0)
                ViewModel.Performers.RemoveAt(indexToRemove);
        }

        /// <summary>
        /// Callback for both the UsersPage command and a direct single match; null means nothing
        /// was chosen.
        /// </summary>
        private void chooseUser(object choseItem)
        {
            if (choseItem == null)
                return;

            var newPerformer = new ResolutionPerformerViewModel(choseItem as User);
            // Duplicates are detected by Id, shown as a toast, and not added.
            if (ViewModel.GetPerformerById(ViewModel.Performers, newPerformer.Id) != null)
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast(Properties.Resources.UserIsAlreadyInList);
                return;
            }

            userEntry.Text = string.Empty;
            // New performers go to the top of the list, and the search entry is cleared.
            ViewModel.Performers.Insert(0, newPerformer);
        }

        public async void onAddResolutionClicked(object sender, EventArgs e)
        {
            if(ViewModel.Performers.Count == 0)
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast(Properties.Resources.SpecifyPerformers);
                return;
            }

            if(string.IsNullOrEmpty(resolutionEditor.Text))
            {
                UserDialogs.Instance.Toast(Properties.Resources.SpecifyTaskText);
                return;
            }

            UserDialogs.Instance.ShowLoading(ViewModel.EditMode ? Properties.Resources.SavingTask : Properties.Resources.AddingTask);

            // Edit mode saves the existing resolution; otherwise a new one is added. Both return a
            // success flag.
            var res = ViewModel.EditMode ?
                await ViewModel.SaveResolution() :
                await ViewModel.AddResolution(null);

            UserDialogs.Instance.HideLoading();
            if (res)
            {
                // The message depends on context: a folder reload when DocumentsMainPage is the
                // top modal page, otherwise a responsible change when the new responsible
                // resolution id is set and differs from the document's, otherwise a details
                // update.
                if (Navigation.ModalStack.LastOrDefault() is DocumentsMainPage)
                {
                    MessagingCenter.Send(ApplicationBase.Current, "ReloadFoldersAction");
                }
                else if (ViewModel.ResponsibleResolutionId > 0 &&
                    ViewModel.ResponsibleResolutionId != ViewModel.DocumentViewModel.ResponsibleResolutionId)
                {
                    MessagingCenter.Send(ApplicationBase.Current, "ChangeResponsibleAction", ViewModel.ResponsibleResolutionId);
                }
                else
                {
                    MessagingCenter.Send(ApplicationBase.Current, "DocumentDetailsUpdatedAction", true);
                }

                // The popup closes only on success; on failure it stays open with an error toast.
                await Navigation.PopPopupAsync();
            }
            else
                UserDialogs.Instance.Toast(ViewModel.EditMode ? Properties.Resources.ErrorWhileSavingTask : Properties.Resources.ErrorWhileAddingTask);
        }
    }
}
