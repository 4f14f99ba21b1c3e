/*
 * Extension methods on Xamarin.Forms INavigation that run pushes and pops on the main thread. All
 * pushes share one static flag, _isPageOpening, which drops further push requests until 500 ms
 * after a push starts, so rapid repeated taps open a page only once. LockNavigation and
 * UnLockNavigation set and clear the same flag by hand. Pops and removals are not gated; once a
 * page leaves the stack, its message subscriptions are removed if it is an ISubscriber.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace Common.CoreStandard.Tools
{
	public static class NavigationExtensions
	{
		/// <summary>
		/// Shared by every INavigation instance, so one push in progress blocks pushes on all
		/// navigation stacks.
		/// </summary>
		private static bool _isPageOpening;

		public static void SmartPush(this INavigation navigation, Page page, bool animated = true)
		{
			navigate(navigation, () => navigation.PushAsync(page, animated));
		}

		public static void SmartPushWithPageBefore(this INavigation navigation, Page page, Page pageBefore, bool animated = true)
		{
			navigate(navigation, async () =>
			{
				await navigation.PushAsync(page, animated);
				// page is pushed first and pageBefore is then inserted beneath it, so back
				// navigation from page lands on pageBefore.
				navigation.InsertPageBefore(pageBefore, page);
			});
		}

		public static void SmartPushModal(this INavigation navigation, Page page, bool animated = true)
		{
			navigate(navigation, () => navigation.PushModalAsync(page, animated));
		}

		public static void SmartPop(this INavigation navigation, bool animated = true)
		{
			pop(() => navigation.PopAsync(animated));
		}

		public static void SmartPopModal(this INavigation navigation, bool animated = true)
		{
			pop(() => navigation.PopModalAsync(animated));
		}

		public static void SmartRemovePage(this INavigation navigation, Page page)
		{
			pop(() =>
			{
				navigation.RemovePage(page);

				return Task.FromResult(page);
			});
		}

		public static void SmartPopToRoot(this INavigation navigation)
		{
			// Pages above the root are unsubscribed before the pop starts, because PopToRootAsync
			// is not awaited and its result gives back no pages.
			var pagesStack = navigation.NavigationStack.Skip(1); //avoiding root page

			foreach (var page in pagesStack)
			{
				if (page is ISubscriber subscriber)
				{
					subscriber.UnsubscribeFromMessages();
				}
			}

			navigation.PopToRootAsync();
		}

		private static void navigate(INavigation navigation, Action navigationMethod)
		{
			// The request is also dropped when the navigation stack is empty.
			if (_isPageOpening || !navigation.NavigationStack.Any())
			{
				return;
			}

			_isPageOpening = true;

			Device.BeginInvokeOnMainThread(() =>
			{
				navigationMethod();

				// The flag clears 500 ms after navigationMethod is invoked, not after the push
				// completes, because an async lambda passed as an Action returns at its first
				// await.
				unblock(delay: 500);
			});
		}

		private static void pop(Func<Task<Page>> popMethod)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				// Any exception from the pop is swallowed, and the unsubscribe step is then
				// skipped.
				try
				{
					var removedPage = await popMethod();

					if (removedPage is ISubscriber subscriber)
					{
						subscriber.UnsubscribeFromMessages();
					}
				}
				catch (Exception)
				{
					//ignored
				}
			});
		}

		private static async void unblock(int delay)
		{
			await Task.Delay(delay);
			_isPageOpening = false;
		}

		public static void LockNavigation(this INavigation navigation)
		{
			_isPageOpening = true;
		}

		public static void UnLockNavigation(this INavigation navigation, int delay = 0)
		{
			unblock(delay);
		}
	}
}
