/*
 * Runs a modal task form: the user picks a performer, adds co-performers and observers from the
 * view model's user list, enters the task text, and then adds or saves the task through the view
 * model. User lookup filters AllUsers by a case-insensitive name prefix. A single match is taken
 * at once, while several matches open a UsersPage popup whose Command calls back into the matching
 * choose method. On phones, resolutionGrid is rebuilt whenever the reported orientation changes,
 * and the date-and-users row collapses while the editor has focus. A successful save closes the
 * modal and sends one of three MessagingCenter messages.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Common.CoreStandard;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Tools;
using DM.Model;
using DM.Properties;
using DM.ViewModel;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace DM.View
{
  public partial class AddTaskPage
  {
    #region Fields

    private const int _toggleLineLength = 20;
    private const int _attachmentsLength = 100;
    /// <summary>
    /// Fixed height of the text panel's row on phones. OnSizeAllocated picks between this value and
    /// the tablet one by idiom.
    /// </summary>
    private const int _rowHeightPhone = 200;
    private const int _rowHeightTablet = 300;
    private double _width;
    private double _height;
    /// <summary>
    /// The orientation last applied to the layout. It starts at the enum's default value, so the
    /// first size allocation is compared against that default.
    /// </summary>
    private DeviceOrientation _orientation;
    /// <summary>
    /// The Auto-height row that holds dateAndUsersGrid in the phone portrait layout. It is null in
    /// landscape and before the first portrait rebuild, and the focus handlers check for that.
    /// </summary>
    private RowDefinition _dateAndUsersRow;
    /// <summary>
    /// Raised only while the constructor writes the performer's name, so onPerformerTextChanged
    /// does not clear the performer that was just shown.
    /// </summary>
    private bool _initPerformer = false;

    #endregion

    #region Constructors

    public AddTaskPage(AddResolutionViewModel viewModel) : base(viewModel)
    {
      InitializeComponent();
      initView();

      // Setting Text raises TextChanged, which would otherwise reset Performer to null straight
      // away.
      if (ViewModel.Performer != null)
      {
        _initPerformer = true;
        performerEntry.Text = ViewModel.Performer.Name;
        _initPerformer = false;
      }
    }

    #endregion

    #region Properties

    #region Public

    #endregion

    #endregion

    #region Methods

    #region public

    protected async override void OnAppearing()
    {
      base.OnAppearing();

      // Users are reloaded on every appearance, and all lookup handlers search AllUsers.
      await ViewModel.LoadUsers();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);

      var phoneOrientation = DependencyService.Get<IDeviceOrientationProvider>().GetOrientation();
      // OnSizeAllocated fires often, so the grid is rebuilt only when the orientation actually
      // differs from the one last applied.
      if (phoneOrientation != _orientation)
      {
        _orientation = phoneOrientation;

        var rowHeight = Device.Idiom == TargetIdiom.Phone ? _rowHeightPhone : _rowHeightTablet;

        if (Device.Idiom == TargetIdiom.Phone)
        {
          // The panel is removed and the row reference dropped before rebuilding, so the panel can
          // be re-added at its new cell and the focus handlers ignore the row in landscape.
          resolutionGrid.ColumnDefinitions.Clear();
          resolutionGrid.RowDefinitions.Clear();
          resolutionGrid.Children.Remove(resolutionTextPanel);
          _dateAndUsersRow = null;

          // Portrait stacks an Auto row for date and users above a fixed row for the text panel
          // (200 on a phone). Landscape places the panel in the second of two equal columns.
          if (phoneOrientation == DeviceOrientation.Portrait)
          {
            resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _dateAndUsersRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
            resolutionGrid.RowDefinitions.Add(_dateAndUsersRow);
            resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight, GridUnitType.Absolute) });
            resolutionGrid.Children.Add(resolutionTextPanel, 0, 1);
          }
          else
          {
            resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            resolutionGrid.Children.Add(resolutionTextPanel, 1, 0);
          }
        }
      }
    }

    #endregion

    #region Private

    private void initView()
    {
      // Gives phones an initial two-row layout before any size allocation. _dateAndUsersRow stays
      // null here, so the focus handlers do nothing until OnSizeAllocated runs.
      if (Device.Idiom == TargetIdiom.Phone)
      {
        resolutionGrid.ColumnDefinitions.Clear();
        resolutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        resolutionGrid.RowDefinitions.Clear();
        resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeightPhone, GridUnitType.Absolute) });
        resolutionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeightPhone, GridUnitType.Absolute) });
        resolutionGrid.Children.Remove(resolutionTextPanel);
        resolutionGrid.Children.Add(resolutionTextPanel, 0, 1);
      }

      // Focusing the editor in phone portrait shrinks the date-and-users row to zero and hides its
      // grid, handing that space to the editor.
      resolutionEditor.Focused += (s, e) => 
      {
        if (Device.Idiom == TargetIdiom.Phone && _orientation == DeviceOrientation.Portrait && _dateAndUsersRow != null)
        {
          _dateAndUsersRow.Height = new GridLength(0, GridUnitType.Absolute);
          dateAndUsersGrid.IsVisible = false;
        }
      };

      // This restores the Auto height without checking orientation. In landscape the row is null,
      // so nothing changes.
      resolutionEditor.Unfocused += (s, e) => 
      {
        if (Device.Idiom == TargetIdiom.Phone && _dateAndUsersRow != null)
        {
          _dateAndUsersRow.Height = new GridLength(1, GridUnitType.Auto);
          dateAndUsersGrid.IsVisible = true;
        }
      };
    }

    private async void onEnterPerformerTapped(object sender, EventArgs e)
    {
      // When a performer is already chosen, tapping acts as a clear instead of a search.
      if (ViewModel.Performer != null)
      {
        ViewModel.Performer = null;
        performerEntry.Text = string.Empty;
        return;
      }

      var text = performerEntry.Text;

      if (string.IsNullOrEmpty(text))
      {
        await Navigation.PushPopupAsync(new UsersPage(ViewModel.AllUsers, new Command(choosePerformer)));
      }
      else
      {
        var all = new System.Collections.Generic.List<User>();

        foreach (var us in ViewModel.AllUsers)
        {
          // For example, "an" matches "Anna" and "Andrew" but not "Dan".
          if (us.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
          {
            all.Add(us);
          }
        }

        if (all.Count == 0)
        {
          // not found
          return;
        }
        else if (all.Count == 1)
        {
          // A single match is applied directly, with no popup.
          choosePerformer(all[0]);
        }
        else
        {          
          await Navigation.PushPopupAsync(new UsersPage(all, new Command(choosePerformer)));
        }
      }      
    }

    private void onEnterCoPerformersTapped(object sender, EventArgs e)
      => onEnterUserTapped(coPerformersEntry.Text, chooseCoPerformer);

    private void onEnterObserversTapped(object sender, EventArgs e) 
      => onEnterUserTapped(observersEntry.Text, chooseObserver);

    /// <summary>
    /// Uses the same lookup as the performer, minus the clear-on-tap step. The command adds the
    /// chosen user to a list.
    /// </summary>
    private async void onEnterUserTapped(string text, Action<object> command)
    {
      if (string.IsNullOrEmpty(text))
      {
        await Navigation.PushPopupAsync(new UsersPage(ViewModel.AllUsers, new Command(command)));
      }
      else
      {
        var all = new System.Collections.Generic.List<User>();

        foreach (var us in ViewModel.AllUsers)
        {
          if (us.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
          {
            all.Add(us);
          }
        }

        if (all.Count == 0)
        {
          // not found
          return;
        }
        else if (all.Count == 1)
        {
          command(all[0]);
        }
        else
        {          
          await Navigation.PushPopupAsync(new UsersPage(all, new Command(command)));
        }
      }
    }

    private void OnCoPerformerSelected(object sender, SelectedItemChangedEventArgs e)
    {
      // Clears the selection straight after it is made, so no row stays selected.
      choseCoPerformersListView.SelectedItem = null;
    }

    private void OnObserverSelected(object sender, SelectedItemChangedEventArgs e)
    {
      choseObserversListView.SelectedItem = null;
    }

    /// <summary>
    /// Takes focus from every input. This also fires the editor's Unfocused handler, which restores
    /// the collapsed row.
    /// </summary>
    private void onListTapping(object sender, MR.Gestures.TapEventArgs e)
    {
      planDate.Unfocus();
      performerEntry.Unfocus();
      coPerformersEntry.Unfocus();
      observersEntry.Unfocus();
      resolutionEditor.Unfocus();
    }

    private void onDeleteCoPerformerTapped(object sender, EventArgs eventArgs)
    {
      // The image's BindingContext is its row's UserViewModel. Removing it from the bound
      // collection drops that row.
      var usr = (sender as Image).BindingContext as UserViewModel;
      ViewModel.CoPerformers.Remove(usr);
    }

    private void onDeleteObserverTapped(object sender, EventArgs eventArgs)
    {
      var usr = (sender as Image).BindingContext as UserViewModel;
      ViewModel.Observers.Remove(usr);
    }

    private void choosePerformer(object choseItem)
    {
      if (choseItem == null)
      {
        return;
      }

      // Text is set before Performer so the TextChanged handler still sees a null performer. With
      // the order reversed, it would clear the new choice.
      var choose = choseItem as User;

      performerEntry.Text = choose.Name;
      ViewModel.Performer = choose;
    }

    private void chooseCoPerformer(object choseItem)
      => chooseUser(choseItem, ViewModel.CoPerformers, coPerformersEntry);

    private void chooseObserver(object choseItem)
      => chooseUser(choseItem, ViewModel.Observers, observersEntry);

    private void chooseUser(object choseItem, ObservableCollectionFast<UserViewModel> users, Entry entry)
    {
      if (choseItem == null)
      {
        return;
      }

      // A fresh wrapper is created, so duplicates are found by Id through GetuserById rather than
      // by reference. A repeat only shows a toast.
      var choose = new UserViewModel(choseItem as User);

      if (ViewModel.GetuserById(users, choose.Id) != null)
      {
        UserDialogs.Instance.Toast(Properties.Resources.UserIsAlreadyInList);
        return;
      }

      entry.Text = string.Empty;
      // The search text is cleared, and the user is inserted at index 0 so the newest entry
      // appears first.
      users.Insert(0, choose);
    }

    public async void onAddResolutionClicked(object sender, EventArgs e)
    {
      // Checks run performer first, then text. Each failure shows a toast and returns before any
      // loading dialog appears.
      if (ViewModel.Performer == null)
      {
        UserDialogs.Instance.Toast(Properties.Resources.SpecifyPerformer);
        return;
      }

      if (String.IsNullOrEmpty(resolutionEditor.Text))
      {
        UserDialogs.Instance.Toast(Properties.Resources.SpecifyTaskText);
        return;
      }

      UserDialogs.Instance.ShowLoading(ViewModel.EditMode ? Properties.Resources.SavingTask : Properties.Resources.AddingTask);

      // EditMode chooses between saving and adding. The loading dialog is hidden before the result
      // is checked, whichever way it went.
      var success = ViewModel.EditMode ? await ViewModel.SaveResolutionNewScheme() : await ViewModel.AddResolutionNewScheme();

      UserDialogs.Instance.HideLoading();

      if (success)
      {
        await Navigation.PopModalAsync();

        if (ViewModel.IsIndependentTask)
        {
          MessagingCenter.Send(ApplicationBase.Current, "ReloadFoldersAction");
        }
        else
        {
          // If the view model's ResponsibleResolutionId is positive and differs from the
          // document's, the new id is broadcast. For example, 12 against 7 sends
          // ChangeResponsibleAction, while 0 falls through to DocumentDetailsUpdatedAction.
          if (ViewModel.ResponsibleResolutionId > 0 && ViewModel.ResponsibleResolutionId != ViewModel.DocumentViewModel.ResponsibleResolutionId)
          {
            MessagingCenter.Send(ApplicationBase.Current, "ChangeResponsibleAction", ViewModel.ResponsibleResolutionId);
          }
          else
          {
            MessagingCenter.Send(ApplicationBase.Current, "DocumentDetailsUpdatedAction", true);
          }
        }
      }
      else
      {
        UserDialogs.Instance.Toast(ViewModel.EditMode ? Properties.Resources.ErrorWhileSavingTask : Properties.Resources.ErrorWhileAddingTask);
      }
    }

    /// <summary>
    /// Editing the text after a performer is chosen clears both. The nested Text assignment raises
    /// this event again, but by then Performer is null, so it stops there.
    /// </summary>
    private void onPerformerTextChanged(object sender, TextChangedEventArgs e)
    {
      if (ViewModel.Performer != null && !_initPerformer)
      {
        ViewModel.Performer = null;
        performerEntry.Text = string.Empty;
      }
    }

    private void onCancelClicked(object sender, EventArgs e)
    {
      // The pop is not awaited, so the handler returns before the modal closes.
      Navigation.PopModalAsync();
    }

    #endregion

    #endregion
  }
}
