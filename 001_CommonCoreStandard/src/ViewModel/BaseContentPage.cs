/*
 * Binds a page to its view model: both constructors make ViewModel the BindingContext, and the
 * lazy getter calls CreateViewModel when none was passed.
 */
namespace Common.CoreStandard.ViewModel
{
	public class BaseContentPage<TViewModel> : MainBaseContentPage where TViewModel : BaseViewModel, new()
	{
		protected TViewModel _viewModel;

		public TViewModel ViewModel
		{
			get { return _viewModel ?? (_viewModel = CreateViewModel()); }
		}

		public BaseContentPage()
		{
			BindingContext = ViewModel;
		}

		public BaseContentPage(TViewModel viewModel)
		{
			_viewModel = viewModel;
			BindingContext = ViewModel;
		}

		protected virtual TViewModel CreateViewModel()
		{
			return new TViewModel();
		}
	}
}
