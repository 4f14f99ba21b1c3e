using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Common.CoreStandard.WebService;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// The welcome page: its texts (apps replace them in a subclass) and the sign-in at start with
	/// the account saved by "remember me".
	/// </summary>
	public class WelcomeViewModel : BaseViewModel
	{
		private string _firstLabelText;
		private string _secondLabelText;
		private string _authButtonText;
		private Color _authButtonColor;
		private string _authenticationStatus;

		public WelcomeViewModel()
		{
			Title = Resources.Welcome;
			_firstLabelText = Resources.FirstGreetingsLine;
			_secondLabelText = Resources.SecondGreetingsLine;
			_authButtonText = Resources.Login;
			_authButtonColor = ApplicationBase.Current.MainAppColor;
		}

		#region Properties

		public string FirstLabelText
		{
			get { return _firstLabelText; }
			set { SetPropertyChanged(ref _firstLabelText, value); }
		}

		public string SecondLabelText
		{
			get { return _secondLabelText; }
			set { SetPropertyChanged(ref _secondLabelText, value); }
		}

		public string AuthButtonText
		{
			get { return _authButtonText; }
			set { SetPropertyChanged(ref _authButtonText, value); }
		}

		public Color AuthButtonColor
		{
			get { return _authButtonColor; }
			set { SetPropertyChanged(ref _authButtonColor, value); }
		}

		public string AuthenticationStatus
		{
			get { return _authenticationStatus; }
			set { SetPropertyChanged(ref _authenticationStatus, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Signs in again at start. The account saved for the last user on the current server
		/// gives a fresh session; without one, the session saved at the last sign-in is taken up
		/// (should the server no longer know it, the first call fails and ApplicationBase sends
		/// the user to sign-in). Settings.IsAutenticated tells the outcome. A secure address is
		/// left to the sign-in page, which opens its tunnel first; a sign-in that needs a temporary
		/// password goes on to the sign-in page, which asks for it.
		/// </summary>
		public async Task TryLoginFromCurrentSessionOrSecureStorage()
		{
			if (Settings.IsAutenticated || IsBusy)
			{
				return;
			}

			if (string.IsNullOrEmpty(Settings.Url) || Settings.WebServiceURL.IsSecure)
			{
				return;
			}

			var account = Settings.Utility.Find(Settings.UserLogin, Settings.ServerId);
			if (account == null || string.IsNullOrEmpty(account.Password))
			{
				if (!string.IsNullOrEmpty(Settings.Ticket) && !Settings.NeedChangePassword)
				{
					Settings.IsAutenticated = true;
					MessagingCenter.Send(ApplicationBase.Current, Messages.AuthenticationComplete);
				}
				return;
			}

			LoginInfo loginInfo;
			using (new Busy(this))
			{
				AuthenticationStatus = Resources.SigningIn;
				loginInfo = await LoginHelper.Login(account.Login, account.Password);
			}

			if (!loginInfo.Success)
			{
				AuthenticationStatus = loginInfo.FailReason;
				ApplicationBase.Current.ShowToast(loginInfo.FailReason);
				return;
			}

			AuthenticationStatus = string.Empty;

			if (loginInfo.TempPasswordRequired)
			{
				ApplicationBase.Current.GotoAuthenticationPage();
				return;
			}

			// A sign-in that asks for a new password is finished on the sign-in page, whose
			// change of password goes on to the main page.
			if (Settings.IsAutenticated && loginInfo.NeedChangePassword)
			{
				Settings.IsAutenticated = false;
				return;
			}

			if (Settings.IsAutenticated)
			{
				MessagingCenter.Send(ApplicationBase.Current, Messages.AuthenticationComplete);
			}
		}

		#endregion
	}
}
