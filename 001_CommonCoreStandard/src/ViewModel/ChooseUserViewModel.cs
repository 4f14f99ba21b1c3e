/*
 * Filters users by a search text for binding. FilterUsers cancels the previous run, builds a new
 * filtered list on the thread pool from AllUsers, then resets FilteredUsers with it on the
 * caller's synchronization context. filterUsers only reads AllUsers. _lastCancelSource is the one
 * piece of state shared between runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard.Model;
using Common.CoreStandard.Tools;

namespace Common.CoreStandard.ViewModel
{
	public class ChooseUserViewModel : BaseViewModel
	{
		private ObservableCollectionFast<User> _allUsers = new ObservableCollectionFast<User>();
		private ObservableCollectionFast<User> _filteredUsers = new ObservableCollectionFast<User>();

		private string _placeholder;

		private CancellationTokenSource _lastCancelSource;

		#region Properties

		public string Placeholder
		{
			get => _placeholder;
			set => SetPropertyChanged(ref _placeholder, value);
		}

		public ObservableCollectionFast<User> AllUsers
		{
			get => _allUsers;
			set => SetPropertyChanged(ref _allUsers, value);
		}

		public ObservableCollectionFast<User> FilteredUsers
		{
			get => _filteredUsers;
			set => SetPropertyChanged(ref _filteredUsers, value);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Same scheme as ChooseUsersViewModel.FilterUsers: the previous run is cancelled at once,
		/// filtering runs on the thread pool and the reset comes back to the caller's (UI) context.
		/// </summary>
		public async void FilterUsers(string text = "")
		{
			// Cancelling first means an earlier run still in flight has its continuation
			// cancelled, so it cannot reset FilteredUsers over the newer result; awaiting it then
			// ends in the caught TaskCanceledException.
			_lastCancelSource?.Cancel();

			_lastCancelSource = new CancellationTokenSource();
			var cancelToken = _lastCancelSource.Token;

			try
			{
				await Task.Factory.StartNew(() =>
				{
					return filterUsers(text, AllUsers);
				}, cancelToken).ContinueWith(t =>
				{
					// A faulted filter leaves FilteredUsers unchanged.
					if (t.IsFaulted || t.IsCanceled)
					{
						return;
					}

					// FromCurrentSynchronizationContext needs a current context, so FilterUsers
					// must be called from a thread that has one, such as the UI thread.
					FilteredUsers.Reset(t.Result);
				}, cancelToken, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (TaskCanceledException)
			{
			}
		}

		/// <summary>
		/// Returns a fresh list, so the bound FilteredUsers is changed only by the Reset on the UI
		/// context; a null source gives an empty list.
		/// </summary>
		private ObservableCollectionFast<User> filterUsers(string searchText, ObservableCollectionFast<User> allUsers)
		{
			var filtered = new ObservableCollectionFast<User>();

			if (allUsers == null)
			{
				return filtered;
			}

			// An empty search gives every user; otherwise a case-insensitive substring of Name.
			if (string.IsNullOrEmpty(searchText))
			{
				filtered.AddRangeTop(allUsers);
				return filtered;
			}

			foreach (var user in allUsers)
			{
				// For example, the search "an" matches the Names "Ann" and "DANA"; users whose
				// Name is null are skipped.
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
