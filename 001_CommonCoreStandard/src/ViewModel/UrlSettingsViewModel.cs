using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Common.CoreStandard.View;
using EUSignStandardCommon.Model;
using Newtonsoft.Json;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// The list of saved service addresses (Settings.Urls) shown on the connection settings tab.
	/// Adding and editing go through MessagingCenter messages from ApplicationBase.Current, which
	/// the page hosting the tab (AuthenticationPage) turns into navigation.
	/// </summary>
	public class UrlSettingsViewModel : BaseViewModel
	{
		private ObservableCollectionFast<WebServiceURLViewModel> _webServiceURLs;
		private ICommand _addNewConnection;
		private ICommand _addSecureConnection;

		public UrlSettingsViewModel()
		{
			_webServiceURLs = new ObservableCollectionFast<WebServiceURLViewModel>();
			AdjustColoring();

			// UrlAddPage saves a new address itself; UrlEditPage only announces it, so it is saved
			// here when it is not in the stored list yet.
			MessagingCenter.Subscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.UrlAdded, (sender, added) =>
			{
				var urls = Settings.Urls;
				if (urls.All(u => u.FullWebServiceUrl != added.FullWebServiceUrl))
				{
					urls.Add(added);
					Settings.Urls = urls;
				}

				AdjustColoring();
			});

			MessagingCenter.Subscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.UrlDelete, (sender, deleted) =>
			{
				AdjustColoring();
			});
		}

		#region Properties

		public ObservableCollectionFast<WebServiceURLViewModel> WebServiceURLs
		{
			get { return _webServiceURLs; }
			set { SetPropertyChanged(ref _webServiceURLs, value); }
		}

		public bool IsAddConnectionVisible
		{
			get { return ApplicationBase.Current.ShowAddUrlButton; }
		}

		public string VersionText
		{
			get { return Resources.Version + " " + new VersionProvider().VersionName; }
		}

		public bool IsCheckNetworkVisible
		{
			get { return ApplicationBase.Current.ShowCheckNetworkStatus; }
		}

		/// <summary>
		/// Whether the app looks at the device's network state before calling the server.
		/// </summary>
		public bool NeedCheckNetworkStatus
		{
			get { return Settings.NeedCheckNetworkStatus; }
			set
			{
				if (Settings.NeedCheckNetworkStatus == value) return;

				Settings.NeedCheckNetworkStatus = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Opens the editor for a new address.
		/// </summary>
		public ICommand AddNewConnection
		{
			get
			{
				return _addNewConnection ?? (_addNewConnection = new Command(async () =>
				{
					await ApplicationBase.Current.MainPage.Navigation.PushAsync(new UrlEditPage());
				}));
			}
		}

		/// <summary>
		/// Opens the page for a new address behind the secure gateway.
		/// </summary>
		public ICommand AddSecureConnection
		{
			get
			{
				return _addSecureConnection ?? (_addSecureConnection = new Command(() =>
				{
					MessagingCenter.Send(ApplicationBase.Current, Messages.AddSecureConnection);
				}));
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Brings the list up to date with the stored one (Settings.Urls, which the other pages
		/// change) and marks the entry of the current address (Settings.Url), which is shown in
		/// the app's main colour.
		/// </summary>
		public void AdjustColoring()
		{
			var currentUrl = Settings.Url;
			var urls = Settings.Urls;
			foreach (var url in urls)
			{
				url.IsCurrent = !string.IsNullOrEmpty(currentUrl) && url.FullWebServiceUrl == currentUrl;
			}

			if (WebServiceURLs == null)
			{
				WebServiceURLs = urls;
			}
			else
			{
				WebServiceURLs.Reset(urls);
			}
		}

		#endregion

		/// <summary>
		/// One saved service address. Serialized with Newtonsoft into Settings.Urls and into the
		/// exported urls.config; the members marked JsonIgnore exist only on screen.
		/// </summary>
		public class WebServiceURLViewModel : BaseViewModel
		{
			private string _webServiceUrl;
			private string _fullWebServiceUrl;
			private bool _isSecure;
			private int _localPort;
			private string _gatewayAddress;
			private int _gatewayPort;
			private KCC _certificationCenter;
			private string _fileKeyName;
			private bool _isCurrent;
			private bool _useClientCertificate;
			private bool _useInsecureSSLHander;
			private ClientCertificate _clientCertificate;
			private List<IFile> _clientCertFiles;

			private ICommand _scanCommand;
			private Command _deleteCommand;
			private ICommand _editCommand;

			/// <summary>
			/// Raised after a scanned code was put into WebServiceUrl.
			/// </summary>
			public event EventHandler BarcodeScaned;

			#region Properties

			/// <summary>
			/// The address as the user typed or scanned it.
			/// </summary>
			public string WebServiceUrl
			{
				get { return _webServiceUrl; }
				set { SetPropertyChanged(ref _webServiceUrl, value); }
			}

			/// <summary>
			/// The address that answered the connection check (scheme and service path added
			/// where missing; the tunnel's local port for a secure entry). Entries are matched on
			/// it.
			/// </summary>
			public string FullWebServiceUrl
			{
				get { return _fullWebServiceUrl; }
				set { SetPropertyChanged(ref _fullWebServiceUrl, value); }
			}

			/// <summary>
			/// The address is reached through the secure gateway tunnel.
			/// </summary>
			public bool IsSecure
			{
				get { return _isSecure; }
				set { SetPropertyChanged(ref _isSecure, value); }
			}

			/// <summary>
			/// Local port of the tunnel last opened for this entry.
			/// </summary>
			public int LocalPort
			{
				get { return _localPort; }
				set { SetPropertyChanged(ref _localPort, value); }
			}

			public string GatewayAddress
			{
				get { return _gatewayAddress; }
				set { SetPropertyChanged(ref _gatewayAddress, value); }
			}

			public int GatewayPort
			{
				get { return _gatewayPort; }
				set { SetPropertyChanged(ref _gatewayPort, value); }
			}

			/// <summary>
			/// The certification centre the tunnel was opened with.
			/// </summary>
			public KCC CertificationCenter
			{
				get { return _certificationCenter; }
				set { SetPropertyChanged(ref _certificationCenter, value); }
			}

			/// <summary>
			/// Name of the stored key file the tunnel was opened with.
			/// </summary>
			public string FileKeyName
			{
				get { return _fileKeyName; }
				set { SetPropertyChanged(ref _fileKeyName, value); }
			}

			/// <summary>
			/// The address is the current Settings.Url; worked out again whenever the list is shown,
			/// so it is not stored.
			/// </summary>
			[JsonIgnore]
			public bool IsCurrent
			{
				get { return _isCurrent; }
				set
				{
					if (SetPropertyChanged(ref _isCurrent, value))
					{
						OnPropertyChanged(nameof(Color));
						_deleteCommand?.ChangeCanExecute();
					}
				}
			}

			public bool UseClientCertificate
			{
				get { return _useClientCertificate; }
				set { SetPropertyChanged(ref _useClientCertificate, value); }
			}

			/// <summary>
			/// No HTTP handler of the library honours an insecure SSL option, so the check box
			/// for it stays hidden.
			/// </summary>
			[JsonIgnore]
			public bool IsInsecureSSLHanderCheckBoxVisible
			{
				get { return false; }
			}

			public bool UseInsecureSSLHander
			{
				get { return _useInsecureSSLHander; }
				set { SetPropertyChanged(ref _useInsecureSSLHander, value); }
			}

			/// <summary>
			/// The certificate picked on the edit page; the saved one lives in
			/// IClientCertificateStorage, so it is not written into the address list.
			/// </summary>
			[JsonIgnore]
			public ClientCertificate ClientCertificate
			{
				get { return _clientCertificate; }
				set
				{
					if (SetPropertyChanged(ref _clientCertificate, value))
					{
						OnPropertyChanged(nameof(ClientCertificateName));
					}
				}
			}

			[JsonIgnore]
			public string ClientCertificateName
			{
				get { return ClientCertificate?.FileName; }
			}

			/// <summary>
			/// Certificate files (.pfx) of the signature storage folder, offered on iOS.
			/// </summary>
			[JsonIgnore]
			public List<IFile> ClientCertFiles
			{
				get { return _clientCertFiles; }
				set
				{
					if (SetPropertyChanged(ref _clientCertFiles, value))
					{
						OnPropertyChanged(nameof(CertificatesNames));
					}
				}
			}

			[JsonIgnore]
			public List<string> CertificatesNames
			{
				get { return ClientCertFiles?.Select(f => f.Name).ToList(); }
			}

			[JsonIgnore]
			public Color MainAppColor
			{
				get { return ApplicationBase.Current.MainAppColor; }
			}

			/// <summary>
			/// The current address is shown in the app's main colour.
			/// </summary>
			[JsonIgnore]
			public Color Color
			{
				get { return IsCurrent ? ApplicationBase.Current.MainAppColor : Color.Default; }
			}

			#endregion

			#region Commands

			/// <summary>
			/// Scans a QR code with the camera into WebServiceUrl.
			/// </summary>
			[JsonIgnore]
			public ICommand ScanCommand
			{
				get { return _scanCommand ?? (_scanCommand = new Command(scan)); }
			}

			/// <summary>
			/// Removes the address from the saved list. The current address cannot be removed.
			/// </summary>
			[JsonIgnore]
			public ICommand DeleteCommand
			{
				get { return _deleteCommand ?? (_deleteCommand = new Command(delete, () => !IsCurrent)); }
			}

			/// <summary>
			/// Opens the address in its edit page: the secure connection page for a secure entry,
			/// UrlEditPage otherwise.
			/// </summary>
			[JsonIgnore]
			public ICommand EditCommand
			{
				get
				{
					return _editCommand ?? (_editCommand = new Command(() =>
					{
						if (IsSecure)
						{
							MessagingCenter.Send(ApplicationBase.Current, Messages.EditSecureConnection, this);
						}
						else
						{
							MessagingCenter.Send(ApplicationBase.Current, Messages.UrlEdit, this);
						}
					}));
				}
			}

			#endregion

			#region Methods

			private async void scan()
			{
				if (!await PermissionsHelper.CheckAndSetPermission(Permission.Camera))
				{
					return;
				}

				var navigation = ApplicationBase.Current.MainPage.Navigation;
				var scanPage = new CustomZXingScannerPage();

				scanPage.OnScanResult += result =>
				{
					// The scanner reports the same code many times a second; only the first report
					// of a code is used.
					if (result == null || !scanPage.ScannedQr.Add(result.Text))
					{
						return;
					}

					scanPage.IsScanning = false;

					Device.BeginInvokeOnMainThread(async () =>
					{
						await navigation.PopAsync();

						if (string.IsNullOrWhiteSpace(result.Text))
						{
							ApplicationBase.Current.ShowToast(Resources.ScannedCodeIsEmpty);
							return;
						}

						WebServiceUrl = result.Text.Trim();
						BarcodeScaned?.Invoke(this, EventArgs.Empty);
					});
				};

				await navigation.PushAsync(scanPage);
			}

			private void delete()
			{
				if (IsCurrent)
				{
					return;
				}

				var urls = Settings.Urls;
				urls.Remove(urls.FirstOrDefault(u => u.FullWebServiceUrl == FullWebServiceUrl));
				Settings.Urls = urls;

				MessagingCenter.Send(ApplicationBase.Current, Messages.UrlDelete, this);
			}

			#endregion
		}
	}
}
