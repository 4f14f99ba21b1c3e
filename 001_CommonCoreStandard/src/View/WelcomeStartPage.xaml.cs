/*
 * Drives the welcome screen: the constructor wires an authenticate button that opens the
 * authentication page, and OnLoaded animates the label and button stacks in. It then tries a login
 * from the current session or secure storage, but only if the user is not authenticated, the
 * network is reachable and remember-me is set. It navigates to the main page only when that login
 * succeeds.
 */
using System;
using System.Threading.Tasks;
using Common.CoreStandard.Controls;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.CoreStandard.View
{
	public partial class WelcomeStartPage
	{
		public WelcomeStartPage()
		{
			InitializeComponent();

			BarTextColor = Color.White;
			BackgroundColor = BarBackgroundColor;

			AuthenticateButton.Clicked += async (s, e) =>
			{
				if (!AuthenticateButton.IsEnabled) return;

				AuthenticateButton.IsEnabled = false;

				ApplicationBase.Current.GotoAuthenticationPage();

				// Re-enabling after one second makes the IsEnabled check ignore repeated taps
				// within that window.
				await Task.Delay(TimeSpan.FromSeconds(1));

				AuthenticateButton.IsEnabled = true;
			};
		}

		protected async override void OnLoaded()
		{
			base.OnLoaded();

			await Task.Delay(300);

			await LabelStack.ScaleTo(1.0, 250, Easing.SinIn);
			await ButtonStack.ScaleTo(1.0, 250, Easing.SinIn);

			if (Settings.IsAutenticated || !ApplicationBase.IsNetworkReachable) return;

			if (!Settings.RememberMe) return;
			await ViewModel.TryLoginFromCurrentSessionOrSecureStorage();

			if (!Settings.IsAutenticated) return;
			try
			{
				ApplicationBase.Current.GotoMainPage();
			}
			catch { }
		}
	}
}
