/*
 * Backs a settings page covering three in-memory resolution flags, language, signing key,
 * certification center, hardware key, offline mode, logging, delegated user and tips. Most
 * properties keep a local field in step with a saved setting. The field is read from EUSettings or
 * Settings when the object is created or on first get, and each setter writes the new value back,
 * so changing the property saves it. LanguageOptions and KeyCertificationCenters start empty and
 * PrivateKeysNames starts null. The caller fills them before the index lookups are used, with
 * LoadLanguageOptions doing this for languages. SelectKey reads a private key and, depending on
 * the outcome, stores or clears its name and sets up or drops the secure connection.
 */
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using DM.Model;
using EUSignStandardCommon.Helpers;
using EUSignStandardCommon.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EUSignStandardCommon;
using Acr.UserDialogs;
using DM.Properties;
using DM.Repository;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// These three flags are held only in memory. No setter writes them to a stored setting.
        /// </summary>
        bool _resolutionCreating;

        bool _resolutionChangingStatus;

        bool _resoltionNewComment;

        /// <summary>
        /// These initializers copy the stored values once, when the view model is created.
        /// </summary>
        HardwareKey _hardwareKey = EUSettings.HardwareKey;

        bool _useHardwareKey = EUSettings.UseHardwareKey;

        bool _isOfflineMode = EUSettings.IsOfflineMode;

        bool _isLoggingEnabled = Common.CoreStandard.Helpers.Settings.IsLoggingEnabled;

		/// <summary>
		/// Position matters here. SelectNewLanguage picks a culture by index through ElementAt, and
		/// LoadLanguageOptions lists display names in the same enumeration order, so picker index
		/// 0, 1, 2 maps to "ru", "uk", "en".
		/// </summary>
		public Dictionary<string, string> LanguageDictionary = new Dictionary<string, string> {
            {"ru", Resources.Russian},
            { "uk", Resources.Ukrainian},
            {"en", Resources.English}
        };

        public List<string> LanguageOptions { get; set; }

        public string DoneIcon { get { return Device.RuntimePlatform == Device.UWP ? "accept_blue.png" : null; } }

        public bool ResolutionCreating
        {
            get { return _resolutionCreating; }
            set { SetPropertyChanged(ref _resolutionCreating, value); }
        }

        public bool ResolutionChangingStatus
        {
            get { return _resolutionChangingStatus; }
            set { SetPropertyChanged(ref _resolutionChangingStatus, value); }
        }

        public bool ResoltionNewComment
        {
            get { return _resoltionNewComment; }
            set { SetPropertyChanged(ref _resoltionNewComment, value); }
        }

        public List<KCC> KeyCertificationCenters { get; set; }

        EUSignStandardCommon.Model.KCC _currentCenter;

        public EUSignStandardCommon.Model.KCC CurrentCenter
        {
            // Loaded from EUSettings on first read. While the stored value is null, each get asks
            // EUSettings again.
            get { return _currentCenter ?? (_currentCenter = EUSettings.CertificationCenter); }
            set
            {
                SetPropertyChanged(ref _currentCenter, value);
                EUSettings.CertificationCenter = value;
            }
        }

        public int GetCurrentCenterIndex()
        {
            // Centers are matched by the first entry of Names, not by reference. When nothing
            // matches, or the list is empty, index 0 is returned.
            for (var i = 0; i < KeyCertificationCenters.Count; i++)
            {
                if (CurrentCenter.Names[0] == KeyCertificationCenters[i].Names[0])
                {
                    return i;
                }
            }
            return 0;
        }

		public List<string> PrivateKeysNames { get; set; }

		string _privateKeyName;
        public string PrivateKeyName
        {
            // Same lazy pattern as CurrentCenter, reading EUSettings.PrivateKeyName.
            get { return _privateKeyName ?? (_privateKeyName = EUSettings.PrivateKeyName); }
            set
            {
                SetPropertyChanged(ref _privateKeyName, value);
                EUSettings.PrivateKeyName = value;
            }
        }
        
        public int GetPrivateKeyIndex()
        {
            return GetPrivateKeyIndex(PrivateKeyName);
        }

        public int GetPrivateKeyIndex(string privateKeysName)
        {
            // Returns -1 both for a null name and for a name not found. Names match ignoring case,
            // so "Key1" matches "KEY1".
            if (privateKeysName == null)
            {
                return -1;
            }
            for (var i = 0; i < PrivateKeysNames.Count; i++)
            {
                if (privateKeysName.Equals(PrivateKeysNames[i], StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public HardwareKey HardwareKey
        {
            get { return _hardwareKey; }
            set
            {
                SetPropertyChanged(ref _hardwareKey, value);
                EUSettings.HardwareKey = value;
            }
        }

        public bool UseHardwareKey
        {
            get { return _useHardwareKey; }
            set
            {
                SetPropertyChanged(ref _useHardwareKey, value);
                EUSettings.UseHardwareKey = value;
            }
        }

        public bool IsOfflineMode
        {
            get { return _isOfflineMode; }
            set
            {
                SetPropertyChanged(ref _isOfflineMode, value);
                EUSettings.IsOfflineMode = value;
            }
        }

        public bool IsLoggingEnabled
        {
            get
            {
                return _isLoggingEnabled;
            }
            set
            {
                SetPropertyChanged(ref _isLoggingEnabled, value);
                Settings.IsLoggingEnabled = value;
            }
        }

        /// <summary>
        /// Held only in memory, unlike the properties above it.
        /// </summary>
        bool _checkOperatively;

        public bool CheckOperatively
        {
            get { return _checkOperatively; }
            set { SetPropertyChanged(ref _checkOperatively, value); }

        }

        DelegatedUser _delegatedUser;

        public DelegatedUser DelegatedUser
        {
            // Loaded from Helpers.Settings on first read. The setter also copies the user's name
            // into DelegatedUserName before saving the user.
            get { return _delegatedUser ?? (_delegatedUser = Helpers.Settings.DelegatedUser); }
            set
            {
                SetPropertyChanged(ref _delegatedUser, value);
                DelegatedUserName = value.Name;
                Helpers.Settings.DelegatedUser = value;
            }
        }

        string _delegatedUserName;

        public string DelegatedUserName
        {
            // Until a name has been assigned, this falls back to the current DelegatedUser's name.
            get { return _delegatedUserName ?? DelegatedUser.Name; }
            set { SetPropertyChanged(ref _delegatedUserName, value); }
        }

        bool _showCoachMarks;

        public bool ShowTips
        {
            get { return _showCoachMarks; }
            set {
                SetPropertyChanged(ref _showCoachMarks, value);
                // Turning tips on replaces Settings.ShowedTips with an empty set and shows a toast
                // asking for an app reload. Turning them off only stores the flag.
                if (value)
                {
                    Settings.ShowedTips = new HashSet<string>();
                    UserDialogs.Instance.Toast(Resources.NeedReloadApp);
                }
            }
        }

        public SettingsViewModel()
        {
            Title = Resources.Settings;
            LanguageOptions = new List<string>();
            KeyCertificationCenters = new List<KCC>();
        }

        public void SelectNewLanguage(int languageIndex)
        {
            // Saves the culture code at that position, for example index 1 saves "uk". An index
            // outside 0 to 2 makes ElementAt throw.
            Settings.Culture = LanguageDictionary.ElementAt(languageIndex).Key;
        }

        public void LoadLanguageOptions()
        {
            // Assigns a new list through a plain auto-property, so no change notification is
            // raised for LanguageOptions.
            LanguageOptions = LanguageDictionary.Select(languageOption => languageOption.Value).ToList();
        }

        public async Task<List<DelegatedUser>> GetDelegatedUsers()
        {
            return await DelegatedUserRepository.GetUsers();
        }

        public async Task<bool> ChangeDelegatedUser(DelegatedUser user)
        {
            var result = await DelegatedUserRepository.SelectUser(user.UserId);
            var success = false;
            // Counts as success only when the response has a "SUCCESS" key whose value
            // Convert.ToBoolean reads as true. Otherwise DelegatedUser stays as it was and false
            // is returned.
            if (result.ContainsKey("SUCCESS") && System.Convert.ToBoolean(result["SUCCESS"]))
            {
                success = true;
                DelegatedUser = user;
            }

            return success;
        }

        public async Task<bool> SelectKey(string keyName)
        {
            // One loading dialog is passed into ReadPrivateKey, retitled during the
            // secure-connection step, and hidden once after both branches.
            var loading = UserDialogs.Instance.Loading(Resources.PrivateKeyReading);
            var readedResult = await SignatureManager.ReadPrivateKey(keyName, Settings.StorageUserId, Settings.ServerId, loading);
            if (readedResult.Success)
            {
                // The key name is saved before the secure connection is set up, and that step uses
                // the same key with the current center and URL.
                PrivateKeyName = keyName;
                if (Settings.IsSecureConnection)
                {
                    loading.Title = Resources.EstablishingSecureConnection;
                    await ConnectionHelper.EstablishSecureConnection(keyName, CurrentCenter, Settings.Url);
                }
            }
            else
            {
                // On failure the stored key name is cleared and the loaded key is reset. With a
                // secure connection, the local-port connection is also dropped and the alert gets
                // a broken-connection title above the read error.
                PrivateKeyName = string.Empty;
                SignatureManager.ResetPrivateKey();
                string message = null;
                if (Settings.IsSecureConnection)
                {
                    SignatureManager.SecurityDisconnect(Settings.WebServiceURL.LocalPort);
                    message = Resources.SecureConnectionIsBroken;
                }
                UserDialogs.Instance.Alert(readedResult.Error, message);
            }
            loading.Hide();
            return readedResult.Success;
        }
    }
}
