using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Common.CoreStandard.View;
using Common.CoreStandard.WebService;
using EUSignStandardCommon;
using EUSignStandardCommon.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// The sign-in page: login and password (with "remember me", forgot password, a temporary
	/// password or a new password when the server asks for one), the alternative sign-ins
	/// (OAuth2 services, QR code from a wired scanner) and the layout of the page. A secure
	/// connection is opened before any sign-in when the current address needs one.
	/// </summary>
	public class AuthenticationViewModel : BaseViewModel
	{
		#region OAuth2 services

		// The app's client registrations with Google and Facebook are not part of the repository.
		private const string GoogleClientId = "";
		private const string GoogleScope = "email";
		private const string GoogleAuthorizeUrl = "https://accounts.google.com/o/oauth2/auth";
		private const string GoogleRedirectUrl = "https://www.googleapis.com/plus/v1/people/me";

		private const string FacebookClientId = "";
		private const string FacebookScope = "email";
		private const string FacebookAuthorizeUrl = "https://m.facebook.com/dialog/oauth/";
		private const string FacebookRedirectUrl = "https://www.facebook.com/connect/login_success.html";

		#endregion

		private string _userLogin;
		private string _password;
		private bool _isRememberUser;
		private string _authenticationStatus;
		private ImageSource _logoImage;
		private Color _authButtonColor;
		private DeviceOrientation _orientation;
		private bool _isKeyboardVisible;

		private ICommand _authenticate;
		private ICommand _forgotPassword;

		public AuthenticationViewModel()
		{
			_userLogin = Settings.UserLogin;
			_isRememberUser = Settings.RememberMe;
			_authButtonColor = ApplicationBase.Current.MainAppColor;
		}

		#region Properties

		public string UserLogin
		{
			get { return _userLogin; }
			set { SetPropertyChanged(ref _userLogin, value); }
		}

		public string Password
		{
			get { return _password; }
			set { SetPropertyChanged(ref _password, value); }
		}

		public bool IsRememberUser
		{
			get { return _isRememberUser; }
			set { SetPropertyChanged(ref _isRememberUser, value); }
		}

		/// <summary>
		/// What the page is busy with, shown beside the activity indicator.
		/// </summary>
		public string AuthenticationStatus
		{
			get { return _authenticationStatus; }
			set { SetPropertyChanged(ref _authenticationStatus, value); }
		}

		public ImageSource LogoImage
		{
			get { return _logoImage; }
			set { SetPropertyChanged(ref _logoImage, value); }
		}

		public Color AuthButtonColor
		{
			get { return _authButtonColor; }
			set { SetPropertyChanged(ref _authButtonColor, value); }
		}

		public DeviceOrientation Orientation
		{
			get { return _orientation; }
			set
			{
				if (SetPropertyChanged(ref _orientation, value))
				{
					onLayoutChanged();
				}
			}
		}

		/// <summary>
		/// Set while one of the entries has the focus.
		/// </summary>
		public bool IsKeyboardVisible
		{
			get { return _isKeyboardVisible; }
			set
			{
				if (SetPropertyChanged(ref _isKeyboardVisible, value))
				{
					onLayoutChanged();
				}
			}
		}

		/// <summary>
		/// On a phone in landscape with the keyboard up there is no room for the logo and the
		/// "remember me" row.
		/// </summary>
		private bool isCompact
		{
			get { return Device.Idiom == TargetIdiom.Phone && IsKeyboardVisible && Orientation == DeviceOrientation.Landscape; }
		}

		/// <summary>
		/// The form moves to the top while the keyboard is up, so the entries stay in sight.
		/// </summary>
		public LayoutOptions VerticalAlignment
		{
			get { return IsKeyboardVisible ? LayoutOptions.Start : LayoutOptions.CenterAndExpand; }
		}

		public GridLength LogoImageHeight
		{
			get { return isCompact ? new GridLength(0) : GridLength.Auto; }
		}

		public GridLength ForgotPasswordHeight
		{
			get { return isCompact ? new GridLength(0) : GridLength.Auto; }
		}

		public bool ForgotPasswordVisible
		{
			get { return ApplicationBase.Current.AllowForgotPassword; }
		}

		public bool AlternativeAuthVisible
		{
			get
			{
				var app = ApplicationBase.Current;
				return app.AllowSmsAuth || app.AllowEmailAuth || app.AllowGoogleAuth || app.AllowFacebookAuth || app.AllowSignatureAuth;
			}
		}

		public GridLength SmsAuthWidth
		{
			get { return authWidth(ApplicationBase.Current.AllowSmsAuth); }
		}

		public GridLength EmailAuthWidth
		{
			get { return authWidth(ApplicationBase.Current.AllowEmailAuth); }
		}

		public GridLength GoogleAuthWidth
		{
			get { return authWidth(ApplicationBase.Current.AllowGoogleAuth); }
		}

		public GridLength FacebookAuthWidth
		{
			get { return authWidth(ApplicationBase.Current.AllowFacebookAuth); }
		}

		/// <summary>
		/// The QR column has no icon: a QR code comes in from the wired scanner
		/// (AuthenticateByQrWithScanner), so the column takes no room.
		/// </summary>
		public GridLength QrAuthWidth
		{
			get { return authWidth(false); }
		}

		public GridLength SignatureAuthWidth
		{
			get { return authWidth(ApplicationBase.Current.AllowSignatureAuth); }
		}

		#endregion

		#region Commands

		public ICommand Authenticate
		{
			get { return _authenticate ?? (_authenticate = new Command(authenticate)); }
		}

		public ICommand ForgotPassword
		{
			get { return _forgotPassword ?? (_forgotPassword = new Command(forgotPassword)); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Opens the tunnel through the secure gateway when the current address is a secure one;
		/// true when the server can be reached (at once for an ordinary address). The key the
		/// tunnel was set up with is read again (the user is asked for its password).
		/// </summary>
		public async Task<bool> TryEstablishSecureConnect()
		{
			var connection = Settings.WebServiceURL;
			if (!connection.IsSecure)
			{
				return true;
			}

			string url;
			using (new Busy(this))
			{
				AuthenticationStatus = Resources.EstablishingSecureConnection;

				// The tunnel may be open already in this run (just set up on the connection page,
				// or by an earlier sign-in attempt).
				if (connection.LocalPort > 0 && await isReachable(connection.FullWebServiceUrl))
				{
					return true;
				}

				if (EUSettings.UseHardwareKey)
				{
					// A hardware key has to be plugged in and chosen again on the connection page.
					url = await ConnectionHelper.EstablishSecureConnection(connection.FullWebServiceUrl);
				}
				else
				{
					// The connection's key is stored under no user and no server (SecureConnectionViewModel).
					var readResult = await SignatureManager.ReadPrivateKey(connection.FileKeyName, string.Empty, string.Empty, null);
					if (!readResult.Success)
					{
						UserDialogs.Instance.Alert(readResult.Error, Resources.ErrorWhileKeyOpening);
						return false;
					}

					url = await ConnectionHelper.EstablishSecureConnection(connection.FileKeyName, connection.CertificationCenter ?? EUSettings.CertificationCenter, connection.FullWebServiceUrl);
				}
			}

			return !string.IsNullOrEmpty(url);
		}

		/// <summary>
		/// Signs in through an OAuth2 service (type is AccountType.Google or AccountType.Facebook
		/// as int); the token the service gives is handed to the server's alternative sign-in.
		/// </summary>
		public async void LoginByOAuth2(int type)
		{
			if (IsBusy || !await TryEstablishSecureConnect())
			{
				return;
			}

			var isGoogle = type == (int)AccountType.Google;
			var authenticator = new Xamarin.Auth.OAuth2Authenticator(
				isGoogle ? GoogleClientId : FacebookClientId,
				isGoogle ? GoogleScope : FacebookScope,
				new Uri(isGoogle ? GoogleAuthorizeUrl : FacebookAuthorizeUrl),
				new Uri(isGoogle ? GoogleRedirectUrl : FacebookRedirectUrl));

			authenticator.Completed += async (sender, args) =>
			{
				AuthenticationState.Authenticator = null;

				// Cancelled by the user, or refused by the service.
				if (!args.IsAuthenticated || args.Account == null)
				{
					return;
				}

				await loginAlternative(JsonConvert.SerializeObject(args.Account.Properties), type);
			};

			// Kept where the platform's redirect handler can find it.
			AuthenticationState.Authenticator = authenticator;

			new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);
		}

		/// <summary>
		/// Signs in with a QR code read by a wired scanner. The code carries the credentials in the
		/// JSON layout of a saved account ({"LOGIN": ..., "PASSWORD": ...}).
		/// </summary>
		public void AuthenticateByQrWithScanner(string qr)
		{
			if (IsBusy || string.IsNullOrWhiteSpace(qr))
			{
				return;
			}

			Account account = null;
			try
			{
				account = JsonConvert.DeserializeObject<Account>(qr.Trim());
			}
			catch (JsonException ex)
			{
				LogHelper.WriteToLog(nameof(AuthenticateByQrWithScanner), "Not an account", ex.Message);
			}

			if (account == null || string.IsNullOrWhiteSpace(account.Login) || string.IsNullOrEmpty(account.Password))
			{
				ApplicationBase.Current.ShowToast(Resources.IncorrectLoginOrPassword);
				return;
			}

			UserLogin = account.Login;
			Password = account.Password;
			authenticate();
		}

		private async void authenticate()
		{
			if (IsBusy)
			{
				return;
			}

			if (string.IsNullOrWhiteSpace(UserLogin) || string.IsNullOrEmpty(Password))
			{
				ApplicationBase.Current.ShowToast(Resources.EnterLoginAndPassword);
				return;
			}

			if (string.IsNullOrEmpty(Settings.Url))
			{
				ApplicationBase.Current.ShowToast(Resources.SpecifyWebServiceUrl);
				return;
			}

			if (!await TryEstablishSecureConnect())
			{
				return;
			}

			// LoginHelper saves the account when RememberMe is set, so it is set first.
			Settings.RememberMe = IsRememberUser;

			var login = UserLogin.Trim();
			LoginInfo loginInfo;
			using (new Busy(this))
			{
				AuthenticationStatus = Resources.SigningIn;
				loginInfo = await LoginHelper.Login(login, Password);
			}

			if (!loginInfo.Success)
			{
				AuthenticationStatus = loginInfo.FailReason;
				UserDialogs.Instance.Alert(loginInfo.FailReason, Resources.Login);
				return;
			}

			if (loginInfo.TempPasswordRequired)
			{
				loginInfo = await checkTempPassword(loginInfo, login, Password);
				if (loginInfo == null)
				{
					return;
				}
			}

			Password = string.Empty;
			AuthenticationStatus = string.Empty;

			completeAuthentication(loginInfo.NeedChangePassword);
		}

		/// <summary>
		/// The server asked for a temporary password as well (sent to the user by SMS or e-mail,
		/// as its message says). It is checked under the ticket of the sign-in; null when it was
		/// not given or not accepted.
		/// </summary>
		private async Task<LoginInfo> checkTempPassword(LoginInfo loginInfo, string login, string password)
		{
			var prompt = await UserDialogs.Instance.PromptAsync(
				string.IsNullOrEmpty(loginInfo.TempPasswordMessage) ? Resources.SpecifyPassword : loginInfo.TempPasswordMessage,
				Resources.SignInConfirmation,
				Resources.Ok,
				Resources.Cancel,
				Resources.Password,
				InputType.Password);

			if (!prompt.Ok || string.IsNullOrWhiteSpace(prompt.Text))
			{
				return null;
			}

			LoginInfo checkInfo;
			using (new Busy(this))
			{
				AuthenticationStatus = Resources.PasswordVerification;

				// CHECKTEMPPASS carries the session ticket, which is the one this sign-in gave.
				Settings.Ticket = loginInfo.Ticket;
				checkInfo = LoginHelper.ToLoginInfo(await AltLoginRepository.CheckTempPassword(prompt.Text.Trim()));
			}

			if (checkInfo == null || !checkInfo.Success)
			{
				Settings.Ticket = null;
				var reason = checkInfo == null ? Resources.CannotConnectToServer
					: !string.IsNullOrEmpty(checkInfo.FailReason) ? checkInfo.FailReason : Resources.TempPasswordIsIncorrect;
				AuthenticationStatus = reason;
				UserDialogs.Instance.Alert(reason, Resources.Login);
				return null;
			}

			// The reply may leave out what the sign-in already said.
			loginInfo.Ticket = string.IsNullOrEmpty(checkInfo.Ticket) ? loginInfo.Ticket : checkInfo.Ticket;
			loginInfo.NeedChangePassword = loginInfo.NeedChangePassword || checkInfo.NeedChangePassword;
			loginInfo.TempPasswordRequired = false;

			LoginHelper.OpenSession(loginInfo, login);

			if (Settings.RememberMe)
			{
				Settings.Utility.Save(new Account { Login = login.ToUpper(), Password = password, ServerUrl = Settings.ServerId });
			}

			return loginInfo;
		}

		private async Task loginAlternative(string loginData, int type)
		{
			var signedIn = false;
			EventHandler<EventArgs> handler = (sender, args) => signedIn = true;

			LoginHelper.LoginedAlternative += handler;
			try
			{
				using (new Busy(this))
				{
					AuthenticationStatus = Resources.SigningIn;
					await LoginHelper.LoginAlternative(loginData, type);
				}
			}
			finally
			{
				LoginHelper.LoginedAlternative -= handler;
			}

			// A refusal was already shown by LoginHelper.
			if (signedIn)
			{
				AuthenticationStatus = string.Empty;
				completeAuthentication(Settings.NeedChangePassword);
			}
		}

		/// <summary>
		/// Goes on to the main page, or first to the forced change of password when the server
		/// asks for one (ChangePasswordPage goes to the main page itself, or signs out on cancel).
		/// </summary>
		private void completeAuthentication(bool needChangePassword)
		{
			MessagingCenter.Send(ApplicationBase.Current, Messages.AuthenticationComplete);

			if (needChangePassword)
			{
				ApplicationBase.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new ChangePasswordPage(true)));
				return;
			}

			ApplicationBase.Current.GotoMainPage();
		}

		/// <summary>
		/// Asks the server whether the password can be recovered and shows its answer.
		/// </summary>
		private async void forgotPassword()
		{
			if (IsBusy)
			{
				return;
			}

			if (string.IsNullOrEmpty(Settings.Url))
			{
				ApplicationBase.Current.ShowToast(Resources.SpecifyWebServiceUrl);
				return;
			}

			if (!await TryEstablishSecureConnect())
			{
				return;
			}

			Dictionary<string, object> result;
			using (new Busy(this))
			{
				AuthenticationStatus = Resources.Loading;
				result = await AltLoginRepository.CheckPasswordRecovery();
			}

			if (result == null)
			{
				ApplicationBase.Current.ShowToast(Resources.CannotConnectToServer);
				return;
			}

			var allowed = getValue(result, "SUCCESS") is bool success && success;
			var message = getValue(result, "MESSAGE") as string;

			if (string.IsNullOrEmpty(message))
			{
				message = allowed ? Resources.SuccessfullyChecked : Resources.PasswordRecoveryForbidden;
			}

			await UserDialogs.Instance.AlertAsync(message, Resources.GetPassBy, Resources.Ok);
		}

		/// <summary>
		/// The service at the address answers PING (one attempt).
		/// </summary>
		private static async Task<bool> isReachable(string url)
		{
			var reply = await WebServiceHelper.Execute<Dictionary<string, object>>("PING", null, new ExecuteParameters { IsAnonymous = true, CustomUrl = url, TryConnectCount = 1 });
			return reply != null && getValue(reply, "Result") is bool result && result;
		}

		private static object getValue(Dictionary<string, object> result, string key)
		{
			var found = result.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
			return found == null ? null : result[found];
		}

		private void onLayoutChanged()
		{
			OnPropertyChanged(nameof(VerticalAlignment));
			OnPropertyChanged(nameof(LogoImageHeight));
			OnPropertyChanged(nameof(ForgotPasswordHeight));
		}

		private static GridLength authWidth(bool allowed)
		{
			return allowed ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
		}

		#endregion
	}
}
