/*
 * Signature-based login. GetGuid reads the stored auth data and returns its GUID, or shows a toast
 * and returns null. The caller signs that GUID and passes both values to LogIn. LogIn sends them
 * as JSON through LoginHelper's alternative login and raises SignedIn once that login reports
 * success.
 */
using System;
using System.Threading.Tasks;
using Common.CoreStandard.Repository;
using Newtonsoft.Json;
using Common.CoreStandard.ViewModel;
using Common.CoreStandard.WebService;

namespace Common.CoreStandard.Helpers
{
    public class SingInHelper 
    {
        public static async Task<string> GetGuid()
        {
            var data = await AltLoginRepository.GetAuthDataForSign();
            
            // A missing key and an empty value are both treated as having no data to sign. A value
            // that is not a string makes the cast throw.
            var guid = data.ContainsKey("GUID") ? (string)data["GUID"] : string.Empty;
            if (string.IsNullOrEmpty(guid))
            {
                ApplicationBase.Current.ShowToast(Properties.Resources.NoDataForSign);
                return null;
            }

            return guid;
        }

        public static async void LogIn(string guid, string sign, EventHandler<EventArgs> SignedIn, BaseViewModel viewModel)
        {
            var loginDic = new System.Collections.Generic.Dictionary<string, string>
            {
                { "GUID", guid },
                { "SIGN", sign }
            };

            var loginDataJson = JsonConvert.SerializeObject(loginDic);

			// The handler is declared as null first so the lambda can refer to itself and
			// unsubscribe. This makes each LogIn call fire SignedIn at most once.
			EventHandler<EventArgs> loginedHandler = null;
            loginedHandler = (sender, args) =>
			{
                // SignedIn gets the view model as its sender, not LoginHelper.
                SignedIn?.Invoke(viewModel, new EventArgs());
                LoginHelper.LoginedAlternative -= loginedHandler;
			};
			// The handler subscribes before the login starts, so an event raised while the login
			// is in progress is not missed.
			LoginHelper.LoginedAlternative += loginedHandler;
            await LoginHelper.LoginAlternative(loginDataJson, Constants.AltLoginTypes.SignCertificateLogin);
        }
    }
}
