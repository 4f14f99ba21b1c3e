/*
 * Lets the user choose a certification center and a private key, enter a password and connect
 * through the view model. On iOS the key comes from a list of files in the signature storage
 * folder, on other platforms from a file picker, and on Android it can also come from a hardware
 * key. The two picker handlers turn a selected index into an item of the matching view model list.
 * A successful connect pops this page, and the view model's SignedIn event also sends
 * "AuthenticationComplete" and opens the main page.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.CoreStandard.Controls;
using Common.CoreStandard.Properties;
using Common.CoreStandard.ViewModel;
using Plugin.FilePicker;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using System.Threading.Tasks;
using Plugin.NetStandardStorage;
using Plugin.NetStandardStorage.Implementations;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Common.CoreStandard.Helpers;
using EUSignStandardCommon;
using EUSignStandardCommon.Model;

namespace Common.CoreStandard.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecureConnectionPage : SecureConnectionPageXaml
    {
        public SecureConnectionPage()
        {
            InitializeComponent();
            Title = Common.CoreStandard.Properties.Resources.SecureConnection;

            // Only Android listens for hardware key changes, so a plugged or removed device
            // reloads the key.
            if (Device.RuntimePlatform == Device.Android){
                SignatureManager.HardwareKeysChanged += onHardwareKeysChanged;
            }

            centerPicker.SelectedIndexChanged += onCenterChanged;
            pkPicker.SelectedIndexChanged += onKeyChanged;

            ViewModel.SignedIn += (object sender, EventArgs args) =>
            {
                Navigation.PopAsync();
                MessagingCenter.Send<ApplicationBase>(ApplicationBase.Current, "AuthenticationComplete");

                ApplicationBase.Current.GotoMainPage();  
            };
        }

        public SecureConnectionPage(UrlSettingsViewModel.WebServiceURLViewModel webServiceVM) : this()
        {
            ViewModel.FillData(webServiceVM);
            // The change handler is attached in the parameterless constructor, which runs first,
            // so setting this index also sets ViewModel.CertificationCenter through
            // onCenterChanged.
            centerPicker.SelectedIndex = ViewModel.GetCurrentCenterIndex();
        }

        void onHardwareKeyOnToggled(object sender, ToggledEventArgs e)
        {
            // Switching on initializes USB before the keys are read; switching off clears the key
            // and shows the "not specified" label.
            if (e.Value)
            {
                SignatureManager.InitUsb();
                setHardwareKey();
            }
            else
            {
                ViewModel.Key = null;
                ViewModel.KeyName = $"{Common.CoreStandard.Properties.Resources.Key} {Common.CoreStandard.Properties.Resources.NotSpecifiedLower}";
            }

        }

        async void onSpecifyKeyClicked(object sender, EventArgs e)
        {
            // On iOS the storage folder's files fill KeysFiles and the key picker is focused, so
            // the choice arrives later through onKeyChanged.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                var fileSystem = new FileSystem();
                var folder = fileSystem.GetFolderFromPath(SignatureManager.GetStorageDirectory());
                var files = folder.GetFiles();
                ViewModel.KeysFiles = files.ToList();
                pkPicker.Focus();
            }
            else
            {
                // If storage permission is refused or no file is picked, the method returns and
                // leaves the current key as it is.
                var success = await PermissionsHelper.CheckAndSetPermission(Permission.Storage);
                if (!success)
                {
                    return;
                }

                var file = await CrossFilePicker.Current.PickFile();
                if (file != null){
                    await Task.Delay(200);
                    ViewModel.KeyName = file.FileName;
                    ViewModel.Key = new PrivateKey{KeyData = file.DataArray, Name = file.FileName};
                }
            }
        }

        void onPasswordCompleted(object sender, EventArgs e)
        {
            // Finishing the password entry connects just as the button does.
            connect();
        }

        void onHardwareKeysChanged(object sender, EventArgs eventArgs)
        {
            setHardwareKey();
        } 

        async void setHardwareKey(){
            var keys = await SignatureManager.GetHardwareKeys()
                        .ExecuteWithLoading(Common.CoreStandard.Properties.Resources.ReadingHardwareKeys);

            // With no keys, only the label is reset and any earlier Key stays set.
            if (keys == null || keys.Count == 0){
                ViewModel.KeyName = $"{Common.CoreStandard.Properties.Resources.Key} {Common.CoreStandard.Properties.Resources.NotSpecifiedLower}";
                return;
            }

            // Only the first key is used, so with two devices keys[0] wins.
            var key = keys[0];
            ViewModel.KeyName = key.Name;
            ViewModel.Key = key; 
        }

        void onKeyChanged(object o, EventArgs eventArgs){
            int sindex = pkPicker.SelectedIndex;
            // An index of -1 means nothing is selected and would be out of range in the list
            // below.
            if (sindex < 0){
                return;
            }
            // The picker index is used directly as the KeysFiles index, so both must list files in
            // the same order.
            ViewModel.KeyFile = ViewModel.KeysFiles[sindex];
        }

        void onCenterChanged(object o, EventArgs eventArgs){
            int sindex = centerPicker.SelectedIndex;
            if (sindex < 0){
                return;
            }
            ViewModel.CertificationCenter = ViewModel.KCCs[sindex];
        }

        void connectClicked(object sender, EventArgs e)
        {
            connect();
        }

        async void connect(){
            var success = await ViewModel.Connect();
            // A failed connect keeps the page open so the user can retry.
            if (!success){
                return;
            }
            // Pops only when the stack has pages, so an empty stack is left alone.
            if (Navigation.NavigationStack.Any()){
                await Navigation.PopAsync();
            }
        }
    }
}
