/*
 * Lets the user add or edit a web service address, connect to it, and optionally attach a client
 * certificate. Both constructors run the same setup, which picks the toolbar items and button
 * state from whether the address is new, current or the application default. Connecting copies the
 * entries into the view model and picks a certificate. It checks the address, then stores the
 * normalized address and the certificate in Settings and storage. Certificates are picked from the
 * signature storage directory on iOS or with the file picker elsewhere, then protected with a
 * prompted password.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Controls;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Common.CoreStandard.ViewModel.UrlSettingsViewModel;

namespace Common.CoreStandard.View
{
	/// <summary>
	/// Окно создания или дактирования адреса сервиса
	/// </summary>
	public partial class UrlEditPage : UrlEditPageXaml
	{
		/// <summary>
		/// Set before initialize runs; decides whether the delete item is offered and whether a
		/// successful connect broadcasts "UrlAdded".
		/// </summary>
		private readonly bool _isNew;

		///<summary>
		/// Цвет кнопки подключения, если подключено
		///</summary>
		private readonly Color _connectedColor = Color.FromHex("#77D065");

		/// <summary>
		/// Конструктор дл добавления нового адреса сервиса
		/// </summary>
		public UrlEditPage ()
		{
			_isNew = true;
			initialize();
		}

		/// <summary>
		/// Конструктор для редактирования адреса сервиса
		/// </summary>
		/// <param name="viewModel">
		/// Модель отображения адреса сервиса
		/// </param>
		public UrlEditPage(WebServiceURLViewModel viewModel) :
			base(viewModel)
		{
			_isNew = false;
			initialize();
		}
		
		private void initialize()
		{
			InitializeComponent();
			certificatePicker.SelectedIndexChanged += onCertificateChanged;
			// The default address cannot be deleted, and its title, URL and scan controls are
			// locked below.
			var isdefault = ViewModel.FullWebServiceUrl == ApplicationBase.Current.DefaultUrl;
			// For the current address the button only shows the connected state and gets no click
			// handler, so reconnecting goes through the accept item.
			if (!ViewModel.IsCurrent)
			{
				ConnectButton.TextColor = (Color)Button.TextColorProperty.DefaultValue;
				ConnectButton.Clicked += (sender, args) => connect();
				
				if (!_isNew && !isdefault)
				{
					ToolbarItem deleteItem = new ToolbarItem
					{
						Text = Properties.Resources.Delete,
						Order = ToolbarItemOrder.Primary,
						IconImageSource = "ic_action_discard_white.png"
					};
					deleteItem.Clicked += async (sender, args) =>
					{
						string action = await DisplayActionSheet(Properties.Resources.ChooseAction, Common.CoreStandard.Properties.Resources.Cancel,
							null, new[] {Properties.Resources.Delete});
						// Cancel or dismissing the sheet returns something other than Delete, so
						// nothing is removed.
						if (action != Properties.Resources.Delete)
							return;
						ViewModel.DeleteCommand.Execute(null);
						await Navigation.PopAsync();
					};
					ToolbarItems.Add(deleteItem);
				}

			}
			else
			{
				ConnectButton.Text = Properties.Resources.SuccessfullyConnected;
				ConnectButton.TextColor = Color.White;
				ConnectButton.BackgroundColor = _connectedColor;
			}

			if (isdefault)
			{
				TitleEntry.IsEnabled = UrlEntry.IsEnabled = ScanButton.IsEnabled = false;
			}

			ToolbarItem acceptItem = new ToolbarItem
			{
				Text = Properties.Resources.Back,
				Order = ToolbarItemOrder.Primary,
				IconImageSource = "accept_white.png"
			};
			// The accept item also connects, so the page stays open whenever the connection check
			// fails.
			acceptItem.Clicked += (sender, args) => connect();
			ToolbarItems.Add(acceptItem);
		}

		private async void connect()
		{
			ViewModel.Title = TitleEntry.Text;
			ViewModel.WebServiceUrl = UrlEntry.Text;

			ClientCertificate certificate = null;
			// A certificate picked on this page takes precedence over one already stored for the
			// full service URL.
			if (ViewModel.UseClientCertificate)
			{
				if (ViewModel.ClientCertificate != null)
				{
					certificate = ViewModel.ClientCertificate;
				}
				else
				{
					var certificateStorage = DependencyService.Get<IClientCertificateStorage>();
					certificate = certificateStorage.FindCertificateForService(ViewModel.FullWebServiceUrl);
				}
			}

			// Read before Settings.Url changes so the secure disconnect below targets the previous
			// connection's port.
			var prevViewModel = Settings.WebServiceURL;
			var normalizedAddress = await ConnectionHelper.CheckConnection(ViewModel.WebServiceUrl, true, certificate);
			// An empty result means the check failed; settings, certificate storage and navigation
			// are left untouched.
			if (string.IsNullOrEmpty(normalizedAddress))
				return;

			if (prevViewModel.IsSecure)
				EUSignStandardCommon.SignatureManager.SecurityDisconnect(prevViewModel.LocalPort);

			Settings.Url = ViewModel.FullWebServiceUrl = normalizedAddress;
			if (certificate != null)
			{
				Settings.UseClientCertificate = true;
				// The certificate is rebound to the normalized address before saving, so a later
				// lookup by FullWebServiceUrl finds it.
				certificate.ServerUrl = normalizedAddress;
				var certificateStorage = DependencyService.Get<IClientCertificateStorage>();
				certificateStorage.Save(certificate);
			}
			else
			{
				Settings.UseClientCertificate = false;
			}
			
			UserDialogs.Instance.Toast(Properties.Resources.SuccessfullyConnected);
			if (_isNew)
				MessagingCenter.Send(ApplicationBase.Current, "UrlAdded", ViewModel);
			ViewModel.IsCurrent = true;
			ApplicationBase.Current.ClearAllCaches();
			// Pops only when the navigation stack has pages.
			if (Navigation.NavigationStack.Any())
				Navigation.SmartPop(true);
		}
		
		private void onEntryCompleted(object sender, EventArgs e)
		{
			var entry = (Entry)sender;
			// With a URL filled in, completing either entry connects; with it empty, finishing the
			// title moves focus to the URL.
			if (!string.IsNullOrEmpty(UrlEntry.Text))
			{
				entry.Unfocus();
				connect();
				return;
			}
			if (entry == TitleEntry)
				UrlEntry.Focus();
		}

		private async void onSpecifyCertificateClicked(object sender, EventArgs e)
		{
			// On iOS the .pfx files in the signature storage directory fill ClientCertFiles and
			// the picker opens; a selection then arrives through onCertificateChanged.
			if (Device.RuntimePlatform == Device.iOS)
			{
				var fileSystem = new Plugin.NetStandardStorage.Implementations.FileSystem();
				var folder = fileSystem.GetFolderFromPath(EUSignStandardCommon.SignatureManager.GetStorageDirectory());
				var storageFiles = folder.GetFiles();
				ViewModel.ClientCertFiles = storageFiles.Where(f => f.Name != null && f.Name.EndsWith(".pfx")).ToList();
				certificatePicker.Focus();
				return;
			}

			// Without storage permission the file picker is not shown.
			if (!await PermissionsHelper.CheckAndSetPermission(Permission.Storage))
				return;
			var file = await CrossFilePicker.Current.PickFile();
			if (file == null)
				return;
			await Task.Delay(200);
			addClientCertificate(file);
		}

		private void onCertificateChanged(object o, EventArgs eventArgs)
		{
			var index = certificatePicker.SelectedIndex;
			// SelectedIndex is -1 when nothing is selected.
			if (index < 0)
				return;
			// The index is used directly in ClientCertFiles, so the picker items must follow that
			// list's order.
			addClientCertificate(ViewModel.ClientCertFiles[index]);
		}

		private void addClientCertificate(Plugin.NetStandardStorage.Abstractions.Interfaces.IFile file)
		{
			byte[] data;
			// The whole file is copied into memory before the password prompt.
			using (var fileStream = file.Open(FileAccess.Read))
			{
				using (var outputStream = new MemoryStream())
				{
					fileStream.CopyTo(outputStream);
					data = outputStream.ToArray();
				}
			}
			if (data == null)
				return;
			addClientCertificate(data, file.Name);
		}

		private void addClientCertificate(FileData file)
		{
			addClientCertificate(file.DataArray, file.FileName);
		}

		private async void addClientCertificate(byte[] data, string name)
		{
			var result = await UserDialogs.Instance.PromptAsync(Properties.Resources.SpecifyPassword, placeholder: Properties.Resources.Password, inputType: InputType.Password);
			// A cancelled prompt or an empty password drops the file, and any certificate already
			// on the view model stays.
			if (!result.Ok || string.IsNullOrEmpty(result.Text))
				return;
			ViewModel.ClientCertificate = new ClientCertificate
			{
				FileName = name,
				RawData = Convert.ToBase64String(data),
				PassPhrase = result.Text,
				ServerUrl = ViewModel.WebServiceUrl
			};
		}

		private void onDeleteCertificateClicked(object sender, EventArgs e)
		{
			 // Clears both the certificate picked on this page and the one stored for the current
			 // full URL.
			 ViewModel.ClientCertificate = null;
			var certificateStorage = DependencyService.Get<IClientCertificateStorage>();
			certificateStorage.Delete(ViewModel.FullWebServiceUrl);
		}
	}
}
