using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Common.CoreStandard.WebService;
using EUSignStandardCommon;
using EUSignStandardCommon.Model;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// A service address reached through the secure gateway: the tunnel is opened by the signing
	/// library with a key (key file or hardware key) of a certification centre, and the address
	/// is saved as a secure entry of Settings.Urls. With a hardware key the user may then sign in
	/// with it at once; SignedIn is raised when that opened the session.
	/// </summary>
	public class SecureConnectionViewModel : BaseViewModel
	{
		private IList<KCC> _kccs = new List<KCC>();
		private KCC _certificationCenter;
		private KeyBase _key;
		private string _keyName;
		private List<IFile> _keysFiles;
		private IFile _keyFile;
		private bool _useHardwareKey;
		private string _gatewayAddress;
		private string _gatewayPort;
		private string _webServiceUrl;
		private bool _isNew = true;

		/// <summary>
		/// The saved entry being edited (FillData); null for a new one.
		/// </summary>
		private WebServiceURLViewModel _editedUrl;

		public event EventHandler<EventArgs> SignedIn;

		public SecureConnectionViewModel()
		{
			_keyName = Resources.Key + " " + Resources.NotSpecifiedLower;
			_useHardwareKey = EUSettings.UseHardwareKey;
			_certificationCenter = EUSettings.CertificationCenter;

			loadKCCs();
		}

		#region Properties

		/// <summary>
		/// The certification centres, in the order of KCCsNames.
		/// </summary>
		public IList<KCC> KCCs
		{
			get { return _kccs; }
			set
			{
				if (SetPropertyChanged(ref _kccs, value))
				{
					OnPropertyChanged(nameof(KCCsNames));
				}
			}
		}

		public List<string> KCCsNames
		{
			get { return KCCs?.Select(k => k.Names?.FirstOrDefault() ?? string.Empty).ToList(); }
		}

		public KCC CertificationCenter
		{
			get { return _certificationCenter; }
			set { SetPropertyChanged(ref _certificationCenter, value); }
		}

		/// <summary>
		/// The key to open the tunnel with: a picked key file (PrivateKey) or the hardware key.
		/// </summary>
		public KeyBase Key
		{
			get { return _key; }
			set { SetPropertyChanged(ref _key, value); }
		}

		public string KeyName
		{
			get { return _keyName; }
			set { SetPropertyChanged(ref _keyName, value); }
		}

		/// <summary>
		/// Key files of the signature storage folder (iOS), in the order of KeysNames.
		/// </summary>
		public List<IFile> KeysFiles
		{
			get { return _keysFiles; }
			set
			{
				if (SetPropertyChanged(ref _keysFiles, value))
				{
					OnPropertyChanged(nameof(KeysNames));
				}
			}
		}

		public List<string> KeysNames
		{
			get { return KeysFiles?.Select(f => f.Name).ToList(); }
		}

		/// <summary>
		/// The key file chosen from KeysFiles; it replaces the key picked before.
		/// </summary>
		public IFile KeyFile
		{
			get { return _keyFile; }
			set
			{
				if (SetPropertyChanged(ref _keyFile, value) && value != null)
				{
					Key = null;
					KeyName = value.Name;
				}
			}
		}

		public bool UseHardwareKey
		{
			get { return _useHardwareKey; }
			set { SetPropertyChanged(ref _useHardwareKey, value); }
		}

		/// <summary>
		/// Hardware keys are plugged in by USB on Android only.
		/// </summary>
		public GridLength HardwareKeyHeight
		{
			get { return Device.RuntimePlatform == Device.Android ? GridLength.Auto : new GridLength(0); }
		}

		public string GatewayAddress
		{
			get { return _gatewayAddress; }
			set { SetPropertyChanged(ref _gatewayAddress, value); }
		}

		public string GatewayPort
		{
			get { return _gatewayPort; }
			set { SetPropertyChanged(ref _gatewayPort, value); }
		}

		/// <summary>
		/// The service address as seen through the tunnel; its port becomes the tunnel's local
		/// port.
		/// </summary>
		public string WebServiceUrl
		{
			get { return _webServiceUrl; }
			set { SetPropertyChanged(ref _webServiceUrl, value); }
		}

		/// <summary>
		/// A new entry; the title and the gateway of a saved one stay as they are.
		/// </summary>
		public bool IsNew
		{
			get { return _isNew; }
			set { SetPropertyChanged(ref _isNew, value); }
		}

		public Color ButtonColor
		{
			get { return ApplicationBase.Current.MainAppColor; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows a saved secure entry for editing.
		/// </summary>
		public void FillData(WebServiceURLViewModel webServiceURL)
		{
			_editedUrl = webServiceURL;
			IsNew = false;

			Title = webServiceURL.Title;
			GatewayAddress = webServiceURL.GatewayAddress;
			GatewayPort = webServiceURL.GatewayPort > 0 ? webServiceURL.GatewayPort.ToString() : null;
			WebServiceUrl = webServiceURL.WebServiceUrl;

			if (webServiceURL.CertificationCenter != null)
			{
				CertificationCenter = webServiceURL.CertificationCenter;
			}

			if (!string.IsNullOrEmpty(webServiceURL.FileKeyName))
			{
				KeyName = webServiceURL.FileKeyName;
			}
		}

		/// <summary>
		/// Index of CertificationCenter in KCCs (centres compare by their first name); -1 when it
		/// is not there.
		/// </summary>
		public int GetCurrentCenterIndex()
		{
			var name = CertificationCenter?.Names?.FirstOrDefault();
			if (name == null || KCCs == null)
			{
				return -1;
			}

			for (var i = 0; i < KCCs.Count; i++)
			{
				if (KCCs[i].Names?.FirstOrDefault() == name)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Reads the key (the user is asked for its password), saves the entry and opens the
		/// tunnel to it, which makes it the current address. A key file is kept in the key storage,
		/// so the tunnel can be opened again at the next sign-in. False when anything failed (the
		/// user was told).
		/// </summary>
		public async Task<bool> Connect()
		{
			if (IsBusy)
			{
				return false;
			}

			var title = Title?.Trim();
			var gatewayAddress = GatewayAddress?.Trim();
			var webServiceUrl = WebServiceUrl?.Trim();
			int gatewayPort;

			if (string.IsNullOrEmpty(title))
			{
				ApplicationBase.Current.ShowToast(Resources.Title);
				return false;
			}

			if (string.IsNullOrEmpty(gatewayAddress))
			{
				ApplicationBase.Current.ShowToast(Resources.SecureGateway);
				return false;
			}

			if (!int.TryParse(GatewayPort?.Trim(), out gatewayPort) || gatewayPort <= 0 || gatewayPort > 65535)
			{
				ApplicationBase.Current.ShowToast(Resources.SecureGatewayPort);
				return false;
			}

			if (string.IsNullOrEmpty(webServiceUrl) || !Uri.IsWellFormedUriString(webServiceUrl, UriKind.Absolute))
			{
				ApplicationBase.Current.ShowToast(Resources.SpecifyWebServiceUrl);
				return false;
			}

			if (CertificationCenter == null)
			{
				ApplicationBase.Current.ShowToast(Resources.Choose + " " + Resources.CA);
				return false;
			}

			using (new Busy(this))
			{
				// The library reads the key with the centre of the settings, so the chosen one
				// replaces it first.
				EUSettings.CertificationCenter = CertificationCenter;
				var keyName = await readKey();
				if (keyName == null)
				{
					return false;
				}

				var entry = saveEntry(title, gatewayAddress, gatewayPort, webServiceUrl, keyName);

				// The signing library runs one secure client, so the tunnel of the previous
				// secure address is closed first.
				var previous = Settings.WebServiceURL;
				if (previous.IsSecure && previous.FullWebServiceUrl != entry.FullWebServiceUrl)
				{
					SignatureManager.SecurityDisconnect(previous.LocalPort);
				}

				// The password of a hardware key is asked while connecting, so no loading dialog
				// covers it then.
				var loading = UseHardwareKey ? null : UserDialogs.Instance.Loading(Resources.EstablishingSecureConnection);
				string url;
				try
				{
					url = await ConnectionHelper.EstablishSecureConnection(keyName, CertificationCenter, entry.FullWebServiceUrl);
				}
				finally
				{
					loading?.Hide();
				}

				if (string.IsNullOrEmpty(url))
				{
					// A new entry whose tunnel could not be opened is not kept.
					if (IsNew)
					{
						var urls = Settings.Urls;
						urls.Remove(urls.FirstOrDefault(u => u.FullWebServiceUrl == entry.FullWebServiceUrl));
						Settings.Urls = urls;
					}
					return false;
				}

				ApplicationBase.Current.ClearAllCaches();
				ApplicationBase.Current.ShowToast(Resources.SuccessfullyConnected);

				if (IsNew)
				{
					var saved = Settings.Urls.FirstOrDefault(u => u.FullWebServiceUrl == url);
					if (saved != null)
					{
						MessagingCenter.Send(ApplicationBase.Current, Messages.UrlAdded, saved);
					}
				}
			}

			if (UseHardwareKey && await UserDialogs.Instance.ConfirmAsync(Resources.SignInByDSQuestion, Resources.SignInConfirmation, Resources.Yes, Resources.No))
			{
				await signInWithKey();
			}

			return true;
		}

		/// <summary>
		/// Puts the chosen key into the library and the signing settings. Gives the key's name, or
		/// null when there is no key or it could not be read.
		/// </summary>
		private async Task<string> readKey()
		{
			if (UseHardwareKey)
			{
				var hardwareKey = Key as HardwareKey;
				if (hardwareKey == null)
				{
					ApplicationBase.Current.ShowToast(Resources.ReconnectHardwareKeyAndSpecify);
					return null;
				}

				// SecurityConnect reads the hardware key of the settings; the password is asked
				// then.
				EUSettings.UseHardwareKey = true;
				EUSettings.HardwareKey = hardwareKey;
				SignatureManager.ResetPrivateKey();
				return hardwareKey.Name;
			}

			EUSettings.UseHardwareKey = false;
			SignatureManager.ResetPrivateKey();

			var key = Key as PrivateKey ?? readKeyFile(KeyFile);
			if (key != null)
			{
				// A connection's key is the device's, stored under no user and no server, so the
				// sign-in through the tunnel and an edit find it by its name whoever signed in last
				// and whatever the address; the password is asked and checked here.
				if (!await SignatureManager.SavePrivateKey(key.Name, key.KeyData, null, string.Empty, string.Empty, true))
				{
					return null;
				}

				EUSettings.PrivateKeyName = key.Name;
				return key.Name;
			}

			// A saved entry keeps the name of the stored key it was opened with.
			var keyName = _editedUrl?.FileKeyName;
			if (string.IsNullOrEmpty(keyName))
			{
				ApplicationBase.Current.ShowToast(Resources.Key + " " + Resources.NotSpecifiedLower);
				return null;
			}

			var readResult = await SignatureManager.ReadPrivateKey(keyName, string.Empty, string.Empty, null);
			if (!readResult.Success)
			{
				UserDialogs.Instance.Alert(readResult.Error, Resources.ErrorWhileKeyOpening);
				return null;
			}

			EUSettings.PrivateKeyName = keyName;
			return keyName;
		}

		/// <summary>
		/// Adds the entry to Settings.Urls, or updates the edited one, as not yet connected: its
		/// checked address is the address typed.
		/// </summary>
		private WebServiceURLViewModel saveEntry(string title, string gatewayAddress, int gatewayPort, string webServiceUrl, string keyName)
		{
			var urls = Settings.Urls;

			var entry = _editedUrl == null ? null : urls.FirstOrDefault(u => u.FullWebServiceUrl == _editedUrl.FullWebServiceUrl);
			if (entry == null)
			{
				entry = urls.FirstOrDefault(u => u.FullWebServiceUrl == webServiceUrl);
			}
			if (entry == null)
			{
				entry = new WebServiceURLViewModel();
				urls.Add(entry);
			}

			entry.Title = title;
			entry.IsSecure = true;
			entry.GatewayAddress = gatewayAddress;
			entry.GatewayPort = gatewayPort;
			entry.WebServiceUrl = webServiceUrl;
			entry.FullWebServiceUrl = webServiceUrl;
			entry.CertificationCenter = CertificationCenter;
			entry.FileKeyName = keyName;

			Settings.Urls = urls;
			return entry;
		}

		/// <summary>
		/// Signs the server's GUID with the key the tunnel was opened with and signs in by it.
		/// </summary>
		private async Task signInWithKey()
		{
			string guid;
			SignatureResult result;
			using (new Busy(this))
			{
				guid = await SingInHelper.GetGuid();
				if (guid == null)
				{
					return;
				}

				result = await SignatureManager.Sign(Encoding.UTF8.GetBytes(guid), null, Settings.StorageUserId, Settings.ServerId);
			}

			if (!result.Success)
			{
				UserDialogs.Instance.Alert(result.Error, Resources.ErrorWhileKeyOpening);
				return;
			}

			SingInHelper.LogIn(guid, result.Signature, SignedIn, this);
		}

		private void loadKCCs()
		{
			var kccs = SignatureManager.GetKCCs(true, null, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
			if (kccs.Count == 0)
			{
				kccs = SignatureManager.GetKCCs(false, null, null);
			}

			KCCs = kccs;
		}

		/// <summary>
		/// A key file of the storage folder as a key; null for no file.
		/// </summary>
		private static PrivateKey readKeyFile(IFile file)
		{
			if (file == null)
			{
				return null;
			}

			using (var stream = file.Open(FileAccess.Read))
			using (var data = new MemoryStream())
			{
				stream.CopyTo(data);
				return new PrivateKey { Name = file.Name, KeyData = data.ToArray() };
			}
		}

		#endregion
	}
}
