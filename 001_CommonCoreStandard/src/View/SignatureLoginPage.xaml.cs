/*
 * Code-behind for a key-based sign-in page. It feeds the view model a key, key file or
 * certification center, and it reacts when sign-in succeeds. The key comes from a picked file on
 * most platforms, from the storage folder on iOS, or from the first hardware key found. When the
 * view model raises SignedIn, the page pops itself, sends "AuthenticationComplete" and opens the
 * main page.
 */
#pragma warning disable CC0007 // Discard the returned value of a method

using System;
using System.Linq;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using EUSignStandardCommon; using EUSignStandardCommon.Model;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace Common.CoreStandard.View
{
    public partial class SignatureLoginPage
    {
        public SignatureLoginPage()
        {
            InitializeComponent();
            Title = string.Join(" ", Properties.Resources.SignInBy, Properties.Resources.ES);
            if (Device.RuntimePlatform == "Android")
            {
                // Only Android subscribes to hardware key changes, so only there does a key change
                // reselect the first hardware key.
                SignatureManager.HardwareKeysChanged += onHardwareKeysChanged;
            }
            centerPicker.SelectedIndexChanged += onCenterChanged;
            pkPicker.SelectedIndexChanged += onKeyChanged;
            ViewModel.SignedIn += (s, args) =>
            {
                Navigation.PopAsync();
                MessagingCenter.Send(ApplicationBase.Current, "AuthenticationComplete");
                ApplicationBase.Current.GotoMainPage();
            };
            // The constructor cannot await, so the view model's appearing logic is run
            // synchronously before construction finishes.
            AsyncHelpers.RunSync(async()=> await ViewModel.OnAppearinng());
        }

        private void onHardwareKeyOnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                SignatureManager.InitUsb();
                setHardwareKey();
            }
            else
            {
                // Turning the switch off clears the key, so a hardware key read earlier is not
                // used for sign-in.
                ViewModel.Key = null;
                ViewModel.KeyName = Properties.Resources.Key + " " + Properties.Resources.NotSpecifiedLower;
            }
        }
        private async void onSpecifyKeyClicked(object sender, EventArgs e)
        {
			if (Device.RuntimePlatform == "iOS")
			{
                // On iOS no file picker is used. Files in the signature storage folder are listed
                // in pkPicker, and choosing one sets KeyFile through onKeyChanged.
                IFileSystem fileSystem = new Plugin.NetStandardStorage.Implementations.FileSystem();
                IFolder folder = fileSystem.GetFolderFromPath(SignatureManager.GetStorageDirectory());
                var files = folder.GetFiles();
                ViewModel.KeysFiles = files.ToList();
                if (ViewModel.KeysFiles != null && ViewModel.KeysFiles.Any())
                {
                    foreach (var key in ViewModel.KeysFiles)
                    {
                        pkPicker.Items.Add(key.Name);
                    }
                    pkPicker.Focus();
                }
                return;
            }

            // On the other platforms, picking a file needs storage permission. If it is refused,
            // the key stays unchanged.
            if (!await PermissionsHelper.CheckAndSetPermission(Permission.Storage))
            {
                return;
            }


            var file = await CrossFilePicker.Current.PickFile();
            if (file != null)
            {
                await Task.Delay(200);
                ViewModel.KeyName = file.FileName;
                // The picked file's raw bytes become the key data, and the file name is used as
                // both the key name and the displayed name.
                ViewModel.Key = new PrivateKey()
                {
                    Name = file.FileName,
                    KeyData = file.DataArray
                };
            }
        }
        private void onPasswordCompleted(object sender, EventArgs e)
        {
            // Finishing the password entry starts sign-in through the same command, with no
            // parameter.
            ViewModel.SignIn.Execute(null);
        }

        private void onHardwareKeysChanged(object sender, EventArgs eventArgs)
        {
            setHardwareKey();
        }
        private async void setHardwareKey()
        {
            // Keys are read under a loading indicator, and only the first one returned is used.
            var keys = await SignatureManager.GetHardwareKeys().ExecuteWithLoading(Properties.Resources.ReadingHardwareKeys);
            if (keys == null || keys.Count == 0)
            {
                ViewModel.KeyName = Properties.Resources.Key + " " + Properties.Resources.NotSpecifiedLower;
                return;
            }
            var key = keys[0];
            ViewModel.KeyName = key.Name;
            ViewModel.Key = key;
        }

        private void onKeyChanged(object o, EventArgs eventArgs)
        {
            var index = pkPicker.SelectedIndex;
            if (index < 0)
                return;
            // The selected index is used only if it falls within KeysFiles.
            if (pkPicker.SelectedIndex < ViewModel.KeysFiles.Count)
                ViewModel.KeyFile = ViewModel.KeysFiles[index];
        }
        private void onCenterChanged(object o, EventArgs eventArgs)
        {
            var index = centerPicker.SelectedIndex;
            if (index < 0)
                return;
            // The picker index maps straight into KCCs, so the picker's items must be in the same
            // order as that list.
            ViewModel.CertificationCenter = ViewModel.KCCs[index];
        }
    }
}
