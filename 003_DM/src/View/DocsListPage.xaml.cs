/*
 * Drives a document list screen whose contents are reloaded, filtered and opened through messages
 * exchanged with the application object. The constructor subscribes to folder-click, refresh and
 * cancel messages, and every reload ends by comparing the list size with the stored folder count.
 * Search input is routed to a context search or to local filtering, depending on the view model's
 * IsContextSearch flag. While a context search is active, the menu button closes it instead of
 * raising OnMenuClicked.
 */
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.CoreStandard;
using DM.ViewModel;
using Acr.UserDialogs;
using DM.Properties;
using Rg.Plugins.Popup.Extensions;
using Common.CoreStandard.Controls;
using Common.CoreStandard.Interfaces;
using DM.Helpers;
using System.Collections.Generic;
using DM.View.Cell;

namespace DM.View
{
	public partial class DocsListPage : DocsListPageXaml
	{
		/// <summary>
		/// Gap between the floating filter button and the bottom-right corner on non-phone devices.
		/// Phones use the smaller value below.
		/// </summary>
		const int _filterButtonMargin = 36;
		const int _filterButtonMargin_Phone = 16;

		/// <summary>
		/// Last known document count for the active folder. It is set by the folder-click message
		/// and compared after each reload.
		/// </summary>
		private int _activeFolderCount;

		public event EventHandler<EventArgs> OnMenuClicked;

		public DocsListPage()
		{
			InitializeComponent();
			initView();

			MessagingCenter.Subscribe<ApplicationBase, int>(
				this,
				"FolderClickedAction",
				(page, count) =>
				{
					_activeFolderCount = count;
					RefreshDocuments();
				});

			MessagingCenter.Subscribe<ApplicationBase, bool>(
				this,
				"RefreshDocumentsListAction",
				(page, doAsync) =>
				{
					RefreshDocuments(doAsync);
				});

			MessagingCenter.Subscribe<ApplicationBase>(
				this,
				"CancelDocumentsLoadAction",
				(app) =>
				{
					// Sets IsBusy to true and straight back to false, so it always ends false
					// whatever its previous value.
					ViewModel.IsBusy = true;
					ViewModel.IsBusy = false;
				});
		}

		private void initView()
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				BackgroundColor = (Color)Application.Current.Resources["MainColor"];
			}

			int margin;

			if (Device.Idiom == TargetIdiom.Phone)
			{
				ViewModel.IsMenuButtonVisible = true;
				margin = _filterButtonMargin_Phone;
				docsListView.ItemTemplate = new DataTemplate(typeof(DocumentPhoneViewCell));
			}
			else
			{
				margin = _filterButtonMargin;
				docsListView.ItemTemplate = new DataTemplate(typeof(DocumentViewCell));
			}

			// Both views are removed and re-added so they can be placed with constraints computed
			// from the parent's size. The background goes in first, so the image is layered above
			// it.
			mainRelativeLayout.Children.Remove(filterButtonBackground);
			mainRelativeLayout.Children.Remove(filterButtonImage);

			mainRelativeLayout.Children.Add(filterButtonBackground,
					Constraint.RelativeToParent((parent) =>
					{
						// The background is offset half its own width right of the image. For
						// example, with parent width 400, image 56, margin 16 and background 40,
						// the image sits at 328 and the background at 348.
						return parent.Width - (filterButtonImage.WidthRequest + margin - filterButtonBackground.WidthRequest / 2);
					}),
					Constraint.RelativeToParent((parent) =>
					{
						return parent.Height - (filterButtonImage.HeightRequest + margin - filterButtonBackground.HeightRequest / 2);
					})
				);

			mainRelativeLayout.Children.Add(filterButtonImage,
					Constraint.RelativeToParent((parent) =>
					{
						return parent.Width - (filterButtonImage.WidthRequest + margin);
					}),
					Constraint.RelativeToParent((parent) =>
					{
						return parent.Height - (filterButtonImage.HeightRequest + margin);
					})
				);
		}

		protected override void OnOrientationChanged(DeviceOrientation orientation)
		{
			if (Device.Idiom == TargetIdiom.Phone)
			{
				return;
			}

			// Tablets only: the search row is 70 high in landscape and 45 in portrait, and the
			// menu button shows only in portrait.
			ViewModel.SearchHeight = new GridLength((double)(orientation == DeviceOrientation.Landscape ? 70 : 45));
			ViewModel.IsMenuButtonVisible = orientation == DeviceOrientation.Portrait;
		}

		private async void OnRefresh(object sender, EventArgs e)
		{
			// An active context search is rerun in place. Otherwise the app is asked to reload its
			// folders.
			if (ViewModel.IsContextSearch)
			{
				await ViewModel.ContextSearch();
			}
			else
			{
				MessagingCenter.Send(ApplicationBase.Current, "ReloadFoldersAction");
			}
		}

		/// <summary>
		/// With doAsync the reload runs without the loading dialog. Either way, the folder count is
		/// checked only after the reload completes.
		/// </summary>
		public async void RefreshDocuments(bool doAsync = false)
		{
			if (doAsync)
			{
				await ViewModel.RefreshDocuments();
				updateActiveFolderCount();
				return;
			}

			UserDialogs.Instance.ShowLoading(DM.Properties.Resources.DocumentsLoading);
			await ViewModel.RefreshDocuments();
			UserDialogs.Instance.HideLoading();
			updateActiveFolderCount();
		}

		/// <summary>
		/// The menu's count of the active folder follows the list when a reload finds another number.
		/// </summary>
		private void updateActiveFolderCount()
		{
			// A broadcast is sent only when the count differs, so an unchanged list sends nothing.
			if (ViewModel.Documents.Count == _activeFolderCount)
			{
				return;
			}

			_activeFolderCount = ViewModel.Documents.Count;
			MessagingCenter.Send(ApplicationBase.Current, "UpdateActiveFolderCountAction", _activeFolderCount);
		}

		private void onItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var doc = e.SelectedItem as DocumentViewModel;

			if (doc == null)
			{
				return;
			}

			// Documents with a positive id are sent as an int. Others are sent as a dictionary of
			// their three keys, so receivers of DocumentClickedAction must handle both payload
			// types.
			if (doc.Id > 0)
			{
				MessagingCenter.Send(ApplicationBase.Current, "DocumentClickedAction", doc.Id);
			}
			else
			{
				var values = new Dictionary<String, String>
				{
					{ "ARSO", doc.Arso },
					{ "KEYVALUE", doc.KeyValue },
					{ "KIDCOPY", doc.KidCopy }
				};

				MessagingCenter.Send(ApplicationBase.Current, "DocumentClickedAction", values);
			}

			if (doc.IsNotRead)
			{
				doc.IsNotRead = false;
			}

			// Clearing the selection lets the same row be tapped again. The resulting null
			// selection is dropped by the null check above.
			docsListView.SelectedItem = null;
		}

		private async void onSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			// The text is stored first so the search that follows uses it.
			ViewModel.SearchText = e.NewTextValue;

			if (ViewModel.IsContextSearch)
			{
				await ViewModel.ContextSearch();
			}
			else
			{
				await ViewModel.MakeFilteredDocuments();
			}
		}

		private async void onSearchDone(object sender, EventArgs e)
		{
			if (ViewModel.IsContextSearch)
			{
				await ViewModel.ContextSearch();
			}
			else
			{
				await ViewModel.MakeFilteredDocuments();
            }
		}

		private async void onContextSearchClicked(object sender, EventArgs e)
		{
			await ViewModel.ContextSearch();
			// The flag is set only after the first context search has finished.
			ViewModel.IsContextSearch = true;
		}

		private void onMenuButtonClicked(object sender, EventArgs e)
		{
			if (ViewModel.IsContextSearch)
			{
				CloseContextSearch();
				return;
			}

			OnMenuClicked?.Invoke(this, new EventArgs());
		}

		public async void CloseContextSearch()
		{
			// The flag is cleared before the search bar is emptied, and the list is then rebuilt
			// by local filtering.
			ViewModel.IsContextSearch = false;
			SearchBar.Text = string.Empty;

			await ViewModel.MakeFilteredDocuments();
		}

		private async void onFilterClicked(object sender, EventArgs e)
		{
			var page = new FilterPage();
			await Navigation.PushPopupAsync(page, true);
		}

		private async void onAddTaskClicked(object sender, EventArgs e)
		{
			// With task actions on, phones open the task screen by message and larger devices use
			// a popup. Otherwise a resolution popup is shown.
			if (Settings.UseTasksActions)
			{
				if (Device.Idiom == TargetIdiom.Phone)
				{
					MessagingCenter.Send(ApplicationBase.Current, "OpenAddTaskAction");
				}
				else
				{
					await Navigation.PushPopupAsync(new AddTaskPopupPage(new AddResolutionViewModel()), true);
                }
			}
			else
			{
				await Navigation.PushPopupAsync(new AddResolutionPage(new AddResolutionViewModel()), true);
			}
		}
	}
}
