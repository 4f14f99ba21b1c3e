/*
 * Message keys held as strings, each equal to its own identifier text through nameof, so
 * publishers and subscribers that use the same key agree on one string.
 */
namespace Common.CoreStandard.Tools
{
	public class Messages
	{
		public const string IncomingPayloadReceived = nameof(IncomingPayloadReceived);
		public const string RegisteredForRemoteNotifications = nameof(RegisteredForRemoteNotifications);
		public const string NetworkExceptionOccurred = nameof(NetworkExceptionOccurred);
		public const string NetworkReachableChanged = nameof(NetworkReachableChanged);
		public const string IncomingPayloadReceivedInternal = nameof(IncomingPayloadReceivedInternal);
		public const string IncomingUrl = nameof(IncomingUrl);
		public const string AuthenticationComplete = nameof(AuthenticationComplete);
		public const string AuthenticatedByTempPass = nameof(AuthenticatedByTempPass);
		public const string UserLogout = nameof(UserLogout);
		public const string NeedChangePassword = nameof(NeedChangePassword);
		public const string LanguageChanged = nameof(LanguageChanged);
		public const string OpenBrowserHtml = nameof(OpenBrowserHtml);
		public const string OpenBrowserUri = nameof(OpenBrowserUri);
		public const string OpenWidget = nameof(OpenWidget);
		/// <summary>
		/// The value keeps the identifier's exact spelling, so any code that matches this message
		/// by a string literal must use that same spelling.
		/// </summary>
		public const string WebServiceExceptionOccured = nameof(WebServiceExceptionOccured);
		public const string UrlAdded = nameof(UrlAdded);
		public const string UrlEdit = nameof(UrlEdit);
		public const string UrlDelete = nameof(UrlDelete);
		public const string UrlChanged = nameof(UrlChanged);
		public const string ScanBarcode = nameof(ScanBarcode);
		public const string NavigationPageChanged = nameof(NavigationPageChanged);
		/// <summary>
		/// Unlike the other keys, this is a static readonly field rather than a const, so it cannot
		/// appear in a switch case label or an attribute argument; its value is still its name.
		/// </summary>
		public static readonly string KeyboardListener = nameof(KeyboardListener);
		public const string AddSecureConnection = nameof(AddSecureConnection);
		public const string EditSecureConnection = nameof(EditSecureConnection);
		public const string BarcodeScanedOnPage = nameof(BarcodeScanedOnPage);
		public const string HideMenu = nameof(HideMenu);
		public const string LocationTrackingParametersReceived = nameof(LocationTrackingParametersReceived);

		/// <summary>
		/// The class has a public constructor, but every member is constant or static, so an
		/// instance carries no state.
		/// </summary>
		public Messages()
		{
		}
	}
}
