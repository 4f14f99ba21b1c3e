/*
 * Builds the settings screen: language, certification center and private key pickers, plus
 * delegated-user and hardware key controls. Each picker is filled first and gets its change
 * handler afterwards, so setting the starting value does not act as a user choice. The key picker
 * ends with an extra "add new" entry; choosing it opens a file source, and the chosen bytes are
 * saved through SignatureManager before the list is rebuilt. _selectedKeyIndex holds the last key
 * that was accepted, so the picker can be reset to it and changes made by the code itself can be
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using DM.Model;
using DM.ViewModel;
using Plugin.FilePicker;
using EUSignStandardCommon;
using Plugin.FilePicker.Abstractions;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;

namespace DM.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : SettingsPageXaml
	{
		/// <summary>
		/// Index of the key last accepted by ViewModel.SelectKey, or -1 when no key is chosen.
		/// </summary>
		int _selectedKeyIndex = -1;

		public SettingsPage()
		{
			InitializeComponent();

			// Hardware key rows exist only on Android; elsewhere they are removed and no change
			// notifications are subscribed (OnAppearing).
			if (Device.RuntimePlatform != Device.Android) 
			{
				EdsTableSection.Remove(UseHardwareKeyViewCell);
				EdsTableSection.Remove(ChooseHardwareKeyViewCell);
			} 

			loadLanguageOptions();
			// This index is set before the handler is attached below, so the starting value
			// neither calls SelectNewLanguage nor shows the reload toast.
			var currentLanguage = ViewModel.LanguageDictionary[Settings.Culture];
			LanguagePicker.SelectedIndex = ViewModel.LanguageOptions.IndexOf(currentLanguage);
			LanguagePicker.SelectedIndexChanged += (sender, arguments) =>
			{
				ViewModel.SelectNewLanguage(LanguagePicker.SelectedIndex);
				UserDialogs.Instance.Toast(Properties.Resources.NeedReloadApp);
			};

			// fillKCCs is async void and is not awaited, so the constructor goes on while the
			// certification centers load.
			fillKCCs();

			fillPrivateKeys();
			_selectedKeyIndex = KeyPicker.SelectedIndex = ViewModel.GetPrivateKeyIndex();
			KeyPicker.SelectedIndexChanged += async (sender, arguments) =>
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					KeyPicker.Unfocus();
				}

				// A negative index comes from the code resetting to -1, and an equal index from
				// restoring the previous value at the add-entry branch. Both return early, so the
				// handler's own assignments do not start another selection.
				if (KeyPicker.SelectedIndex < 0
				    || KeyPicker.SelectedIndex == _selectedKeyIndex)
				{
					return;
				}

				// The last item is the add entry appended by fillPrivateKeys. For example, with 2
				// keys Items has 3 entries, and index 2 opens the dialog.
				if (KeyPicker.SelectedIndex == KeyPicker.Items.Count - 1)
				{
					showAddKeyDialog();
					// showAddKeyDialog is not awaited, so the previous key is shown again at once;
					// addNewKey selects the new key later.
					KeyPicker.SelectedIndex = _selectedKeyIndex;
					return;
				}

				var selectedKeyName = ViewModel.PrivateKeysNames[KeyPicker.SelectedIndex];
				if (await ViewModel.SelectKey(selectedKeyName))
				{
					_selectedKeyIndex = KeyPicker.SelectedIndex;
				}
				else
				{
					// Clearing both values means no key appears chosen, and choosing the same key
					// again tries SelectKey again.
					KeyPicker.SelectedIndex = _selectedKeyIndex = -1;
				}
			};

			if (ViewModel.UseHardwareKey)
			{
				fillHardwareKey();
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Subscribed while the page is shown and detached in OnDisappearing, so a closed page
			// is not kept by SignatureManager and no longer reacts to hardware key changes.
			if (Device.RuntimePlatform == Device.Android)
			{
				EUSignStandardCommon.SignatureManager.HardwareKeysChanged += onHardwareKeysChanged;
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			EUSignStandardCommon.SignatureManager.HardwareKeysChanged -= onHardwareKeysChanged;
		}

		void loadLanguageOptions()
		{
			ViewModel.LoadLanguageOptions();
			foreach (var option in ViewModel.LanguageOptions)
			{
				LanguagePicker.Items.Add(option);
			}
		}

		async void fillKCCs()
		{
			ViewModel.KeyCertificationCenters = await CertificationUpdateHelper.UpdateCertification();
			foreach (var item in ViewModel.KeyCertificationCenters)
			{
				// Picker positions match list positions, which the handler below relies on when it
				// indexes KeyCertificationCenters.
				CenterPicker.Items.Add(item.Names[0]);
			}
			if (ViewModel.CurrentCenter != null)
			{
				CenterPicker.SelectedIndex = ViewModel.GetCurrentCenterIndex();
			}
			// The handler is attached after the items and the starting index are set, so loading
			// does not write CurrentCenter.
			CenterPicker.SelectedIndexChanged += (sender, arguments) =>
			{
				ViewModel.CurrentCenter =
					ViewModel.KeyCertificationCenters[CenterPicker.SelectedIndex];
			};
		}

		void fillPrivateKeys()
		{
			ViewModel.PrivateKeysNames = EUSignStandardCommon.SignatureManager.GetPrivateKeysNames(Settings.StorageUserId, Settings.ServerId);
			// Clearing first keeps the list from filling twice when addNewKey calls this again.
			KeyPicker.Items.Clear();
			foreach (var item in ViewModel.PrivateKeysNames)
			{
				KeyPicker.Items.Add(item);
			}

			KeyPicker.Items.Add(Properties.Resources.AddNew);
		}

		async void fillHardwareKey()
		{
			var hardwareKeys =
				await EUSignStandardCommon.SignatureManager.GetHardwareKeys().ExecuteWithLoading("Reading hardware keys");
			// Null or an empty list shows "not connected" and leaves ViewModel.HardwareKey
			// unchanged; with several keys only the first is used.
			if (hardwareKeys == null || hardwareKeys.Count == 0)
			{
				HardwareKeyTitle.Text = Properties.Resources.NotConnected;
			} 
			else 
			{
				var hardwareKey = hardwareKeys[0];
				HardwareKeyTitle.Text = hardwareKey.Name;
				ViewModel.HardwareKey = hardwareKey;
			}
		}

		void onHardwareKeysChanged(object sender, EventArgs eventArgs)
		{
			fillHardwareKey();
		}

		async void showAddKeyDialog(){
			// On iOS the files in the signature storage directory are offered in a popup list.
			// Other platforms ask for storage permission and then open the system file picker.
			if (Device.RuntimePlatform == Device.iOS)
			{
				var fileSystem = new Plugin.NetStandardStorage.Implementations.FileSystem();
				var folder = fileSystem.GetFolderFromPath(EUSignStandardCommon.SignatureManager.GetStorageDirectory());
				var files = folder.GetFiles();
				var items = new List<ListItem>();
				foreach (var storageFile in files)
				{
					// The IFile itself is stored as Id, and iOSKeyChose casts it back to open the
					// file.
					items.Add(new ListItem{ Id = storageFile, Name = storageFile.Name });
				}
				var keysPage = new ListPage(items, new Command(iOSKeyChose), true);
				await Navigation.PushPopupAsync(keysPage);
				return;
			}

			if (!await PermissionsHelper.CheckAndSetPermission(Permission.Storage))
				return;

			var file = await CrossFilePicker.Current.PickFile();
			if (file != null)
			{
				await Task.Delay(500);
				addNewKey(file.FileName, file.DataArray);
			}
		}

		async void iOSKeyChose(object item)
		{
			if (item == null)
			{
				return;
			}

			var listItem = item as ListItem;
			if(listItem == null)
			{
				return;
			}

			var file = (IFile)listItem.Id;

			byte[] data;
			// The whole file is read into memory because SavePrivateKey takes a byte array.
			using (Stream stream = file.Open(FileAccess.Read))
			using(var ms = new MemoryStream())
			{
				stream.CopyTo(ms);
				data = ms.ToArray();
			}

			addNewKey(file.Name, data);
		}

		async void addNewKey(string name, byte[] data){
			if (await EUSignStandardCommon.SignatureManager.SavePrivateKey(
				name, data, null, Settings.StorageUserId, Settings.ServerId, true))
			{
				// Resetting to -1 before refilling means that changes made while Items is cleared
				// hit the early return in the handler. The index set afterwards differs from -1,
				// so the handler calls SelectKey for the new key.
				KeyPicker.SelectedIndex = _selectedKeyIndex = -1;
				fillPrivateKeys();
				KeyPicker.SelectedIndex = ViewModel.GetPrivateKeyIndex(name);
			}
		}

		async void onDelegateUserTapped(object sender, EventArgs e)
		{
			var delegatedUsers = await ViewModel.GetDelegatedUsers().ExecuteWithLoading(Properties.Resources.UsersLoading);
			var list = new List<ListItem>();
			foreach (var user in delegatedUsers)
			{
				list.Add(new ListItem
					{
						Id = user.UserId,
						Name = user.Name
					});
			}

			var userPage = new ListPage(list, new Command(delegatedUserSelected), true);
			await Navigation.PushPopupAsync(userPage);
		}

		async void delegatedUserSelected(object item)
		{
			if (item == null)
				return;
			
            var listItem = item as ListItem;
            var user = new DelegatedUser
            {
                UserId = (string)listItem.Id,
                Name = listItem.Name
            };
			// Choosing the user that is already delegated does nothing.
			if (ViewModel.DelegatedUser.UserId == user.UserId)
				return;

			var success = await ViewModel.ChangeDelegatedUser(user).ExecuteWithLoading(Properties.Resources.UserChanging);
			if (success)
			{
				// When the change succeeds, a ReloadFoldersAction message is sent from
				// ApplicationBase.Current to its subscribers.
				MessagingCenter.Send(ApplicationBase.Current, "ReloadFoldersAction");
			}
			else
			{
				UserDialogs.Instance.Toast(Properties.Resources.CantChangeUser);
			}
		}

		async void onDelegateRightsTapped(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new DelegateRightsPage());
		}

		void onUploadLogTapped(object sender, EventArgs e)
		{
			LogHelper.UploadLogActions();
		}

		void onDoneClicked(object sender, EventArgs e)
		{
			Navigation.PopModalAsync();
		}

		void useHardwareKeyOnToggled(object sender, ToggledEventArgs e)
		{
			// Only switching the toggle on starts USB setup; switching it off does nothing here.
			if (e.Value)
			{
				SignatureManager.InitUsb();
			}
		}
	}
}
