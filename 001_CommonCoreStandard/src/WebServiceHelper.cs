using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Tools;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.CoreStandard
{
	/// <summary>
	/// Client of the server's web methods. A named call is posted as JSON to
	/// "{service}/Execute?{query}&amp;pureJson=" with the method name, its parameters and the session
	/// ticket, and the reply body is the bare result. No call throws: a failure gives null,
	/// default(T) or false.
	/// </summary>
	public static class WebServiceHelper
	{
		/// <summary>
		/// Text of the server's reply to a call whose ticket it does not know.
		/// </summary>
		private const string NotSignedInMessage = "not signed in";

		/// <summary>
		/// Calls the method and reads the reply as T. Gives default(T) when the call fails or the
		/// reply does not fit T.
		/// </summary>
		public static async Task<T> Execute<T>(string method, object parameters = null, ExecuteParameters executeParameters = null)
		{
			var reply = await Execute(method, parameters, executeParameters).ConfigureAwait(false);
			if (reply == null)
			{
				return default(T);
			}

			try
			{
				return JsonConvert.DeserializeObject<T>(reply);
			}
			catch (Exception ex)
			{
				LogHelper.WriteToLog(method, "Reply is not " + typeof(T).Name, ex.Message);
				return default(T);
			}
		}

		/// <summary>
		/// Calls the method and gives the reply body as it came, e.g. "true", "123" or "file.pdf";
		/// null when the call failed.
		/// </summary>
		public static Task<string> Execute(string method, object parameters, ExecuteParameters executeParameters = null)
		{
			executeParameters = executeParameters ?? new ExecuteParameters();
			var body = new
			{
				method,
				parameters,
				ticket = executeParameters.IsAnonymous ? string.Empty : Settings.Ticket
			};

			return CallWebMethod("Execute", body, executeParameters, method);
		}

		/// <summary>
		/// Calls a method whose reply is true or false. A failed call gives false.
		/// </summary>
		public static async Task<bool> ExecuteBool(string method, object parameters, ExecuteParameters executeParameters = null)
		{
			var reply = await Execute(method, parameters, executeParameters).ConfigureAwait(false);

			bool result;
			return bool.TryParse(reply?.Trim().Trim('"'), out result) && result;
		}

		/// <summary>
		/// Posts the parameters as JSON to an address of the caller's own. The reply is not read,
		/// and a failure is only logged.
		/// </summary>
		public static async Task Post(string url, object parameters)
		{
			try
			{
				using (var httpClient = HttpClientHelper.GetHttpClient())
				{
					var content = new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json");
					var response = await httpClient.PostAsync(url, content).ConfigureAwait(false);
					LogHelper.WriteToLog(nameof(Post), url, ((int)response.StatusCode).ToString());
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteToLog(nameof(Post), url, ex.Message);
			}
		}

		/// <summary>
		/// Awaits the task and gives its result, or default(T) when it throws.
		/// </summary>
		public static async Task<T> GetSafe<T>(Task<T> task)
		{
			try
			{
				return await task;
			}
			catch (Exception ex)
			{
				LogHelper.WriteToLog(nameof(GetSafe), ex.GetType().Name, ex.Message);
				ApplicationBase.TrackException(ex);
				return default(T);
			}
		}

		/// <summary>
		/// Posts the body as JSON to "{service}/{webMethod}?{query}&amp;pureJson=" and gives the reply
		/// body of an HTTP 200, else null. Only transport failures are tried again, up to
		/// TryConnectCount times in all; cancelling the token stops at once.
		/// </summary>
		internal static async Task<string> CallWebMethod(string webMethod, object body, ExecuteParameters executeParameters, string logName = null)
		{
			logName = logName ?? webMethod;
			var url = string.IsNullOrEmpty(executeParameters.CustomUrl) ? Settings.Url : executeParameters.CustomUrl;
			if (string.IsNullOrEmpty(url))
			{
				LogHelper.WriteToLog(logName, "Url not set");
				return null;
			}

			// The query of the address is kept and pureJson is added, as for ChangePassword.
			var urlParts = url.Split('?');
			Uri uri;
			if (!Uri.TryCreate(urlParts[0] + "/" + webMethod + "?" + (urlParts.Length > 1 ? urlParts[1] : string.Empty) + "&pureJson=", UriKind.Absolute, out uri)
				|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				LogHelper.WriteToLog(logName, "Wrong url " + url);
				return null;
			}

			var content = JsonConvert.SerializeObject(body);
			var token = executeParameters.CancellationToken;
			var attempts = Math.Max(1, executeParameters.TryConnectCount);
			Exception lastError = null;

			for (var attempt = 1; attempt <= attempts; attempt++)
			{
				if (token.IsCancellationRequested)
				{
					return null;
				}

				HttpResponseMessage response;
				string reply;
				try
				{
					using (var httpClient = HttpClientHelper.GetHttpClient(executeParameters.IsLongRequest, executeParameters.Certificate))
					using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
					{
						request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
						request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(Settings.Culture));
						request.Content = new StringContent(content, Encoding.UTF8, "application/json");

						response = await httpClient.SendAsync(request, token).ConfigureAwait(false);
						reply = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					}
				}
				catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is OperationCanceledException || ex is WebException)
				{
					if (token.IsCancellationRequested)
					{
						LogHelper.WriteToLog(logName, "Cancelled");
						return null;
					}

					// A refused connection, a lost network or a timeout: worth another try.
					lastError = ex;
					LogHelper.WriteToLog(logName, "Attempt " + attempt + " of " + attempts + " failed", ex.Message);
					continue;
				}
				catch (Exception ex)
				{
					LogHelper.WriteToLog(logName, "Failed", ex.Message);
					ApplicationBase.TrackException(ex);
					return null;
				}

				if (response.IsSuccessStatusCode)
				{
					return reply;
				}

				// The server refused the call; its reason is the plain-text body.
				LogHelper.WriteToLog(logName, "HTTP " + (int)response.StatusCode, reply);
				if (!executeParameters.IsAnonymous && response.StatusCode == HttpStatusCode.InternalServerError
					&& reply != null && reply.IndexOf(NotSignedInMessage, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					send(Messages.WebServiceExceptionOccured, reply);
				}
				return null;
			}

			LogHelper.WriteToLog(logName, "Cannot connect to server", lastError?.Message);
			// Anonymous calls (ping, sign-in, crash reports) report the failure to their
			// callers themselves.
			if (!executeParameters.IsAnonymous)
			{
				send(Messages.NetworkExceptionOccurred, lastError?.Message);
			}
			return null;
		}

		private static void send(string message, string text)
		{
			var app = ApplicationBase.Current;
			if (app == null)
			{
				return;
			}

			// Told on the main loop, as the subscribers change pages; the call itself never throws.
			try
			{
				Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(app, message, text ?? string.Empty));
			}
			catch (Exception ex)
			{
				LogHelper.WriteToLog(message, ex.Message);
			}
		}
	}
}
