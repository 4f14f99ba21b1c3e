using System.Collections.ObjectModel;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// ChooseUsersViewModel for the page with a search bar and a strip of the chosen users: the
	/// choice is kept as SelectedUsers instead of the token control's SelectedObjects.
	/// </summary>
	public class ChooseUsersViewModelModified : ChooseUsersViewModel
	{
		private ObservableCollection<UserSelectableViewModel> _selectedUsers = new ObservableCollection<UserSelectableViewModel>();

		private string _searchText;

		public string SearchText
		{
			get => _searchText;
			set => SetPropertyChanged(ref _searchText, value);
		}

		public ObservableCollection<UserSelectableViewModel> SelectedUsers
		{
			get => _selectedUsers;
			set => SetPropertyChanged(ref _selectedUsers, value);
		}
	}
}
