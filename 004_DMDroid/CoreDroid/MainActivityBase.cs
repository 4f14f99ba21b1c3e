// Common.CoreDroid (the project's Android base library, missing from the repository): the base of the app's
// main activity. It starts Xamarin.Forms, registers the platform's implementations of the library's
// interfaces, loads the app and hands it the links of its auto-config scheme and incoming notifications.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Tools;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.CoreDroid
{
    public abstract class MainActivityBase : FormsAppCompatActivity
    {
        /// <summary>
        /// The extra of a notification's intent that holds the push's data (JSON).
        /// </summary>
        internal const string PayloadExtra = "payload";

        public abstract ApplicationBase CreateApplication();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            registerPlatformServices();

            LoadApplication(CreateApplication());

            // The activity may have been started by a link of the app's scheme or a notification.
            handleIntent(Intent);
        }

        /// <summary>
        /// The activity is single-top: a link opened or a notification tapped while it runs arrives here.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            handleIntent(intent);
        }

        /// <summary>
        /// Hands a notification to the app; the app passes it on to its pages once the user is signed in.
        /// </summary>
        public static void SendPayload(NotificationPayload payload)
        {
            Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send(ApplicationBase.Current, Messages.IncomingPayloadReceivedInternal, payload));
        }

        /// <summary>
        /// A tapped notification's data goes to the app, which opens its page at once. A view intent's link
        /// goes to the app, which takes it as a connection link when its scheme is the app's auto-config
        /// prefix (or the prefix with "s" for https).
        /// </summary>
        private void handleIntent(Intent intent)
        {
            var data = intent?.GetStringExtra(PayloadExtra);
            if (data != null)
            {
                SendPayload(new NotificationPayload
                {
                    Payload = JsonConvert.DeserializeObject<Dictionary<string, object>>(data),
                    NotificationInteractionType = NotificationInteractionType.NotificationOpened
                });
                return;
            }

            if (intent == null || intent.Action != Intent.ActionView || intent.Data == null)
            {
                return;
            }

            var link = intent.Data.ToString();
            Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send(ApplicationBase.Current, Messages.IncomingUrl, link));
        }

        private void registerPlatformServices()
        {
            DependencyService.Register<IFileSystemHelper, FileSystemHelper>();
            DependencyService.Register<IFilePathProvider, FilePathProvider>();
            DependencyService.Register<IFileUploader, FileUploader>();
            DependencyService.Register<IFileOpener, FileOpener>();
            DependencyService.Register<IClientCertificateStorage, ClientCertificateStorage>();
            DependencyService.Register<ICrashReportProvider, CrashReportProvider>();
            DependencyService.Register<IDeviceOrientationProvider, DeviceOrientationProvider>();
            DependencyService.Register<IHttpClientHandlerProvider, HttpClientHandlerProvider>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<IUpdateProvider, UpdateProvider>();
            DependencyService.Register<IFirebaseAnalytics, FirebaseAnalytics>();
            DependencyService.RegisterSingleton<IApplicationProvider>(new ApplicationProvider(this));
            DependencyService.Register<EUSignStandardCommon.ISignatureRepository, Common.EUSignDroid.SignatureRepository>();
            DependencyService.Register<EUSignStandardCommon.ISignatureHelper, Common.EUSignDroid.SignatureHelper>();
            DependencyService.Register<EUSignStandardCommon.Interfaces.EUStorageBase, Common.EUSignDroid.Providers.EUStorage>();
        }
    }
}
