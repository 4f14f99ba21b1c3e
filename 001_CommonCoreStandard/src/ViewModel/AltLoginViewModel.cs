using System;
using System.Linq;
using System.Windows.Input;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Common.CoreStandard.WebService;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// Sign-in by a temporary password sent by SMS or e-mail. The phone number or address goes to
	/// the server's alternative sign-in (LOGINALTERNATIVE), which sends the password and gives a
	/// ticket; the password is then checked under that ticket (CHECKTEMPPASSALT). On success the
	/// session is opened and Messages.AuthenticatedByTempPass is sent from ApplicationBase.
	/// </summary>
	public class AltLoginViewModel : BaseViewModel
	{
		private bool _isSms;
		private string _id;
		private string _password;
		private string _message;
		private bool _isSent;

		/// <summary>
		/// The ticket the server gave with the temporary password; the check is made under it.
		/// </summary>
		private string _ticket;

		private ICommand _send;
		private ICommand _signIn;

		#region Properties

		public bool IsSms
		{
			get { return _isSms; }
			set
			{
				SetPropertyChanged(ref _isSms, value);

				Title = value ? Resources.LoginSms : Resources.LoginEmail;
				OnPropertyChanged(nameof(IdPlaceholder));
				OnPropertyChanged(nameof(IdKeyboard));
				OnPropertyChanged(nameof(SendText));
			}
		}

		/// <summary>
		/// Phone number or e-mail address.
		/// </summary>
		public string Id
		{
			get { return _id; }
			set { SetPropertyChanged(ref _id, value); }
		}

		public string IdPlaceholder
		{
			get { return IsSms ? Resources.EnterYourPhone : Resources.EnterYourMail; }
		}

		public Keyboard IdKeyboard
		{
			get { return IsSms ? Keyboard.Telephone : Keyboard.Email; }
		}

		public string SendText
		{
			get
			{
				if (IsSent)
				{
					return Resources.SendAgainQuestion;
				}

				return IsSms ? Resources.PasswordFrom + " " + Resources.Sms : Resources.PasswordToEmail;
			}
		}

		public Color ButtonColor
		{
			get { return ApplicationBase.Current.MainAppColor; }
		}

		/// <summary>
		/// What is going on: sending, the server's message about the sent password, or why it
		/// failed.
		/// </summary>
		public string Message
		{
			get { return _message; }
			set { SetPropertyChanged(ref _message, value); }
		}

		public string Password
		{
			get { return _password; }
			set { SetPropertyChanged(ref _password, value); }
		}

		/// <summary>
		/// A password was sent, so it can be typed in.
		/// </summary>
		public bool IsSent
		{
			get { return _isSent; }
			set
			{
				if (SetPropertyChanged(ref _isSent, value))
				{
					OnPropertyChanged(nameof(SendText));
				}
			}
		}

		#endregion

		#region Commands

		public ICommand Send
		{
			get { return _send ?? (_send = new Command(SendTempPass)); }
		}

		public ICommand SignIn
		{
			get { return _signIn ?? (_signIn = new Command(CheckTempPass)); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Asks the server to send a temporary password to the phone or address.
		/// </summary>
		public async void SendTempPass()
		{
			if (IsBusy)
			{
				return;
			}

			var id = Id?.Trim();
			if (string.IsNullOrEmpty(id))
			{
				ApplicationBase.Current.ShowToast(IdPlaceholder);
				return;
			}

			if (IsSms && !isPhoneNumber(id))
			{
				ApplicationBase.Current.ShowToast(Resources.CheckThePhoneNumberIsCorrect);
				return;
			}

			if (!IsSms && !isEmail(id))
			{
				ApplicationBase.Current.ShowToast(Resources.WrongEmail);
				return;
			}

			LoginInfo result;
			using (new Busy(this))
			{
				Message = Resources.PasswordSending;
				result = LoginHelper.ToLoginInfo(await AltLoginRepository.LoginAlternative(id, IsSms ? Constants.AltLoginTypes.Sms : Constants.AltLoginTypes.Email));
			}

			if (result == null)
			{
				Message = Resources.CannotConnectToServer;
				return;
			}

			if (!result.Success || string.IsNullOrEmpty(result.Ticket))
			{
				Message = string.IsNullOrEmpty(result.FailReason) ? Resources.IncorrectLoginOrPassword : result.FailReason;
				return;
			}

			_ticket = result.Ticket;
			Password = string.Empty;
			Message = string.IsNullOrEmpty(result.TempPasswordMessage) ? Resources.PasswordFrom + " " + id : result.TempPasswordMessage;
			IsSent = true;
		}

		/// <summary>
		/// Checks the temporary password and, when the server accepts it, opens the session.
		/// </summary>
		public async void CheckTempPass()
		{
			if (IsBusy || !IsSent)
			{
				return;
			}

			var password = Password?.Trim();
			if (string.IsNullOrEmpty(password))
			{
				ApplicationBase.Current.ShowToast(Resources.SpecifyPassword);
				return;
			}

			System.Collections.Generic.Dictionary<string, object> reply;
			using (new Busy(this))
			{
				Message = Resources.PasswordVerification;
				reply = await AltLoginRepository.CheckTempPasswordAlt(password, _ticket);
			}

			var result = LoginHelper.ToLoginInfo(reply);
			if (result == null)
			{
				Message = Resources.CannotConnectToServer;
				return;
			}

			if (!result.Success)
			{
				Message = string.IsNullOrEmpty(result.FailReason) ? Resources.TempPasswordIsIncorrect : result.FailReason;
				return;
			}

			if (string.IsNullOrEmpty(result.Ticket))
			{
				result.Ticket = _ticket;
			}

			LoginHelper.OpenSession(result, LoginHelper.getLogin(reply, result));

			Message = string.Empty;
			MessagingCenter.Send(ApplicationBase.Current, Messages.AuthenticatedByTempPass);
		}

		/// <summary>
		/// Digits with an optional leading "+", spaces, brackets and dashes; 10 to 15 digits.
		/// </summary>
		private static bool isPhoneNumber(string text)
		{
			var digits = text.Count(char.IsDigit);
			return digits >= 10 && digits <= 15
				&& text.TrimStart('+').All(c => char.IsDigit(c) || c == ' ' || c == '-' || c == '(' || c == ')');
		}

		private static bool isEmail(string text)
		{
			var at = text.IndexOf('@');
			return at > 0 && at == text.LastIndexOf('@') && text.IndexOf('.', at) > at + 1 && !text.EndsWith(".");
		}

		#endregion
	}
}
