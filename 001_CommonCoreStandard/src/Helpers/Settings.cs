using System.Collections.Generic;
using System.Linq;
using Common.CoreStandard.Tools;
using Common.CoreStandard.WebService;
using EUSignStandardCommon.Model;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Common.CoreStandard.Helpers
{
	/// <summary>
	/// Settings shared by every app on this library, kept in the device preferences. Plain values
	/// are stored as text, complex ones as JSON. Apps derive their own Settings from this class to
	/// add their keys.
	/// </summary>
	public class Settings
	{
		const string _urlKey = "KEY_URL";
		const string _urlsKey = "KEY_URLS";
		const string _useClientCertificateKey = "KEY_USE_CLIENT_CERTIFICATE";
		const string _cultureKey = "KEY_CULTURE";
		const string _currentCertificationFileKey = "KEY_CURRENT_CERTIFICATION_FILE";
		const string _isLoggingEnabledKey = "KEY_IS_LOGGING_ENABLED";
		const string _needCheckNetworkStatusKey = "KEY_NEED_CHECK_NETWORK_STATUS";
		const string _itVersionKey = "KEY_IT_VERSION";
		const string _needChangePasswordKey = "KEY_NEED_CHANGE_PASSWORD";
		const string _rememberMeKey = "KEY_REMEMBER_ME";
		const string _serverIdKey = "KEY_SERVER_ID";
		const string _ticketKey = "KEY_TICKET";
		const string _userLoginKey = "KEY_USER_LOGIN";
		const string _userNameKey = "KEY_USER_NAME";
		const string _userIdKey = "KEY_USER_ID";
		const string _storageUserIdKey = "KEY_STORAGE_USER_ID";
		const string _showedTipsKey = "KEY_SHOWED_TIPS";
		const string _accountsKey = "KEY_ACCOUNTS";

		const string _defaultCulture = "ru";

		private static bool _isAutenticated;

		#region Connection

		/// <summary>
		/// Address of the current service, e.g. "https://host/ws/webservice.asmx?x=1". Empty until
		/// a connection is chosen.
		/// </summary>
		public static string Url
		{
			get { return Preferences.Get(_urlKey, string.Empty); }
			set { Preferences.Set(_urlKey, value ?? string.Empty); }
		}

		/// <summary>
		/// The saved connections. A fresh collection is built on each read, so changes to it are
		/// saved only by assigning the property.
		/// </summary>
		public static ObservableCollectionFast<WebServiceURLViewModel> Urls
		{
			get { return getObject<ObservableCollectionFast<WebServiceURLViewModel>>(_urlsKey) ?? new ObservableCollectionFast<WebServiceURLViewModel>(); }
			set { setObject(_urlsKey, value); }
		}

		/// <summary>
		/// The saved connection whose checked address is the current Url. When none matches, an
		/// empty entry is returned (not secure, no local port), never null.
		/// </summary>
		public static WebServiceURLViewModel WebServiceURL
		{
			get
			{
				var url = Url;
				var urls = Urls;
				return urls.FirstOrDefault(u => u.FullWebServiceUrl == url)
					?? urls.FirstOrDefault(u => u.IsCurrent)
					?? new WebServiceURLViewModel();
			}
		}

		/// <summary>
		/// True when the current connection goes through the secure gateway tunnel.
		/// </summary>
		public static bool IsSecureConnection
		{
			get { return WebServiceURL.IsSecure; }
		}

		public static bool UseClientCertificate
		{
			get { return getBool(_useClientCertificateKey, false); }
			set { setBool(_useClientCertificateKey, value); }
		}

		/// <summary>
		/// Version of the server, e.g. "2020.04". Empty when unknown.
		/// </summary>
		public static string ItVersion
		{
			get { return Preferences.Get(_itVersionKey, string.Empty); }
			set { Preferences.Set(_itVersionKey, value ?? string.Empty); }
		}

		/// <summary>
		/// The certification centre files last received from the server, or null.
		/// </summary>
		public static CertificationFileModel CurrentCertificationFile
		{
			get { return getObject<CertificationFileModel>(_currentCertificationFileKey); }
			set { setObject(_currentCertificationFileKey, value); }
		}

		#endregion

		#region Device

		/// <summary>
		/// Language of the app and of the server replies ("ru", "uk" or "en").
		/// </summary>
		public static string Culture
		{
			get { return Preferences.Get(_cultureKey, _defaultCulture); }
			set { Preferences.Set(_cultureKey, string.IsNullOrEmpty(value) ? _defaultCulture : value); }
		}

		/// <summary>
		/// Whether the device's network state is looked at before the server is called (see
		/// ApplicationBase.IsNetworkReachable). On by default.
		/// </summary>
		public static bool NeedCheckNetworkStatus
		{
			get { return getBool(_needCheckNetworkStatusKey, true); }
			set { setBool(_needCheckNetworkStatusKey, value); }
		}

		public static bool IsLoggingEnabled
		{
			get { return getBool(_isLoggingEnabledKey, false); }
			set { setBool(_isLoggingEnabledKey, value); }
		}

		/// <summary>
		/// Names of the tips the user has already seen.
		/// </summary>
		public static HashSet<string> ShowedTips
		{
			get { return getObject<HashSet<string>>(_showedTipsKey) ?? new HashSet<string>(); }
			set { setObject(_showedTipsKey, value); }
		}

		#endregion

		#region Session

		/// <summary>
		/// True once a sign-in succeeded in this run of the app. It is not saved, so every start
		/// begins signed out and the saved Ticket has to be taken up again.
		/// </summary>
		public static bool IsAutenticated
		{
			get { return _isAutenticated; }
			set { _isAutenticated = value; }
		}

		/// <summary>
		/// Session ticket given by the server at sign-in and sent with every call.
		/// </summary>
		public static string Ticket
		{
			get { return Preferences.Get(_ticketKey, string.Empty); }
			set { Preferences.Set(_ticketKey, value ?? string.Empty); }
		}

		public static string UserLogin
		{
			get { return Preferences.Get(_userLoginKey, string.Empty); }
			set { Preferences.Set(_userLoginKey, value ?? string.Empty); }
		}

		public static string UserName
		{
			get { return Preferences.Get(_userNameKey, string.Empty); }
			set { Preferences.Set(_userNameKey, value ?? string.Empty); }
		}

		/// <summary>
		/// The user's id on the server.
		/// </summary>
		public static string UserId
		{
			get { return Preferences.Get(_userIdKey, string.Empty); }
			set { Preferences.Set(_userIdKey, value ?? string.Empty); }
		}

		/// <summary>
		/// The user under whom keys and saved credentials are filed on this device.
		/// </summary>
		public static string StorageUserId
		{
			get { return Preferences.Get(_storageUserIdKey, string.Empty); }
			set { Preferences.Set(_storageUserIdKey, value ?? string.Empty); }
		}

		/// <summary>
		/// The server the session belongs to; keys and saved credentials are filed under it.
		/// </summary>
		public static string ServerId
		{
			get { return Preferences.Get(_serverIdKey, string.Empty); }
			set { Preferences.Set(_serverIdKey, value ?? string.Empty); }
		}

		public static bool RememberMe
		{
			get { return getBool(_rememberMeKey, false); }
			set { setBool(_rememberMeKey, value); }
		}

		/// <summary>
		/// Set when the server asked for a new password at sign-in.
		/// </summary>
		public static bool NeedChangePassword
		{
			get { return getBool(_needChangePasswordKey, false); }
			set { setBool(_needChangePasswordKey, value); }
		}

		/// <summary>
		/// The saved credentials.
		/// </summary>
		public static AccountUtility Utility { get; } = new AccountUtility(_accountsKey);

		#endregion

		private static bool getBool(string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(Preferences.Get(key, null), out value) ? value : defaultValue;
		}

		private static void setBool(string key, bool value)
		{
			Preferences.Set(key, value.ToString());
		}

		private static T getObject<T>(string key) where T : class
		{
			var json = Preferences.Get(key, null);
			if (string.IsNullOrWhiteSpace(json))
			{
				return null;
			}

			try
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException ex)
			{
				// A value saved by an older layout of the type is dropped rather than stopping
				// the app.
				LogHelper.WriteToLog("Settings", key, ex.Message);
				return null;
			}
		}

		private static void setObject(string key, object value)
		{
			Preferences.Set(key, value == null ? null : JsonConvert.SerializeObject(value));
		}

		/// <summary>
		/// Credentials saved with "remember me", one per login and server, kept as a JSON list in
		/// the preferences.
		/// </summary>
		public class AccountUtility
		{
			private readonly string _key;

			internal AccountUtility(string key)
			{
				_key = key;
			}

			/// <summary>
			/// The saved account of the login on the server, or null. Logins compare without case.
			/// </summary>
			public Account Find(string login, string serverId)
			{
				return load().LastOrDefault(a => isMatch(a, login, serverId));
			}

			/// <summary>
			/// Replaces any account saved for the same login and server.
			/// </summary>
			public void Save(Account account)
			{
				var accounts = load();
				accounts.RemoveAll(a => isMatch(a, account.Login, account.ServerUrl));
				accounts.Add(account);
				store(accounts);
			}

			public void Delete(string login, string serverId)
			{
				var accounts = load();
				if (accounts.RemoveAll(a => isMatch(a, login, serverId)) > 0)
				{
					store(accounts);
				}
			}

			private static bool isMatch(Account account, string login, string serverId)
			{
				return string.Equals(account.Login, login, System.StringComparison.OrdinalIgnoreCase)
					&& account.ServerUrl == serverId;
			}

			private List<Account> load()
			{
				return getObject<List<Account>>(_key) ?? new List<Account>();
			}

			private void store(List<Account> accounts)
			{
				setObject(_key, accounts);
			}
		}
	}
}
