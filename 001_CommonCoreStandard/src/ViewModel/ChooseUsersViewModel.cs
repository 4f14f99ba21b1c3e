/*
 * Keeps the full user list and a filtered copy for a picker, along with a placeholder and selected
 * objects for binding. FilterUsers matches names on a worker task and applies the result on the
 * caller's synchronization context. It holds one CancellationTokenSource, so a newer call cancels
 * the older run.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Tools;

namespace Common.CoreStandard.ViewModel
{
	public class ChooseUsersViewModel : BaseViewModel
	{
		private ObservableCollectionFast<UserSelectableViewModel> _allUsers = new ObservableCollectionFast<UserSelectableViewModel>();
		private ObservableCollectionFast<UserSelectableViewModel> _filteredUsers = new ObservableCollectionFast<UserSelectableViewModel>();

		private string _placeholder;
		private ObservableCollection<object> _selectedObjects = new ObservableCollection<object>();

		private CancellationTokenSource _lastCancelSource;

		#region Properties

		public string Placeholder
		{
			get => _placeholder;
			set => SetPropertyChanged(ref _placeholder, value);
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

		public ObservableCollection<object> SelectedObjects
		{
			get => _selectedObjects;
			set => SetPropertyChanged(ref _selectedObjects, value);
		}

		#endregion

		#region Implementation

		public async void FilterUsers(string text = "")
		{
			// The previous run is cancelled at once, so its result is discarded.
			_lastCancelSource?.Cancel();

			_lastCancelSource = new CancellationTokenSource();
			var cancelToken = _lastCancelSource.Token;

			try
			{
				// FromCurrentSynchronizationContext throws when the caller has no synchronization
				// context, so FilterUsers must be called from a thread that has one.
				await Task.Factory.StartNew(() =>
				{
					return filterUsers(text, AllUsers);
				}, cancelToken).ContinueWith(t =>
				{
					if (t.IsFaulted || t.IsCanceled)
					{
						return;
					}

					// FilteredUsers is not reassigned; only its contents are reset from the
					// result.
					FilteredUsers.Reset(t.Result);
				}, cancelToken, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (TaskCanceledException)
			{
			}
		}

		private ObservableCollectionFast<UserSelectableViewModel> filterUsers(string searchText, ObservableCollectionFast<UserSelectableViewModel> allUsers)
		{
			if (searchText == null)
			{
				searchText = string.Empty;
			}

			var filtered = new ObservableCollectionFast<UserSelectableViewModel>();

			if (!String.IsNullOrEmpty(searchText))
			{
				foreach (var userSelectableViewModel in allUsers)
				{
					// For example, the query "an" matches "Anna" and "Dan", ignoring case, while a
					// user with a null Name never matches.
					var isUserNameMatch = userSelectableViewModel.Name != null
						&& userSelectableViewModel.Name.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1;

					if (isUserNameMatch)
					{
						filtered.Add(userSelectableViewModel);
					}
				}
			}
			else
			{
				// A null or empty query copies every user.
				filtered.AddRangeTop(allUsers);
			}

			return new ObservableCollectionFast<UserSelectableViewModel>(filtered);
		}

		#endregion
	}
}
