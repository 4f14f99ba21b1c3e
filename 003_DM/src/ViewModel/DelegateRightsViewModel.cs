/*
 * Lets the user pick another user and an optional date range, then delegates rights to them
 * through DelegatedUserRepository. LoadUsers fills AllUsers. Choosing SelectedUser also updates
 * the shown name and IsUserSelected, and DelegateRights then sends the request.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using DM.Repository;
using DM.Model;

namespace DM.ViewModel
{
    public class DelegateRightsViewModel : BaseViewModel
    {
        private ObservableCollectionFast<User> _allUsers;
        public ObservableCollectionFast<User> AllUsers
        {
            get => _allUsers;
            set => SetPropertyChanged(ref _allUsers, value);
        }

        private User _selectedUser;
        public User SelectedUser
        {
            get => _selectedUser;
            set 
            {
                SetPropertyChanged(ref _selectedUser, value);
                // Clearing the selection empties the name and sets IsUserSelected to false.
                UserName = value != null ? value.Name : string.Empty;
                IsUserSelected = value != null;
            }
        }

        private string _userName;
        public string UserName
        {
            get => _userName;
            set => SetPropertyChanged(ref _userName, value);
        }

        private bool _isUserSelected;
        public bool IsUserSelected
        {
            get => _isUserSelected;
            set => SetPropertyChanged(ref _isUserSelected, value);
        }

        private DateTime? _dateFrom;
        public DateTime? DateFrom
        {
            get => _dateFrom;
            set => SetPropertyChanged(ref _dateFrom, value);
        }

        private DateTime? _dateTo;
        public DateTime? DateTo
        {
            get => _dateTo;
            set => SetPropertyChanged(ref _dateTo, value);
        }

        public ICommand DeleteCommand { get; set; }
        
        public DelegateRightsViewModel()
        {
            AllUsers = new ObservableCollectionFast<User>();
        }

        public async Task LoadUsers()
        {
            var users = await UserRepository.GetUsers();
            if (users != null)
            {
                AllUsers.Reset(users);
            }
        }

        public async Task<bool> DelegateRights()
        {
            // Missing bounds become open-ended: no DateFrom sends DateTime.MinValue and no DateTo
            // sends DateTime.MaxValue. SelectedUser must be set, because its Id is read directly.
            var dateFrom = DateFrom ?? DateTime.MinValue;
            var dateTo = DateTo ?? DateTime.MaxValue;
            var results = await DelegatedUserRepository.DelegateRights(SelectedUser.Id, dateFrom, dateTo);
            if (results == null) return false;
            // Success needs a SUCCESS key whose value casts to true. A null reply or a missing key
            // gives false, and a value that is not a bool makes the cast throw.
            return results.TryGetValue("SUCCESS", out var success) && (bool) success;
        }
    }
}
