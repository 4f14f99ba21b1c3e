using System.Linq;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace Common.CoreStandard.View
{
	/// <summary>
	/// The sign-in page: a tab with the sign-in form and a tab with the saved service addresses.
	/// It opens the pages that add and edit addresses when the address tab asks for them through
	/// MessagingCenter ("UrlEdit", Messages.AddSecureConnection, Messages.EditSecureConnection).
	/// Shown within a NavigationPage.
	/// </summary>
	public partial class AuthenticationPage : AuthenticationPageXaml
	{
		private readonly LoginPage _loginPage;
		private readonly UrlSettingsPage _urlSettingsPage;

		public AuthenticationPage()
		{
			InitializeComponent();

			_loginPage = new LoginPage(ViewModel)
			{
				Title = Properties.Resources.Login
			};
			_urlSettingsPage = new UrlSettingsPage(new UrlSettingsViewModel())
			{
				Title = Properties.Resources.WebServiceUrl.TrimEnd(':')
			};

			Children.Add(_loginPage);
			Children.Add(_urlSettingsPage);
		}

		/// <summary>
		/// The view model comes from the DependencyService, where an app may register its own
		/// subclass; every page gets a new one.
		/// </summary>
		protected override AuthenticationViewModel CreateViewModel()
		{
			return DependencyService.Get<AuthenticationViewModel>(DependencyFetchTarget.NewInstance);
		}

		/// <summary>
		/// Without any service address the address tab is shown first.
		/// </summary>
		protected override void OnLoaded()
		{
			base.OnLoaded();

			if (string.IsNullOrEmpty(Settings.Url))
			{
				CurrentPage = _urlSettingsPage;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Subscribed only while this page is on top, so one handler opens one page.
			MessagingCenter.Unsubscribe<ApplicationBase>(this, Messages.UrlEdit);
			MessagingCenter.Subscribe<ApplicationBase>(this, Messages.UrlEdit, sender => addUrl());

			MessagingCenter.Unsubscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.UrlEdit);
			MessagingCenter.Subscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.UrlEdit, (sender, url) => editUrl(url));

			MessagingCenter.Unsubscribe<ApplicationBase>(this, Messages.AddSecureConnection);
			MessagingCenter.Subscribe<ApplicationBase>(this, Messages.AddSecureConnection, sender => Navigation.PushAsync(new SecureConnectionPage()));

			MessagingCenter.Unsubscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.EditSecureConnection);
			MessagingCenter.Subscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.EditSecureConnection, (sender, url) => Navigation.PushAsync(new SecureConnectionPage(url)));
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			MessagingCenter.Unsubscribe<ApplicationBase>(this, Messages.UrlEdit);
			MessagingCenter.Unsubscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.UrlEdit);
			MessagingCenter.Unsubscribe<ApplicationBase>(this, Messages.AddSecureConnection);
			MessagingCenter.Unsubscribe<ApplicationBase, WebServiceURLViewModel>(this, Messages.EditSecureConnection);
		}

		/// <summary>
		/// Adds an address (scanned or typed); once it is connected, back to the sign-in form.
		/// </summary>
		private async void addUrl()
		{
			var urlAddPage = new UrlAddPage();
			urlAddPage.UrlAdded += async (sender, args) =>
			{
				if (Navigation.NavigationStack.LastOrDefault() == urlAddPage)
				{
					await Navigation.PopAsync();
				}

				CurrentPage = _loginPage;
			};

			await Navigation.PushAsync(urlAddPage);
		}

		/// <summary>
		/// Edits a saved address. UrlEditPage changes the entry of the list and makes it the
		/// current address when it connected; the stored list is then brought in line with it.
		/// </summary>
		private async void editUrl(WebServiceURLViewModel url)
		{
			var storedUrl = url.FullWebServiceUrl;
			var urlEditPage = new UrlEditPage(url);
			urlEditPage.Disappearing += (sender, args) =>
			{
				if (string.IsNullOrEmpty(url.FullWebServiceUrl) || url.FullWebServiceUrl != Settings.Url)
				{
					return;
				}

				var urls = Settings.Urls;
				var index = urls.IndexOf(urls.FirstOrDefault(u => u.FullWebServiceUrl == storedUrl));
				if (index < 0)
				{
					urls.Add(url);
				}
				else
				{
					urls[index] = url;
				}
				Settings.Urls = urls;
				storedUrl = url.FullWebServiceUrl;
			};

			await Navigation.PushAsync(urlEditPage);
		}
	}
}
