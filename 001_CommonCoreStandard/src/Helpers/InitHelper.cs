/*
 * Runs the startup check through InitRepository.Init and acts on its status. Ok or a null result
 * returns at once. Statuses that block the app build a message, show it in an alert and then close
 * the application through IApplicationProvider. Update statuses go to an IUpdateProvider when one
 * is registered, and a forced update returns without the alert or the close.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Repository;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public static class InitHelper
    {
        public static async Task Init()
        {
            var initResult = await InitRepository.Init();
            if (initResult == null || initResult.Status == InitResult.Statuses.Ok)
            {
                return;
            }
            string message = string.Empty;
            switch (initResult.Status)
            {
                case InitResult.Statuses.SystemModuleNotAllowed:
                    // The message names the system module from ApplicationBase in quotes.
                    message = Resources.NoModule + " \"" + ApplicationBase.Current.SystemModule + "\"";
                    break;
                case InitResult.Statuses.SystemObjectKeyNotAllowed:
                    message = Resources.TheApplicationCanBeRunOnlyAtSubject + " \"" + ApplicationBase.Current.CurrentObject + "\"";
                    break;
                case InitResult.Statuses.NewVersionExists:
                    var updater1 = DependencyService.Get<IUpdateProvider>();
                    // A version that is new but not forced is skipped entirely when the global
                    // check is ignored or no updater is registered, and the app keeps running.
                    if (ApplicationBase.Current.IgnoreGlobalVersionCheck || updater1 == null)
                    {
                        return;
                    }
                    var versionType = await updater1.InstallNewVersion(initResult);
                    // A store update points the user to the platform store; any other version type
                    // only asks them to use the new version. In both cases the app is closed after
                    // the alert.
                    message = versionType == NewVersionType.Store ?
                        Resources.InstallNewVersionOfApplicationFrom + " " + getStoreName() :
                        Resources.UseNewVersionOfApplication;
                    break;
                case InitResult.Statuses.NewVersionForced:
                    var updater2 = DependencyService.Get<IUpdateProvider>();
                    if (updater2 != null)
                    {
                        await updater2.UpdateApp(initResult, Resources.DownloadingUpdates);
                    }
                    // A forced update returns here, so the alert and close below are not reached.
                    return;
                default:
                    return;
            }
            await UserDialogs.Instance.AlertAsync(message);
            DependencyService.Get<IApplicationProvider>().Close();
        }

        private static string getStoreName()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return Resources.PlayMarket;
                case Device.iOS:
                    return Resources.AppStore;
                default:
                    // Any platform other than Android or iOS gets the Windows store name.
                    return Resources.WindowsStore;
            }
        }
    }
}
