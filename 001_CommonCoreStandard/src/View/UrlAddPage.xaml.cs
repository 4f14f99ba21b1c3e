/*
 * Lets the user type or scan a web service URL, check the connection and, on success, make it the
 * current URL and add it to the saved list. A barcode scan, finishing the address field and the
 * connect button all run the same connect routine. That routine reads the previous settings before
 * switching and disconnects a secure previous connection. It then saves the new URL and notifies
 * listeners through the page event and MessagingCenter.
 */
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using EUSignStandardCommon;
using Common.CoreStandard.Tools;
using Common.CoreStandard.Properties;

namespace Common.CoreStandard.View
{
	/// <summary>
	/// Page for adding web service url.
	/// </summary>
	public partial class UrlAddPage : UrlAddPageXaml
	{
		#region Events

		/// <summary>
		/// Event throw on url added.
		/// </summary>
		public event EventHandler<EventArg<WebServiceURLViewModel>> UrlAdded;

		#endregion

		#region Constructors

		public UrlAddPage()
		{
			InitializeComponent();

			// A scanned barcode starts the connection right away, with no button press.
			ViewModel.BarcodeScaned += (sender, arg) => { connect(); };
		}

		#endregion

		#region Methods

		private async void connect()
		{
            if (string.IsNullOrEmpty(ViewModel.WebServiceUrl))
            {
                ApplicationBase.Current.ShowToast(Properties.Resources.SpecifyWebServiceUrl);
            }
			ViewModel.Title = ViewModel.WebServiceUrl;

			// Read before Settings.Url is overwritten, so the earlier connection's local port can
			// still be released.
			var prevViewModel = Settings.WebServiceURL;

			var fullUrl = await ConnectionHelper.CheckConnection(ViewModel.WebServiceUrl);
            // An empty result means the check failed, so nothing is saved and the previous
            // connection stays open.
            if (string.IsNullOrEmpty(fullUrl))
            {
                return;
            }

			if (prevViewModel.IsSecure)
			{
				SignatureManager.SecurityDisconnect(prevViewModel.LocalPort);
			}

			Settings.Url = ViewModel.FullWebServiceUrl = fullUrl;
                ApplicationBase.Current.ShowToast(Properties.Resources.SuccessfullyConnected);

			var allUrlViewModels = Settings.Urls ?? new ObservableCollectionFast<WebServiceURLViewModel>();

			// On iOS the items are copied into a fresh collection, so the list saved below is a
			// new instance rather than the one read from Settings.
			if (Device.RuntimePlatform == Device.iOS)
			{
				var result = new List<WebServiceURLViewModel>();

				foreach (var item in allUrlViewModels)
				{
					result.Add(item);
				}

				allUrlViewModels = new ObservableCollectionFast<WebServiceURLViewModel>();

				foreach (var item in result)
				{
					allUrlViewModels.Add(item);
				}
			}

			// A URL whose full form is already saved is not added again and sends no message, but
			// UrlAdded below is still raised.
			if (allUrlViewModels.All(url => url.FullWebServiceUrl != fullUrl))
			{
				allUrlViewModels.Add(ViewModel);

				Settings.Urls = allUrlViewModels;
				MessagingCenter.Send(ApplicationBase.Current, "UrlAdded", ViewModel);
			}

			UrlAdded?.Invoke(this, new EventArg<WebServiceURLViewModel>(ViewModel));
		}

        private void onAddressCompleted(object sender, EventArgs e)
        {
			if (!string.IsNullOrEmpty(ViewModel.WebServiceUrl))
            {
				connect();
            }

			// Focus is dropped even when the field was empty and no connection was tried.
			Entry entry = (Entry)sender;
			entry.Unfocus();
        }

        private void connectButtonClicked(object sender, EventArgs e)
		{
			connect();
		}

		#endregion
	}
}
