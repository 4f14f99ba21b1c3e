/*
 * Code-behind for the login screen. It passes field focus and Enter presses to the view model and
 * sends each alternative sign-in tap either to a view model call or to a new page. On UWP, when
 * scanner QR login is allowed, it gathers characters from keyboard listener messages into a QR
 * string and submits that string when a newline arrives. The subscription is made in OnAppearing
 * and removed in OnDisappearing.
 */
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.CoreStandard.Tools;

namespace Common.CoreStandard.View
{
	public partial class LoginPage : LoginPageXaml
	{
		/// <summary>
		/// Buffer of scanned characters. It is cleared after each submit and whenever a login field
		/// has focus.
		/// </summary>
		private string _authenticationQr = string.Empty;

		public LoginPage(AuthenticationViewModel viewModel) : base(viewModel)
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			if (Device.RuntimePlatform != Device.UWP)
			{
				return;
			}

			if (!ApplicationBase.Current.AllowQrAuthWithScanner)
			{
				return;
			}

			// Unsubscribing first stops repeated appearances from stacking handlers, which would
			// append each character more than once.
			MessagingCenter.Unsubscribe<IKeyboardListener, char>(this, Messages.KeyboardListener);
			MessagingCenter.Subscribe<IKeyboardListener, char>(this, Messages.KeyboardListener, (sender, args) =>
			{
				// Keys pressed while a field is focused are the user typing, so the partial scan
				// is thrown away.
				if (LoginEntry.IsFocused || PasswordEntry.IsFocused)
				{
					_authenticationQr = string.Empty;
					return;
				}

				// A newline ends a scan. For example, 'A', 'B', '\n' submits "AB", while a newline
				// alone is ignored.
				if (args == '\n')
				{
					if (string.IsNullOrWhiteSpace(_authenticationQr))
					{
						return;
					}

					ViewModel.AuthenticateByQrWithScanner(_authenticationQr);
					
					_authenticationQr = string.Empty;
					return;
				}

				_authenticationQr += args;
			});
		}

		protected override void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<IKeyboardListener, char>(this, Messages.KeyboardListener);
		}

		protected override void OnOrientationChanged(DeviceOrientation orientation)
		{
			base.OnOrientationChanged(orientation);
			ViewModel.Orientation = orientation;
		}

		#region Events

		private void onFieldFocused(object sender, FocusEventArgs e)
		{
			ViewModel.IsKeyboardVisible = true;
		}

		private void onFieldUnfocused(object sender, FocusEventArgs e)
		{
			ViewModel.IsKeyboardVisible = false;
		}

		/// <summary>
		/// Enter on the login field moves focus to the password field, and Enter on the password
		/// field starts authentication. Blank text does nothing.
		/// </summary>
		private void onEntryCompleted(object sender, EventArgs e)
		{
			var entry = (Entry) sender;

			if (string.IsNullOrWhiteSpace(entry.Text))
			{
				return;
			}

			if (entry == LoginEntry)
			{
				PasswordEntry.Focus();
			}

			if (entry == PasswordEntry)
			{
				ViewModel.Authenticate.Execute(null);
			}
		}

		private void onAuthBySmsTapped(object sender, EventArgs e)
		{
			authByTempPass(true);
		}

		private void onAuthByEmailTapped(object sender, EventArgs e)
		{
			authByTempPass(false);
		}

		/// <summary>
		/// isSms is true for the SMS page and false for the email page. The page opens only if the
		/// secure connection is established.
		/// </summary>
		private async void authByTempPass(bool isSms)
		{
			var canEstablish = await ViewModel.TryEstablishSecureConnect();

			if (canEstablish)
			{
				await Navigation.PushAsync(new AltLoginPage(isSms));
			}
		}

		private void onAuthByGoogleTapped(object sender, EventArgs e)
		{
			ViewModel.LoginByOAuth2((int) AccountType.Google);
		}

		private void onAuthByFacebookTapped(object sender, EventArgs e)
		{
			ViewModel.LoginByOAuth2((int) AccountType.Facebook);
		}

		private async void onAuthBySignatureTapped(object sender, EventArgs e)
		{
			var canEstablish = await ViewModel.TryEstablishSecureConnect();

			if (canEstablish)
			{
				await Navigation.PushAsync(new SignatureLoginPage());
			}
		}

		private async void onAuthByMobileIDTapped(object sender, EventArgs e)
        {
			// This page opens without the secure connection check used by the SMS, email and
			// signature options.
			await Navigation.PushAsync(new MobileIDPage());
		}

		#endregion
	}
}
