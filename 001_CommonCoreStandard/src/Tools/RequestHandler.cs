/*
 * Turns a request result into a RequestHandlingResult and shows a matching message through
 * Acr.UserDialogs. A null result yields IsNull and shows nothing. A failed result shows its error
 * message, or else the default error message, and yields HasError. A successful result shows its
 * success message, or else the default, and yields an empty result. Messages appear about 400 ms
 * later from async void helpers, so HandleRequestResult returns before any dialog appears.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Tools.RequestHandling;
using Xamarin.Forms;

namespace Common.CoreStandard.Tools
{
	public static class RequestHandler
	{
		public static RequestHandlingResult HandleRequestResult(RequestHandlingParameters requestHandlingParameters)
		{
			if (requestHandlingParameters.RequestResult == null)
			{
				return new RequestHandlingResult
				{
					IsNull = true
				};
			}

			if (!requestHandlingParameters.RequestResult.Success)
			{
				tryShowError(requestHandlingParameters);

				return new RequestHandlingResult
				{
					HasError = true
				};
			}
            
			tryShowSuccess(requestHandlingParameters);

			return new RequestHandlingResult();
		}

		private static void tryShowError(RequestHandlingParameters requestHandlingParameters)
		{
			// The result's own message takes precedence over the default; if both are null or
			// empty, nothing is shown.
			if (!string.IsNullOrEmpty(requestHandlingParameters.RequestResult?.ErrorMessage))
			{
				showErrorMessage(requestHandlingParameters.RequestResult.ErrorMessage, 
					requestHandlingParameters.IsAwaitingClosureOnErrorMessage);

				return;
			}

			if (!string.IsNullOrEmpty(requestHandlingParameters.DefaultErrorMessage))
			{
				showErrorMessage(requestHandlingParameters.DefaultErrorMessage,
					requestHandlingParameters.IsAwaitingClosureOnErrorMessage);
			}
		}


		private static void tryShowSuccess(RequestHandlingParameters requestHandlingParameters)
		{
			if (!string.IsNullOrEmpty(requestHandlingParameters.RequestResult?.SuccessMessage))
			{
				showMessage(requestHandlingParameters.RequestResult.SuccessMessage,
					requestHandlingParameters.IsAwaitingClosureOnSuccessMessage);

				return;
			}

			if (!string.IsNullOrEmpty(requestHandlingParameters.DefaultSuccessMessage))
			{
				showMessage(requestHandlingParameters.DefaultSuccessMessage,
					requestHandlingParameters.IsAwaitingClosureOnSuccessMessage);
			}
		}

		private static async void showMessage(string message, bool isAwaitingClosure)
		{
			await Task.Delay(400);

			// The alert is awaited inside this method, but because the method is async void, its
			// caller never waits for the alert to close.
			if (isAwaitingClosure)
			{
				await UserDialogs.Instance.AlertAsync(message);
			}
			else
			{
				UserDialogs.Instance.Toast(message);
			}
		}

		private static async void showErrorMessage(string message, bool isAwaitingClosure)
		{
			await Task.Delay(400);

			if (isAwaitingClosure)
			{
				await UserDialogs.Instance.AlertAsync(message);
			}
			else
			{
				// Error text longer than the platform limit goes to an alert even when no closure
				// wait was requested. For example, a 60-character message is an alert on Android
				// (limit 50) but a toast elsewhere (limit 150).
				var maxCharCountForToast = Device.RuntimePlatform == "Android" ? 50 : 150;

				if (message.Length > maxCharCountForToast)
				{
					await UserDialogs.Instance.AlertAsync(message);
				}
				else
				{
					UserDialogs.Instance.Toast(message);
				}
			}
		}
	}
}
