/*
 * Shows the user name and a list of document folders, tracks which folder is highlighted, and
 * reacts to app-wide messages that reload or refresh the folders, set the active folder's count,
 * or clear the delegated user. init loads properties before the first folder reset. That first
 * reset picks the first folder with documents, while later resets restore the folder code stored
 * in the shared DocumentFilter. Selecting a folder restyles it, stores its code in the filter and
 * broadcasts its count. A tap on commonActions opens a settings/exit popup, and exit confirms
 * before logging out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DM.ViewModel;
using Acr.UserDialogs;
using Common.CoreStandard;
using DM.Tools;
using Common.CoreStandard.WebService;
using Common.CoreStandard.Properties;
using EUSignStandardCommon;
using Common.CoreStandard.Helpers;
using Rg.Plugins.Popup.Extensions;
using DM.Model;
using DM.Properties;
using Xamarin.Forms.Internals;

namespace DM.View
{
	public partial class MenuPage
	{
		/// <summary>
		/// Folder currently highlighted; null until one is selected, or when a refresh returns no
		/// folders.
		/// </summary>
		private DocFolderViewModel _currentFolder = null;

		/// <summary>
		/// Ids carried by the popup items and matched in commonActionChose.
		/// </summary>
		private const int settingsAction = 1;
		private const int exitAction = 0;

		private bool _firstAppearing = true;

		public MenuPage()
		{
			InitializeComponent();

			init();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (_firstAppearing)
			{
				_firstAppearing = false;
			}
		}

		protected override async void OnLoaded()
		{
			base.OnLoaded();
			commonActions.GestureRecognizers.Add(new TapGestureRecognizer((_) => { showCommonActions(_); }));
		}

		private async void init()
		{
			userName.Text = Settings.UserName;

			ViewModel.UpdateAuthenticatedContact();

			MessagingCenter.Subscribe<ApplicationBase>(this, "ReloadFoldersAction", (page) =>
			{
				ResetFolders();
			});

			MessagingCenter.Subscribe<ApplicationBase>(this, "RefreshFoldersAsyncAction", async (page) =>
			{
				await ViewModel.ReloadDocFolders();

				// getFolderIndex returns 0 when the stored code is not found, so the first folder
				// is highlighted instead.
				int index = getFolderIndex(ViewModel.Folders, DM.Tools.DocumentFilter.GetInstance().Folder);
				// Guards the empty list, where index 0 would be out of range.
				_currentFolder = ViewModel.Folders.Count > 0 ? ViewModel.Folders[index] : null;
				_currentFolder?.SetStyle(true);
			});

			MessagingCenter.Subscribe<ApplicationBase, int>(this, "UpdateActiveFolderCountAction", (appBase, count) =>
			{
				if (_currentFolder != null)
				{
					_currentFolder.Count = count;
				}
			});

			MessagingCenter.Subscribe<ApplicationBase>(this, "UserLogout", (appBase) =>
			{
				DM.Helpers.Settings.DelegatedUser = null;
			});

			SignatureManager.Initialize();

			// Folders are reset only after properties finish loading behind a loading indicator.
			await ViewModel.LoadProperties().ExecuteWithLoading(Properties.Resources.PropertiesLoading);
			ResetFolders(true);
		}

		private async void ResetFolders(bool isInit = false)
		{
			UserDialogs.Instance.ShowLoading(Properties.Resources.FoldersLoading);
			await ViewModel.ReloadDocFolders();
			UserDialogs.Instance.HideLoading();


			// If ItemsSource is not a Collection or holds no folders, listeners are told to cancel
			// loading documents and nothing is selected.
			var folders = foldersListView.ItemsSource as Collection<DocFolderViewModel>;
			if (folders == null || folders.Count == 0)
			{
				MessagingCenter.Send(ApplicationBase.Current, "CancelDocumentsLoadAction");
				return;
			}

			var filter = DM.Tools.DocumentFilter.GetInstance();
			var folderIndex = 0;
			if (isInit == false)
			{
				folderIndex = getFolderIndex(folders, filter.Folder);
			}
			else
			{
				// Picks the first folder with documents; counts [0, 0, 5, 2] give index 2, and if
				// all are zero the index stays 0.
				for (int i = 0; i < folders.Count; i++)
				{
					if (folders[i].Count > 0)
					{
						folderIndex = i;
						break;
					}
				}
			}

			selectFolder(folders[folderIndex]);
		}

		/// <summary>
		/// Linear search for the first folder whose Code equals folderCode; returns 0 when none
		/// matches, even for an empty list, so callers check the count before indexing.
		/// </summary>
		private int getFolderIndex(Collection<DocFolderViewModel> folders, string folderCode)
		{
			var result = 0;
			for (var i = 0; i < folders.Count; i++)
			{
				if (folders[i].Code == folderCode)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// A null selection re-applies the highlight so the current folder stays marked.
			if (e.SelectedItem == null)
			{
				if (_currentFolder != null)
				{
					_currentFolder.SetStyle(true);
				}
				return;
			}

			if (_currentFolder != null)
				_currentFolder.SetStyle(false);

			selectFolder(e.SelectedItem as DocFolderViewModel);
		}

		void OnMenuItemTapped(object sender, ItemTappedEventArgs e)
		{
		}

		void selectFolder(DocFolderViewModel folder)
		{
			_currentFolder = folder;
			folder.SetStyle(true);
			DocumentFilter.GetInstance().Folder = folder.Code;
			// Listeners receive the folder's document count along with the click.
			MessagingCenter.Send(ApplicationBase.Current, "FolderClickedAction", folder.Count);
		}

		async void showCommonActions(object s)
		{
			var actions = new List<ListItem>
			{
				new ListItem { Id = settingsAction, Name = Properties.Resources.Settings },
				new ListItem { Id = exitAction, Name = Properties.Resources.Exit }
			};

			// The Command passes the chosen ListItem to commonActionChose.
			var listPage = new ListPage(actions, new Command(commonActionChose), false);
			await Navigation.PushPopupAsync(listPage);
		}

		void commonActionChose(object item)
		{
			if (item == null) { return; }

			var actionItem = item as ListItem;
			// Ids other than the two constants match no case and do nothing.
			var act = (int)actionItem.Id;
			switch (act)
			{
				case exitAction:
					LogoutUser();
					break;
				case settingsAction:
					MessagingCenter.Send(ApplicationBase.Current, "OpenSettingsAction");
					break;
			}
		}

		protected async void LogoutUser()
		{
			bool res = await DisplayAlert(Common.CoreStandard.Properties.Resources.ApplicationExit, Common.CoreStandard.Properties.Resources.ExitSure, Common.CoreStandard.Properties.Resources.Exit, Common.CoreStandard.Properties.Resources.Cancel);
			if (res == false) { return; }

			// Subscriptions are removed only when a modal page is open; if the first modal page is
			// a DocumentsMainPage, it drops its own subscriptions too.
			if (Application.Current.MainPage.Navigation.ModalStack.Any())
			{
				var homePage = Application.Current.MainPage.Navigation.ModalStack[0] as DocumentsMainPage;
				homePage?.UnsubscribeMessages();

				MessagingCenter.Unsubscribe<ApplicationBase>(this, "ReloadFoldersAction");
				MessagingCenter.Unsubscribe<ApplicationBase>(this, "RefreshFoldersAsyncAction");
				MessagingCenter.Unsubscribe<ApplicationBase, int>(this, "UpdateActiveFolderCountAction");
				MessagingCenter.Unsubscribe<ApplicationBase>(this, "UserLogout");
			}

			// Logout runs before the registration flow starts.
			LoginHelper.Logout();

			ApplicationBase.Current.StartRegistrationFlow();
		}
	}
}
