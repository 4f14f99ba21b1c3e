/*
 * Sends the INIT request with the current application's system module, object, app id, OS version
 * and runtime platform.
 */
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using System.Threading.Tasks;

namespace Common.CoreStandard.Repository
{
    public static class InitRepository
    {
        public static Task<InitResult> Init()
        {
            return WebServiceHelper.Execute<InitResult>("INIT",
                new
                {
                    system = ApplicationBase.Current.SystemModule,
					var = ApplicationBase.Current.CurrentObject,
					osversion = new VersionProvider().VersionName,
					appid = ApplicationBase.Current.AppId,
                    ostype = Xamarin.Forms.Device.RuntimePlatform == "UWP" ? "Windows" : Xamarin.Forms.Device.RuntimePlatform
                }
            );
        }
    }
}
