/*
 * Backs a menu page: it exposes the signed-in user's name and photo URL, a background color that
 * depends on the platform, and a bindable list of document folders. UpdateAuthenticatedContact
 * fetches the current user's contact and puts its photo name into Icon, and Icon's setter then
 * derives IconUrl. LoadProperties copies two server flags into Helpers.Settings. ReloadDocFolders
 * swaps the whole folder list in one Reset call. The three async methods share no state with each
 * other and can run in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using DM.Factory;
using DM.Model;
using DM.Repository;
using DM.Tools;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class MenuPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Created up front so that ReloadDocFolders always has a collection to Reset.
        /// </summary>
        ObservableCollectionFast<DocFolderViewModel> _folders = new ObservableCollectionFast<DocFolderViewModel>();

        string _iconUrl;
        string _icon;
        public Color BackgroundColor
        {
            get
            {
                // UWP gets a fixed light color. Every other platform reads the "MainColor" entry
                // from the application resources.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    return Color.FromHex("#DFE2E8");
                }
                return (Color)ApplicationBase.Current.Resources["MainColor"];
            }
        }

        public string IconUrl
        {
            get { return _iconUrl; }
            set { SetPropertyChanged(ref _iconUrl, value); }
        }

        public string Icon
        {
            get { return _icon; }
            set
            {
                SetPropertyChanged(ref _icon, value);
                // An empty or null photo name falls back to the bundled "user_photo.png". Any
                // other name goes through GetContentFileUrl. Setting Icon therefore updates both
                // Icon and IconUrl.
                IconUrl = string.IsNullOrEmpty(_icon) ? "user_photo.png" : _icon.GetContentFileUrl();
            }
        }

        public string UserName
        {
            // Read-only with no change notification, so it shows Settings.UserName as it is at the
            // moment a binding reads it.
            get { return Settings.UserName; }
        }

        public ObservableCollectionFast<DocFolderViewModel> Folders
        {
            get { return _folders; }
            set { SetPropertyChanged(ref _folders, value); }
        }

        public async Task UpdateAuthenticatedContact()
        {
            // While IsBusy is true a second call returns at once and does nothing, so calls are
            // not queued.
            if (IsBusy)
                return;
            using (new Busy(this))
            {
                // Requests a refresh for a one-element list holding only the current login, and
                // uses only the first contact returned.
                var newContactModel = await ContactsRepository.UpdateContacts(new List<Contact> { new Contact(Settings.UserLogin) }, true, true);
                setContact(newContactModel[0]);
            }
        }

        private void setContact(Contact contact)
        {
            Icon = contact.PhotoName;
        }

        public async Task LoadProperties()
        {
            var result = await PropertiesRepository.GetProperties();
            // A null or empty result leaves both settings as they were.
            if (result == null || result.Count == 0) return;

            // Each flag is applied only when its key exists and its value is non-null. The value
            // is cast straight to bool.
            if (result.TryGetValue("USETASKSACTIONS", out var usetasksactionsValue))
            {
                if (usetasksactionsValue != null)
                {
                    Helpers.Settings.UseTasksActions = (bool)usetasksactionsValue;
                }
            }
            if (result.TryGetValue("EXISTSHELPER", out var existsHelperValue))
            {
                if (existsHelperValue != null)
                {
                    Helpers.Settings.ExistHelper = (bool)existsHelperValue;
                }
            }
        }

        public async Task ReloadDocFolders()
        {
            var docFolders = await FolderRepository.GetFolders(DocumentFilter.GetInstance());
            var newDocFolderViewModelList = new List<DocFolderViewModel>();

            var factory = DependencyService.Get<IDocFolderViewModelFactory>();
            // A null response is treated as no folders, so Reset then empties the menu list.
            if (docFolders == null)
                docFolders = new List<DocFolder>();
            foreach (var folder in docFolders)
            {
                newDocFolderViewModelList.Add(new DocFolderViewModel(folder));
            }

            // Replaces the whole contents with the new list instead of adding the items one by
            // one.
            Folders.Reset(newDocFolderViewModelList);
        }
    }
}
