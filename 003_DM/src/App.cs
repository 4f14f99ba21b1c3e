/*
 * Sets up one application on top of a shared base class, using property overrides that return
 * fixed values for the app id, colour, authentication options and connection features. Initialize
 * builds the colour resources, calls the base initialization, registers a local authentication
 * view model and applies the stored culture to two resource classes. It also subscribes to two
 * messages. Incoming notification payloads pass through onNotificationReceived, which either asks
 * the user first or goes straight to navigateToDocument, which opens a DocViewPage modally over
 * the current main page.
 */
using Common.CoreStandard.ViewModel;
using DM;
using DM.Helpers;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using DM.View;
using DM.View.Customizations;
using DM.ViewModel;
using System.Collections.Generic;
using System;
using System.Globalization;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.View;
using EUSignStandardCommon;

namespace DM
{
    public class App : ApplicationBase
    {
        public override string AppId
        {
            get { return "SMARTMANAGER"; }
        }

        public override string MainAppColorHex
        {
            get { return "#6D8AB9"; }
        }

        public override bool PushNotificationsEnabled
        {
            get { return true; }
        }

        public override bool UseNativeHttpClient
        {
            get { return false; }
        }

        public override bool ShowAddUrlButton
        {
            get { return false; }
        }

        public override bool ShowAddSecureConnection
        {
            get { return true; }
        }

        public override bool AllowSmsAuth
        {
            get { return true; }
        }

        public override bool AllowEmailAuth
        {
            get { return true; }
        }

        public override bool AllowGoogleAuth
        {
            get { return true; }
        }

        public override bool AllowFacebookAuth
        {
            get { return true; }
        }

        public override bool AllowSignatureAuth
        {
            get { return true; }
        }

        public override bool AllowForgotPassword
        {
            get { return true; }
        }

        public override string DefaultUrl
        {
            get { return "https://smartm-demo.example/wsdemo/ws/webservice.asmx"; }
        }

        public override string AutoConfigUrlPrefix
        {
            get { return "smartmanager.2018.itconfig"; }
        }

        protected override void Initialize()
        {
			// Colours are set before base.Initialize, so the colour keys already exist if the base
			// setup reads them.
			setGlobalResources();

            base.Initialize();

            // Maps the shared view model type to this app's subclass, so a DependencyService
            // lookup of the shared type returns the local implementation.
            DependencyService.Register<Common.CoreStandard.ViewModel.AuthenticationViewModel, ViewModel.AuthenticationViewModel>();

            MessagingCenter.Subscribe<ApplicationBase>(this, "AuthenticationComplete", (b) =>
			{
				// Clears the delegated user each time authentication completes, so a new session
				// starts without one.
				Helpers.Settings.DelegatedUser = null;
			});

			// One culture object is used for both resource classes, so app strings and signing
			// library strings share a language. An unknown culture name in Settings.Culture makes
			// the CultureInfo constructor throw here.
			var ukCultureInfo = new CultureInfo(Common.CoreStandard.Helpers.Settings.Culture);

			DM.Properties.Resources.Culture = ukCultureInfo;
			EUSignStandardCommon.Properties.Resources.Culture = ukCultureInfo;

			MessagingCenter.Subscribe<ApplicationBase, NotificationPayload>(this, "IncomingPayloadReceived", (sender, payload) =>
			{
				onNotificationReceived(payload);
			});
        }

        public override void StartRegistrationFlow()
        {
            MainPage = new View.Customizations.AuthenticationPage().WithinNavigationPage(false);
        }

        /// <summary>
        /// With no page yet, MainPage is assigned on the UI thread. Otherwise a shown
        /// DocumentsMainPage first unsubscribes its messages, and a new one is pushed modally on
        /// top instead of replacing MainPage.
        /// </summary>
        public override void GotoMainPage()
        {
            if (MainPage == null)
            {
                Device.BeginInvokeOnMainThread(() => MainPage = new DocumentsMainPage());
            }
            else
            {
                (MainPage as DocumentsMainPage)?.UnsubscribeMessages();

                MainPage.Navigation.PushModalAsync(new DocumentsMainPage());
            }
        }

        private void onNotificationReceived(NotificationPayload payload)
        {
            // Only OpenPushedPage notifications ask for confirmation first, and those with an
            // empty message are dropped without any navigation. Every other interaction type
            // navigates at once.
            if (payload.NotificationInteractionType == NotificationInteractionType.OpenPushedPage)
            {
                if (string.IsNullOrEmpty(payload.Message))
                {
                    return;
                }

                UserDialogs.Instance.Confirm(new ConfirmConfig()
                    {
                        Message = payload.Message,
                        OkText = DM.Properties.Resources.Show,
                        CancelText = DM.Properties.Resources.Cancel,
                        OnAction = (confirmed) =>
                        {
                            if (confirmed)
                            {
                                // The payload is cast directly, so a payload that is not a
                                // Dictionary<string, object> throws InvalidCastException.
                                navigateToDocument((Dictionary<string, object>)payload.Payload);
                            }
                        }
                    });
            }
            else
            {
                navigateToDocument((Dictionary<string, object>)payload.Payload);
            }
        }

        private void navigateToDocument(Dictionary<string, object> additional)
        {                
            // TASKID wins when both keys are present. Convert.ToInt32 accepts a boxed number or a
            // numeric string, so "42" gives 42. A payload with neither key does nothing.
            if (additional.ContainsKey("TASKID"))
            {
                int taskId = Convert.ToInt32(additional["TASKID"]);
                MainPage.Navigation.PushModalAsync(new DocViewPage(taskId));
            }
            else if (additional.ContainsKey("ARSO"))
            {
                // This branch reads KEYVALUE and KIDCOPY through the indexer, so both keys must
                // exist next to ARSO, and each value must be a string or null for the casts to
                // succeed.
                MainPage.Navigation.PushModalAsync(new DocViewPage((string)additional["ARSO"], (string)additional["KEYVALUE"], (string)additional["KIDCOPY"]));
            }
        }

        void setGlobalResources()
        {
			Resources = new ResourceDictionary();

            // Arguments map to the setColors parameters by position. The switch colour is null
            // here, so no SwitchColor key is added.
            setColors("#6D8AB9", "#6D8AB9", "#405267", "#6D8AB9", "#007AFF", "#DFE2E8", "#1EAA33", "#B8D4BB", null, "#E7F3FF", "#CFE3F6");
        }

		/// <summary>
		/// Every key goes in with Add, so running this twice on one dictionary would throw on a
		/// duplicate key. setGlobalResources creates a fresh dictionary first.
		/// </summary>
		void setColors(string mainColorHex, string titleColorHex, string textColorHex, string subtextColorHex, 
					   string linkColorHex, string menuBackgroundColorHex, string badgeSelectedColorHex, 
					   string badgeUnselectedColorHex, string switchColorHex, string commentInColorHex, string commentOutColorHex)
		{
			Resources.Add("MainColor", Color.FromHex(mainColorHex));
            Resources.Add("TitleColor", Color.FromHex(titleColorHex));
            Resources.Add("TextColor", Color.FromHex(textColorHex));
            Resources.Add("SubtextColor", Color.FromHex(subtextColorHex));
            Resources.Add("LinkColor", Color.FromHex(linkColorHex));
            Resources.Add("MenuBackgroundColor", Color.FromHex(menuBackgroundColorHex));
            Resources.Add("BadgeSelectedColor", Color.FromHex(badgeSelectedColorHex));
            Resources.Add("BadgeUnselectedColor", Color.FromHex(badgeUnselectedColorHex));

            // SwitchColor is optional, and a null or empty hex leaves the key absent from
            // Resources.
            if (!string.IsNullOrEmpty(switchColorHex))
            {
                Resources.Add("SwitchColor", Color.FromHex(switchColorHex));
            }

			Resources.Add("CommentInColor", Color.FromHex(commentInColorHex));
			Resources.Add("CommentOutColor", Color.FromHex(commentOutColorHex));
		}
	}
}
