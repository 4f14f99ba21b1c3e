/*
 * Builds each content page's view model as a new instance from DependencyService instead of
 * calling its constructor.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	public class BaseContentPageDI<T> : BaseContentPage<T> where T : BaseViewModel, new()
	{
		protected override T CreateViewModel()
		{
			return DependencyService.Get<T>(DependencyFetchTarget.NewInstance);
		}
	}
}
