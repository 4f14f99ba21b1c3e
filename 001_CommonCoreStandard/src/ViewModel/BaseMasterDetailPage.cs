/*
 * A master-detail page that passes MessagingCenter payloads to an overridable hook and pushes
 * pages onto the detail navigation. The constructor subscribes to both messages. A later
 * NavigationPageChanged message drops the payload subscription, so later payloads never reach
 * OnIncomingPayload. NavigateToPage closes the master pane and skips the push when the top page
 * has the same type. Otherwise it pops any open modal before pushing.
 */
using System.Linq;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Tools;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	public class BaseMasterDetailPage : MasterDetailPage
	{
		public BaseMasterDetailPage()
		{
			Title = " ";
			subscribeToIncomingPayload();
		}

		public virtual void UnsubscribeFromMessages()
		{
		}

		protected virtual void SubscribeToMessages()
		{
		}

		void subscribeToIncomingPayload()
		{
			MessagingCenter.Subscribe<ApplicationBase, NotificationPayload>(this, "IncomingPayloadReceived", (app, payload) =>
			{
				OnIncomingPayload(payload);
			});

			MessagingCenter.Subscribe<ApplicationBase>(this, "NavigationPageChanged", sender =>
			{
				MessagingCenter.Unsubscribe<ApplicationBase, NotificationPayload>(this, "IncomingPayloadReceived");
			});
		}

		protected virtual void Initialize()
		{
		}

		protected virtual void OnIncomingPayload(NotificationPayload payload)
		{
		}

		public void NavigateToPage(Page page)
		{
			navigate(page, () =>
													{
														Detail.Navigation.SmartPush(page);
													});
		}

		void navigate(Page page, System.Action navigationMethod)
		{
			IsPresented = false;

			var lastPage = Detail.Navigation.NavigationStack.LastOrDefault();

			// The check compares runtime types, so a new instance of the page already on top still
			// counts as a repeat and is not pushed.
			if (lastPage != null && lastPage.GetType() == page.GetType())
			{
				return;
			}

			if (Detail.Navigation.ModalStack.Any())
			{
				try
				{
					Detail.Navigation.SmartPopModal();

				}
				catch (System.Exception)
				{
				}
			}
			navigationMethod();
		}
	}
}
