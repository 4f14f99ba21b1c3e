/*
 * Backs a change-password form with three bindable password fields, the stored login and the app
 * color. AttemptToChangePass shows a toast and returns false when any field is blank or
 * whitespace, or when the new password and its confirmation differ. Otherwise it calls the web
 * service inside a Busy scope. It returns true only if a response comes back with Success set.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Properties;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	public class ChangePasswordPageViewModel : BaseViewModel
	{
		string _oldPassword;

		public string OldPassword
		{
			get { return _oldPassword; }
			set { SetPropertyChanged(ref _oldPassword, value); }
		}

		string _newPassword;

		public string NewPassword
		{
			get { return _newPassword; }
			set { SetPropertyChanged(ref _newPassword, value); }
		}

		string _confirmPassword;

		public string ConfirmPassword
		{
			get { return _confirmPassword; }
			set { SetPropertyChanged(ref _confirmPassword, value); }
		}

		public string Login { get { return Settings.UserLogin; } }

		public Color MainColor { get { return ApplicationBase.Current.MainAppColor; } }

		Command _changePassword;

		public Command ChangePassword
		{
			get
			{
				// The command is created once and can run only while IsNotBusy. It does not await
				// the returned task, so its bool result is discarded.
				return _changePassword ?? (_changePassword = new Command(() =>
																										{
																											AttemptToChangePass();

																										}, () => IsNotBusy));
			}
		}

		public async Task<bool> AttemptToChangePass()
		{
			var oldPasswordIsBlank = string.IsNullOrWhiteSpace(OldPassword);
			var newPasswordIsBlank = string.IsNullOrWhiteSpace(NewPassword);
			var confirmIsBlank = string.IsNullOrWhiteSpace(ConfirmPassword);

			if (oldPasswordIsBlank || newPasswordIsBlank || confirmIsBlank)
			{
				ApplicationBase.Current.ShowToast(Resources.YouMustFillAllFields);
				return false;
			}

			// String inequality is ordinal and case-sensitive, so "Abc" and "abc" count as a
			// mismatch.
			if (NewPassword != ConfirmPassword)
			{
				ApplicationBase.Current.ShowToast(Resources.PasswordsDoNotMatch);
				return false;
			}

			ChangePasswordInfo response = null;

			using (new Busy(this))
			{
				response = await WebService.ChangePasswordHelper.ChangePasssword(OldPassword, NewPassword, Settings.RememberMe);
			}

			return response != null && response.Success;
		}
	}
}
