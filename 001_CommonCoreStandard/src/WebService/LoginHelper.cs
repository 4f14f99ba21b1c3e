using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.CoreStandard.WebService
{
	/// <summary>
	/// Signs the user in and out. A successful sign-in fills the session in Settings, after which
	/// every call carries its ticket.
	/// </summary>
	public static class LoginHelper
	{
		/// <summary>
		/// Raised after an alternative sign-in (signature key, Google, Facebook) opened a session.
		/// </summary>
		public static event EventHandler<EventArgs> LoginedAlternative;

		/// <summary>
		/// Signs in with login and password through the server's Login web method. Never null: when
		/// the server cannot be reached, Success is false and FailReason says so. A session is
		/// opened only when the server does not ask for a temporary password as well; the account
		/// is saved when "remember me" is set.
		/// </summary>
		public static async Task<LoginInfo> Login(string login, string password)
		{
			var reply = await WebServiceHelper.CallWebMethod("Login", new { login, password }, new ExecuteParameters { IsAnonymous = true });

			LoginInfo loginInfo = null;
			if (!string.IsNullOrEmpty(reply))
			{
				try
				{
					loginInfo = JsonConvert.DeserializeObject<LoginInfo>(reply);
				}
				catch (JsonException ex)
				{
					LogHelper.WriteToLog(nameof(Login), "Reply is not LoginInfo", ex.Message);
				}
			}

			if (loginInfo == null)
			{
				return new LoginInfo { Success = false, FailReason = Resources.CannotConnectToServer };
			}

			if (!loginInfo.Success)
			{
				if (string.IsNullOrEmpty(loginInfo.FailReason))
				{
					loginInfo.FailReason = Resources.IncorrectLoginOrPassword;
				}
				LogHelper.WriteToLog(nameof(Login), login, loginInfo.FailReason);
				return loginInfo;
			}

			// With a temporary password still to come, the ticket is only good for checking it.
			if (loginInfo.TempPasswordRequired)
			{
				return loginInfo;
			}

			OpenSession(loginInfo, login);

			if (Settings.RememberMe)
			{
				// Save replaces the account kept for this login and server.
				Settings.Utility.Save(new Account { Login = login.ToUpper(), Password = password, ServerUrl = Settings.ServerId });
			}

			return loginInfo;
		}

		/// <summary>
		/// Signs in by data other than a password: the signed server GUID for a signature key
		/// (Constants.AltLoginTypes.SignCertificateLogin), or the token of an OAuth2 service.
		/// LoginedAlternative is raised once the session is open; a refusal is shown as a toast.
		/// </summary>
		public static async Task LoginAlternative(string loginDataJson, int type)
		{
			var result = await AltLoginRepository.LoginAlternative(loginDataJson, type);
			var loginInfo = ToLoginInfo(result);

			if (loginInfo == null || !loginInfo.Success || string.IsNullOrEmpty(loginInfo.Ticket))
			{
				var reason = loginInfo == null ? Resources.CannotConnectToServer
					: !string.IsNullOrEmpty(loginInfo.FailReason) ? loginInfo.FailReason : Resources.IncorrectLoginOrPassword;
				LogHelper.WriteToLog(nameof(LoginAlternative), type.ToString(), reason);
				ApplicationBase.Current?.ShowToast(reason);
				return;
			}

			OpenSession(loginInfo, getLogin(result, loginInfo));

			LoginedAlternative?.Invoke(null, EventArgs.Empty);
		}

		/// <summary>
		/// Reads a sign-in reply that came as a dictionary (LOGINALTERNATIVE, CHECKTEMPPASSALT)
		/// into LoginInfo; the keys are matched without case (SUCCESS, TICKET, ID, USERNAME,
		/// FAILREASON, ...). Null for no reply.
		/// </summary>
		public static LoginInfo ToLoginInfo(Dictionary<string, object> result)
		{
			if (result == null)
			{
				return null;
			}

			try
			{
				return JsonConvert.DeserializeObject<LoginInfo>(JsonConvert.SerializeObject(result));
			}
			catch (JsonException ex)
			{
				LogHelper.WriteToLog(nameof(ToLoginInfo), "Reply is not LoginInfo", ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Keeps the session of a successful sign-in: its ticket, the user and the server it
		/// belongs to.
		/// </summary>
		public static void OpenSession(LoginInfo loginInfo, string login)
		{
			login = login ?? string.Empty;

			Settings.Ticket = loginInfo.Ticket;
			Settings.UserLogin = login;
			Settings.UserName = loginInfo.UserName;
			Settings.UserId = loginInfo.Id;
			Settings.StorageUserId = !string.IsNullOrEmpty(loginInfo.Id) ? loginInfo.Id : login.ToUpper();
			Settings.ServerId = getServerId();
			Settings.NeedChangePassword = loginInfo.NeedChangePassword;
			Settings.IsAutenticated = true;

			LogHelper.WriteToLog("Login", login, "Success");
		}

		/// <summary>
		/// Ends the session on this device: the ticket is dropped, so the next start asks for a
		/// sign-in again. Saved credentials stay. Subscribers hear Messages.UserLogout.
		/// </summary>
		public static void Logout()
		{
			Settings.Ticket = null;
			Settings.IsAutenticated = false;
			Settings.NeedChangePassword = false;

			LogHelper.WriteToLog(nameof(Logout), Settings.UserLogin);

			if (ApplicationBase.Current != null)
			{
				MessagingCenter.Send(ApplicationBase.Current, Messages.UserLogout);
			}
		}

		/// <summary>
		/// The connection as the user entered it, so a secure tunnel's changing local port does
		/// not make it another server.
		/// </summary>
		private static string getServerId()
		{
			var connection = Settings.WebServiceURL;
			return serverIdOf(!string.IsNullOrEmpty(connection.WebServiceUrl) ? connection.WebServiceUrl : Settings.Url);
		}

		/// <summary>
		/// The server id of an address: without its query and closing slash, in lower case.
		/// </summary>
		internal static string serverIdOf(string webServiceUrl)
		{
			return webServiceUrl.Split('?')[0].Trim().TrimEnd('/').ToLowerInvariant();
		}

		/// <summary>
		/// The login the server names in its reply (LOGIN); else the user's id.
		/// </summary>
		internal static string getLogin(Dictionary<string, object> result, LoginInfo loginInfo)
		{
			var loginKey = result.Keys.FirstOrDefault(k => string.Equals(k, "LOGIN", StringComparison.OrdinalIgnoreCase));
			var login = loginKey != null ? result[loginKey] as string : null;
			return !string.IsNullOrEmpty(login) ? login : loginInfo.Id;
		}
	}
}
