/*
 * Bindable wrapper for a user's Id and Name. The parameterless constructor leaves both null, while
 * the other copies them from a Model.User, which must not be null.
 */
namespace DM.ViewModel
{
    public class UserViewModel : Common.CoreStandard.ViewModel.BaseViewModel
    {
        private string _id;
        private string _name;

        public UserViewModel()
        {
            
        }

        public UserViewModel(Model.User user)
        {
            Id = user.Id;
            Name = user.Name;
        }

        public string Id
        {
            get => _id;
            set => SetPropertyChanged(ref _id, value);
        }

        public string Name
        {
            get => _name;
            set => SetPropertyChanged(ref _name, value);
        }
    }
}
