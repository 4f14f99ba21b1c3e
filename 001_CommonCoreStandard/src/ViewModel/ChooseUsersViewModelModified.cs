using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard.Tools;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// ChooseUsersViewModel for the page with a search bar and a strip of the chosen users: the
	/// choice is kept as SelectedUsers instead of the token control's SelectedObjects.
	/// </summary>
	public class ChooseUsersViewModelModified : BaseViewModel
	{
		private ObservableCollectionFast<UserSelectableViewModel> _allUsers = new ObservableCollectionFast<UserSelectableViewModel>();
		private ObservableCollectionFast<UserSelectableViewModel> _filteredUsers = new ObservableCollectionFast<UserSelectableViewModel>();
		private ObservableCollection<UserSelectableViewModel> _selectedUsers = new ObservableCollection<UserSelectableViewModel>();

		private string _placeholder;
		private string _searchText;

		private CancellationTokenSource _lastCancelSource;

		#region Properties

		public string Placeholder
		{
			get => _placeholder;
			set => SetPropertyChanged(ref _placeholder, value);
		}

		public string SearchText
		{
			get => _searchText;
			set => SetPropertyChanged(ref _searchText, value);
		}

		public ObservableCollectionFast<UserSelectableViewModel> AllUsers
		{
			get => _allUsers;
			set => SetPropertyChanged(ref _allUsers, value);
		}

		public ObservableCollectionFast<UserSelectableViewModel> FilteredUsers
		{
			get => _filteredUsers;
			set => SetPropertyChanged(ref _filteredUsers, value);
		}

		public ObservableCollection<UserSelectableViewModel> SelectedUsers
		{
			get => _selectedUsers;
			set => SetPropertyChanged(ref _selectedUsers, value);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Same scheme as ChooseUsersViewModel.FilterUsers; call it from the UI thread.
		/// </summary>
		public async void FilterUsers(string text = "")
		{
			_lastCancelSource?.CancelAfter(200);

			_lastCancelSource = new CancellationTokenSource();
			var cancelToken = _lastCancelSource.Token;

			try
			{
				await Task.Factory.StartNew(() =>
				{
					return filterUsers(text, AllUsers);
				}, cancelToken).ContinueWith(t =>
				{
					if (t.IsFaulted || t.IsCanceled)
					{
						return;
					}

					FilteredUsers.Reset(t.Result);
				}, cancelToken, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (TaskCanceledException)
			{
			}
		}

		private ObservableCollectionFast<UserSelectableViewModel> filterUsers(string searchText, ObservableCollectionFast<UserSelectableViewModel> allUsers)
		{
			var filtered = new ObservableCollectionFast<UserSelectableViewModel>();

			if (string.IsNullOrEmpty(searchText))
			{
				filtered.AddRangeTop(allUsers);
				return filtered;
			}

			foreach (var user in allUsers)
			{
				if (user.Name != null && user.Name.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1)
				{
					filtered.Add(user);
				}
			}

			return filtered;
		}

		#endregion
	}
}
