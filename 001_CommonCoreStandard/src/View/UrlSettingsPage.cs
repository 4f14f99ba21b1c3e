/*
 * Builds the settings page that lists web service URLs, adding its toolbar items and list handling
 * in code after the XAML is loaded. Both constructors run the same setup. An optional
 * import/export item writes the URL list as JSON to a fixed file and reads it back, replacing both
 * the view model's collection and the stored Settings.Urls. Adding a plain connection is signalled
 * through MessagingCenter, while tapping a row runs that row's own edit command.
 */
using System;

using Acr.UserDialogs;

using Common.CoreStandard.Controls;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;

using Newtonsoft.Json;

using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UrlSettingsPage : UrlSettingsPageXaml
	{
		public UrlSettingsPage()
		{
			initialize();
		}

		public UrlSettingsPage(UrlSettingsViewModel viewModel) : base(viewModel)
		{
			initialize();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs every time the page appears, not only once at construction.
			this.ViewModel.AdjustColoring();
		}

		private void initialize()
		{
			InitializeComponent();

			// When no main app color hex is set (null or empty), the button keeps the color given
			// in the XAML.
			if (String.IsNullOrEmpty(ApplicationBase.Current.MainAppColorHex) == false)
			{
				this.AddConnectionButton.BackgroundColor = Color.FromHex(ApplicationBase.Current.MainAppColorHex);
			}

			ToolbarItem tiAdd = null;

			if (ApplicationBase.Current.ShowUrlTransferButton)
			{
				var importExportTI = new ToolbarItem
				{
					Text = Properties.Resources.ExportImport,
					IconImageSource = "import_export.png"
				};

				importExportTI.Clicked += async (sender, args) =>
				{
					string[] buttons = { Properties.Resources.ExportConnections, Properties.Resources.ImportConnections };

					// Any result other than the two button labels, such as cancelling the sheet,
					// matches neither branch below, so the handler does nothing.
					string action = await UserDialogs.Instance.ActionSheetAsync(Properties.Resources.ChooseAction, Properties.Resources.Cancel, null, default(System.Threading.CancellationToken?), buttons);

					// Export and import use this same file name through the platform file
					// provider, so an import reads back what the last export wrote.
					string fileName = "urls.config";
					IFilePathProvider fileProvider = Xamarin.Forms.DependencyService.Get<IFilePathProvider>();

					if (action == Properties.Resources.ExportConnections)
					{
						// Only Android and UWP are handled; on other platforms the chosen action
						// does nothing. On Android, a denied storage permission skips the write,
						// so it ends in the same failure alert as a failed write.
						if (Xamarin.Forms.Device.RuntimePlatform == "Android")
						{
							var res = await ApplicationBase.CheckStoragePermission();

							if (res)
							{
								res = await fileProvider.WriteFileAsync(fileName, JsonConvert.SerializeObject(this.ViewModel.WebServiceURLs));
							}

							if (res)
							{
								UserDialogs.Instance.Toast(Properties.Resources.ExportSucceed);
							}
							else
							{
								UserDialogs.Instance.Alert(new AlertConfig()
								{
									OkText = Properties.Resources.Ok,
									Message = Properties.Resources.ExportFailed
								});
							}

						}
						else if (Xamarin.Forms.Device.RuntimePlatform == "UWP")
						{
							var res = await fileProvider.WriteFileAsync(fileName, JsonConvert.SerializeObject(this.ViewModel.WebServiceURLs));

							if (res)
							{
								UserDialogs.Instance.Toast(Properties.Resources.ExportSucceed);
							}
							else
							{
								UserDialogs.Instance.Alert(new AlertConfig()
								{
									OkText = Properties.Resources.Ok,
									Message = Properties.Resources.ExportFailed
								});
							}
						}
					}
					else if (action == Properties.Resources.ImportConnections)
					{
						if (Xamarin.Forms.Device.RuntimePlatform == "Android")
						{
							var res = await ApplicationBase.CheckStoragePermission();

							if (res)
							{
								var data = await fileProvider.ReadFileAsync(fileName);

								// Empty or missing content stops here before deserializing, so the
								// current URL list stays unchanged.
								if (String.IsNullOrEmpty(data))
								{
									UserDialogs.Instance.Alert(new AlertConfig()
									{
										OkText = Properties.Resources.Ok,
										Message = Properties.Resources.ImportFailed
									});

									return;
								}

								// The imported list replaces the existing one rather than merging
								// with it, and is saved to Settings.Urls straight away.
								this.ViewModel.WebServiceURLs = JsonConvert.DeserializeObject<ObservableCollectionFast<UrlSettingsViewModel.WebServiceURLViewModel>>(data);
								Settings.Urls = this.ViewModel.WebServiceURLs;
								UserDialogs.Instance.Toast(Properties.Resources.ImportSucceed);
							}
							else
							{
								UserDialogs.Instance.Alert(new AlertConfig()
								{
									OkText = Properties.Resources.Ok,
									Message = Properties.Resources.ImportFailed
								});
							}
						}
						else if (Xamarin.Forms.Device.RuntimePlatform == "UWP")
						{
							// Unlike Android, UWP reads without a permission check first.
							var data = await fileProvider.ReadFileAsync(fileName);

							if (String.IsNullOrEmpty(data) == false)
							{
								this.ViewModel.WebServiceURLs = JsonConvert.DeserializeObject<ObservableCollectionFast<UrlSettingsViewModel.WebServiceURLViewModel>>(data);
								Settings.Urls = this.ViewModel.WebServiceURLs;
								UserDialogs.Instance.Toast(Properties.Resources.ImportSucceed);
							}
							else
							{
								UserDialogs.Instance.Alert(new AlertConfig()
								{
									OkText = Properties.Resources.Ok,
									Message = Properties.Resources.ImportFailed
								});
							}
						}
					}
				};

				this.ToolbarItems.Add(importExportTI);
			}

			// We need to make a custom event here because a command cannot properly initialize a second instance of the page (here the login page) because it loses its bound page context.
			// Events instead need to be initalized during page creation, when the event is registered.
			tiAdd = new ToolbarItem { Order = ToolbarItemOrder.Primary, Text = Properties.Resources.AddConnection, IconImageSource = ApplicationBase.Current.AddConnectionIcon, AutomationId = "AddUrlBtn" };
			tiAdd.Clicked += add;

			// The secure-connection item is added before the plain add item, so it comes first in
			// the toolbar order.
			if (ApplicationBase.Current.ShowAddSecureConnection)
			{
				var tiAddSecure = new ToolbarItem { Order = ToolbarItemOrder.Primary, Text = Properties.Resources.AddSecureConnection, IconImageSource = ApplicationBase.Current.AddSecureConnectionIcon, AutomationId = "AddSecurityUrlBtn", Command = this.ViewModel.AddSecureConnection};
				this.ToolbarItems.Add(tiAddSecure);
			}

			this.ToolbarItems.Add(tiAdd);

			this.UrlsListView.ItemSelected += (sender, args) =>
			{
				var clickedItem = UrlsListView.SelectedItem as UrlSettingsViewModel.WebServiceURLViewModel;
				// Clearing the selection lets the same row be tapped again. Clearing raises
				// ItemSelected once more with no selected item, and the null check below ignores
				// that second call.
				UrlsListView.SelectedItem = null;

				if (clickedItem == null)
				{
					return;
				}

				clickedItem.EditCommand.Execute(null);
			};
		}

		/// <summary>
		/// Static, so it holds no reference to any page instance. It only sends the "UrlEdit"
		/// message with the current application as sender; whatever subscribes to that key decides
		/// what happens next.
		/// </summary>
		private static void add(Object sender, EventArgs args)
		{
			MessagingCenter.Send(ApplicationBase.Current, "UrlEdit");
		}
	}
}
