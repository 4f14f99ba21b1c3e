using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Tools;
using Common.CoreStandard.View;
using Common.CoreStandard.ViewModel;
using Common.CoreStandard.WebService;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Common.CoreStandard
{
	/// <summary>
	/// Base of the apps built on this library. Apps override the properties below to configure the
	/// shared pages, and GotoMainPage to show their own main page. Start-up: the constructor calls
	/// Initialize; once the app's own Initialize has finished, the server's start-up check (INIT)
	/// runs and the first page is chosen.
	/// </summary>
	public class ApplicationBase : Application
	{
		/// <summary>
		/// A push notification that came before the sign-in.
		/// </summary>
		private NotificationPayload _pendingPayload;

		public ApplicationBase()
		{
			Current = this;
			Initialize();
		}

		#region Static

		/// <summary>
		/// The running app.
		/// </summary>
		public static new ApplicationBase Current { get; private set; }

		/// <summary>
		/// True while the device has a network connection. When the user turned the network check
		/// off (Settings.NeedCheckNetworkStatus), the network always counts as reachable.
		/// </summary>
		public static bool IsNetworkReachable
		{
			get { return !Settings.NeedCheckNetworkStatus || CrossConnectivity.Current.IsConnected; }
		}

		/// <summary>
		/// Asks for the storage permission when it is not granted yet.
		/// </summary>
		public static Task<bool> CheckStoragePermission()
		{
			return PermissionsHelper.CheckAndSetPermission(Permission.Storage);
		}

		/// <summary>
		/// Records a handled exception in the event log.
		/// </summary>
		public static void TrackException(Exception exception)
		{
			if (exception == null)
			{
				return;
			}

			LogHelper.WriteToLog("Exception", exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		#endregion

		#region Configuration

		/// <summary>
		/// The app's id on the server (INIT "appid").
		/// </summary>
		public virtual string AppId
		{
			get { return string.Empty; }
		}

		public virtual string AppName
		{
			get { return AppId; }
		}

		/// <summary>
		/// The server module the app needs (INIT "system").
		/// </summary>
		public virtual string SystemModule
		{
			get { return AppId; }
		}

		/// <summary>
		/// The server object the app must run in (INIT "var"); empty for any.
		/// </summary>
		public virtual string CurrentObject
		{
			get { return string.Empty; }
		}

		public virtual string MainAppColorHex
		{
			get { return null; }
		}

		/// <summary>
		/// MainAppColorHex as a colour; Color.Default when the app sets none.
		/// </summary>
		public Color MainAppColor
		{
			get { return string.IsNullOrEmpty(MainAppColorHex) ? Color.Default : Color.FromHex(MainAppColorHex); }
		}

		/// <summary>
		/// Colour of the confirming (green) buttons.
		/// </summary>
		public virtual string ConfirmHexColorHex
		{
			get { return "#1EAA33"; }
		}

		/// <summary>
		/// The address offered as the first connection.
		/// </summary>
		public virtual string DefaultUrl
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Scheme of the app's connection links: "{prefix}://host/path" adds the connection over
		/// http, "{prefix}s://host/path" over https.
		/// </summary>
		public virtual string AutoConfigUrlPrefix
		{
			get { return null; }
		}

		public virtual string AddConnectionIcon
		{
			get { return "add.png"; }
		}

		public virtual string AddSecureConnectionIcon
		{
			get { return "add_security.png"; }
		}

		/// <summary>
		/// Whether the server's new-version notice may be ignored.
		/// </summary>
		public virtual bool IgnoreGlobalVersionCheck
		{
			get { return false; }
		}

		/// <summary>
		/// Whether requests go through the platform's native HTTP handler.
		/// </summary>
		public virtual bool UseNativeHttpClient
		{
			get { return true; }
		}

		public virtual bool PushNotificationsEnabled
		{
			get { return false; }
		}

		public virtual bool ShowAddUrlButton
		{
			get { return true; }
		}

		public virtual bool ShowAddSecureConnection
		{
			get { return false; }
		}

		/// <summary>
		/// Whether the connection list offers the switch for the network check.
		/// </summary>
		public virtual bool ShowCheckNetworkStatus
		{
			get { return true; }
		}

		/// <summary>
		/// Whether the connection list offers export and import of urls.config.
		/// </summary>
		public virtual bool ShowUrlTransferButton
		{
			get { return true; }
		}

		public virtual bool AllowSmsAuth
		{
			get { return false; }
		}

		public virtual bool AllowEmailAuth
		{
			get { return false; }
		}

		public virtual bool AllowGoogleAuth
		{
			get { return false; }
		}

		public virtual bool AllowFacebookAuth
		{
			get { return false; }
		}

		public virtual bool AllowSignatureAuth
		{
			get { return false; }
		}

		public virtual bool AllowForgotPassword
		{
			get { return false; }
		}

		/// <summary>
		/// Whether a QR code read by a wired keyboard scanner signs in (UWP).
		/// </summary>
		public virtual bool AllowQrAuthWithScanner
		{
			get { return false; }
		}

		#endregion

		#region Start-up

		/// <summary>
		/// Registers the shared view models, hooks crash reporting and the network and session
		/// messages, then leaves the start (INIT check and first page) to the main loop, so that
		/// what an app registers after calling this base method is in place by then.
		/// </summary>
		protected virtual void Initialize()
		{
			// The library's texts follow the language chosen in the settings, not the device's.
			Common.CoreStandard.Properties.Resources.Culture = new System.Globalization.CultureInfo(Settings.Culture);
			LogHelper.Init();

			// The DI base pages resolve their view models here; apps may register subclasses after
			// this call.
			DependencyService.Register<WelcomeViewModel>();
			DependencyService.Register<AuthenticationViewModel>();

			AppDomain.CurrentDomain.UnhandledException += onUnhandledException;
			TaskScheduler.UnobservedTaskException += onUnobservedTaskException;

			MessagingCenter.Subscribe<ApplicationBase, string>(this, Messages.NetworkExceptionOccurred, (sender, message) => showNetworkError());
			MessagingCenter.Subscribe<ApplicationBase, string>(this, Messages.WebServiceExceptionOccured, (sender, message) => onSessionLost(message));
			MessagingCenter.Subscribe<ApplicationBase, string>(this, Messages.IncomingUrl, (sender, link) => onIncomingUrl(link));
			MessagingCenter.Subscribe<ApplicationBase, NotificationPayload>(this, Messages.IncomingPayloadReceivedInternal, (sender, payload) => onIncomingPayload(payload));
			MessagingCenter.Subscribe<ApplicationBase>(this, Messages.AuthenticationComplete, sender => sendPendingPayload());

			Device.BeginInvokeOnMainThread(start);
		}

		/// <summary>
		/// The INIT check comes first and may close the app. Then a remembered session goes to the
		/// welcome page, which signs in again by itself; anything else goes to sign-in.
		/// </summary>
		private async void start()
		{
			await InitHelper.Init();

			if (Settings.RememberMe && !string.IsNullOrEmpty(Settings.Ticket))
			{
				MainPage = new WelcomeStartPage().WithinNavigationPage(false);
			}
			else
			{
				StartRegistrationFlow();
			}
		}

		#endregion

		#region Navigation

		/// <summary>
		/// Shows the app's main page after sign-in. The library has no main page of its own.
		/// </summary>
		public virtual void GotoMainPage()
		{
		}

		/// <summary>
		/// Shows the sign-in page as the root.
		/// </summary>
		public virtual void StartRegistrationFlow()
		{
			MainPage = new AuthenticationPage().WithinNavigationPage(false);
		}

		public void GotoAuthenticationPage()
		{
			StartRegistrationFlow();
		}

		#endregion

		/// <summary>
		/// Forgets what was kept from the previous server (its version, certification files and
		/// session) after the current connection changed.
		/// </summary>
		public virtual void ClearAllCaches()
		{
			Settings.ItVersion = null;
			Settings.CurrentCertificationFile = null;
			Settings.Ticket = null;
			Settings.IsAutenticated = false;
		}

		public void ShowToast(string message, ToastPosition position = ToastPosition.Bottom)
		{
			UserDialogs.Instance.Toast(new ToastConfig(message) { Position = position });
		}

		#region Messages and errors

		/// <summary>
		/// A call failed for want of a connection: the no-network page is shown over the current
		/// one, once.
		/// </summary>
		private void showNetworkError()
		{
			if (MainPage == null || MainPage.Navigation.ModalStack.LastOrDefault() is NetworkConnectionError)
			{
				return;
			}

			MainPage.Navigation.PushModalAsync(new NetworkConnectionError());
		}

		/// <summary>
		/// The server no longer knows the session: the user is told why, signed out and sent to
		/// sign-in. Calls failing together are handled once.
		/// </summary>
		private void onSessionLost(string message)
		{
			if (!Settings.IsAutenticated)
			{
				return;
			}

			ShowToast(message);
			LoginHelper.Logout();
			StartRegistrationFlow();
		}

		/// <summary>
		/// A push notification handed over by the platform reaches the app's pages
		/// (Messages.IncomingPayloadReceived) at once when the user is signed in, else after the
		/// sign-in.
		/// </summary>
		private void onIncomingPayload(NotificationPayload payload)
		{
			_pendingPayload = payload;
			if (Settings.IsAutenticated)
			{
				sendPendingPayload();
			}
		}

		/// <summary>
		/// Sent from the main loop, so the main page shown at sign-in is in place first.
		/// </summary>
		private void sendPendingPayload()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				var payload = _pendingPayload;
				_pendingPayload = null;
				if (payload != null)
				{
					MessagingCenter.Send(this, Messages.IncomingPayloadReceived, payload);
				}
			});
		}

		/// <summary>
		/// A link of the app's scheme handed over by the platform adds its address as a connection
		/// and makes it current, as if typed on the add page.
		/// </summary>
		private async void onIncomingUrl(string link)
		{
			var prefix = AutoConfigUrlPrefix;
			if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(link)
				|| !link.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			var rest = link.Substring(prefix.Length);
			string address;
			if (rest.StartsWith("s://", StringComparison.OrdinalIgnoreCase))
			{
				address = "https://" + rest.Substring("s://".Length);
			}
			else if (rest.StartsWith("://", StringComparison.Ordinal))
			{
				address = "http://" + rest.Substring("://".Length);
			}
			else
			{
				return;
			}

			var prevViewModel = Settings.WebServiceURL;
			var fullUrl = await ConnectionHelper.CheckConnection(address, true);
			if (string.IsNullOrEmpty(fullUrl))
			{
				return;
			}

			if (prevViewModel.IsSecure)
			{
				EUSignStandardCommon.SignatureManager.SecurityDisconnect(prevViewModel.LocalPort);
			}

			Settings.Url = fullUrl;
			var urls = Settings.Urls;
			if (urls.All(u => u.FullWebServiceUrl != fullUrl))
			{
				var viewModel = new WebServiceURLViewModel
				{
					Title = address,
					WebServiceUrl = address,
					FullWebServiceUrl = fullUrl
				};
				urls.Add(viewModel);
				Settings.Urls = urls;
				MessagingCenter.Send(this, Messages.UrlAdded, viewModel);
			}

			ShowToast(Common.CoreStandard.Properties.Resources.SuccessfullyConnected);
		}

		private static void onUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var exception = e.ExceptionObject as Exception;
			if (exception != null)
			{
				sendCrashReport(exception);
			}
		}

		/// <summary>
		/// A background task failed with nobody waiting for it: it is reported, and the exception
		/// page asks the user to send the log and start again.
		/// </summary>
		private void onUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			e.SetObserved();
			sendCrashReport(e.Exception);

			Device.BeginInvokeOnMainThread(() =>
			{
				if (MainPage == null || MainPage.Navigation.ModalStack.LastOrDefault() is ExceptionPage)
				{
					return;
				}

				MainPage.Navigation.PushModalAsync(new ExceptionPage());
			});
		}

		private static void sendCrashReport(Exception exception)
		{
			TrackException(exception);
			try
			{
				CrashReportHelper.SendReport(exception);
			}
			catch (Exception reportException)
			{
				// The report itself failed (no reporter registered, no server); the log keeps it.
				TrackException(reportException);
			}
		}

		#endregion
	}
}
