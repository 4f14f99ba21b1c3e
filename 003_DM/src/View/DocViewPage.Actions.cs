/*
 * Handlers for the document details page: taps on detail rows, reject and approve actions, and
 * helper pages. Tapping a row opens an editor chosen by the row's view model type, the tasks
 * setting and the device idiom. Reject and approve first collect text through a RejectReasonPage,
 * whose Command calls back into rejectDocument or approveDocument. Both call the view model with a
 * loading indicator and pass the DocumentMoveResult to onDocumentMoved. Comment focus and list
 * refresh are signalled through MessagingCenter on ApplicationBase.Current.
 */
using System;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using DM.Helpers;
using DM.Model;
using DM.Properties;
using DM.ViewModel;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

namespace DM.View
{
	public partial class DocViewPage : DocViewPageXaml
	{
		/// <summary>
		/// Picks the handler by the selected item's runtime type. The three checks are independent,
		/// so one handler may run more than once for an item that matches several types.
		/// </summary>
		private async void onDetailsSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var selectedItem = e.SelectedItem;
			if (selectedItem is AddResolutionViewModel addResVM)
			{
				if (Helpers.Settings.UseTasksActions)
				{
					if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
					{
						await Navigation.PushModalAsync(new NavigationPage(new AddTaskPage(addResVM)));
					}
					else
					{
						await Navigation.PushPopupAsync(new AddTaskPopupPage(addResVM));
					}
				}
				else
				{
					await Navigation.PushPopupAsync(new AddResolutionPage(addResVM));
				}
			}

			if (selectedItem is ResolutionViewModel resVM)
			{
				// An existing resolution is wrapped in a new AddResolutionViewModel built from the
				// page's ViewModel, so it opens in the same editors as a new resolution.
				var newResVM = new AddResolutionViewModel(ViewModel, resVM);
				if (Helpers.Settings.UseTasksActions)
				{
					if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
					{
						await Navigation.PushModalAsync(new NavigationPage(new AddTaskPage(newResVM)));
					}
					else
					{
						await Navigation.PushPopupAsync(new AddTaskPopupPage(newResVM));
					}
				}
				else
				{
					await Navigation.PushPopupAsync(new AddResolutionPage(newResVM));
				}
			}
			
			if (selectedItem is AddCommentViewModel commVM)
			{
				commVM.IsInited = false; 
				// Resets IsInited and waits 200 ms before asking subscribers to focus the comment
				// field.
				await Task.Delay(200); 
				MessagingCenter.Send(ApplicationBase.Current, "FocusCommentAction");
			}

			// Clearing the selection lets the same row be tapped again. The null selection this
			// raises matches none of the type checks above.
			detailsListView.SelectedItem = null;
		}
		
		private async void onRejectTapped(object sender, EventArgs e)
		{
			LogHelper.WriteToLog("OnRejectTapped", "", "");
			LogHelper.WriteToLog("OnReject", "Comment Typing", "Start");

			// RejectReasonPage runs rejectDocument with the entered text.
			await Navigation.PushPopupAsync(new RejectReasonPage(new Command(rejectDocument),
				Properties.Resources.EnterReasonForDocumentRejection,
				Properties.Resources.Reject,
				Properties.Resources.SpecifyReason));

			LogHelper.WriteToLog("OnReject", "Comment Typing", "End");
		}

		private async void rejectDocument(object reason)
		{
			// The command parameter is cast straight to string, so the page must supply a string
			// or null.
			var rejectReason = (string) reason;
			UserDialogs.Instance.ShowLoading(Properties.Resources.DocumentRejecting);
			var moveResult = await ViewModel.RejectDocument(rejectReason);
			UserDialogs.Instance.HideLoading();

			onDocumentMoved(moveResult);
		}

		private async void onApproveTapped(object sender, EventArgs e)
		{
			LogHelper.WriteToLog("OnApproveTapped", "", "");

			// With no comment needed, approval starts at once with an empty comment and no popup.
			if (ViewModel.NeedComment)
			{
				LogHelper.WriteToLog("OnApprove", "Comment Typing", "Start");

				await Navigation.PushPopupAsync(new RejectReasonPage(new Command(approveDocument),
					Properties.Resources.Result,
					Properties.Resources.Ok, Properties.Resources.SpecifyResult));

				LogHelper.WriteToLog("OnApprove", "Comment Typing", "End");
			}
			else
			{
				approveDocument((string.Empty));
			}
		}

		private async void onApproveWithCommentTapped(object sender, EventArgs e)
		{
			LogHelper.WriteToLog("OnApproveWithCommentTapped", "", "");
			LogHelper.WriteToLog("OnApprove", "Comment Typing", "Start");

			await Navigation.PushPopupAsync(new RejectReasonPage(new Command(approveDocument),
				Properties.Resources.Remark,
				Properties.Resources.Ok, Properties.Resources.SpecifyRemark));

			LogHelper.WriteToLog("OnApprove", "Comment Typing", "End");
		}

		private async void approveDocument(object comment)
		{
			var approveComment = (string)comment;
			var loadingProgress = UserDialogs.Instance.Loading(Properties.Resources.DocumentApproving);
			// The progress dialog goes to the view model along with the comment, and is hidden
			// only after the call returns.
			var moveResult = await ViewModel.ApproveDocument(loadingProgress, approveComment);
			loadingProgress.Hide();

			onDocumentMoved(moveResult);
		}

		/// <summary>
		/// A hidden document closes this page and refreshes the list. A failure shows its log only
		/// when the log is not blank. A success reloads the details.
		/// </summary>
		private async void onDocumentMoved(DocumentMoveResult moveResult)
		{
			if (moveResult.HideDoc)
			{
				// The page is popped before the list refresh message is sent.
				await Navigation.PopModalAsync();
				MessagingCenter.Send(ApplicationBase.Current, "RefreshDocumentsListAction", true);
			}
			else if (!moveResult.Success)
			{
				if (!string.IsNullOrWhiteSpace(moveResult.Log))
				{
					await Navigation.PushPopupAsync(new MessagePage(moveResult.Log));
				}
			}
			else
			{
				loadDetails();
			}
		}

		private void onItemDisappeared(object sender, ItemVisibilityEventArgs e)
		{
			// Fires whenever any list item scrolls out of view, not only the comment row.
			MessagingCenter.Send(ApplicationBase.Current, "UnfocusCommentAction");
		}

		private void showHtmlDescription()
		{
			// The modal push is not awaited, so this method returns before the page is shown.
			Navigation.PushModalAsync
				(new HtmlDescriptionPage(ViewModel.HtmlDescription));
		}

		private void showAdditionalInfo()
		{
			Navigation.PushModalAsync(new AdditionalInfoPage(
				ViewModel.Arso, ViewModel.KeyValue, ViewModel.KidCopy, ViewModel.Caption, ViewModel.HasDate, ViewModel.Date));
		}
	}
}
