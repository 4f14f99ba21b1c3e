/*
 * Binds a tabbed page to its TViewModel, built lazily by the overridable CreateViewModel unless
 * one is passed in.
 */
namespace Common.CoreStandard.ViewModel
{
	public class BaseTabbedPage<TViewModel> : MainBaseTabbedPage where TViewModel : BaseViewModel, new()
	{
		protected TViewModel _viewModel;

		public TViewModel ViewModel
		{
			get { return _viewModel ?? (_viewModel = CreateViewModel()); }
		}

		~BaseTabbedPage()
		{
			_viewModel = default(TViewModel);
		}

		public BaseTabbedPage()
		{
			BindingContext = ViewModel;
		}

		public BaseTabbedPage(TViewModel viewModel)
		{
			_viewModel = viewModel;
			// A null argument leaves the field empty, so the getter falls back to CreateViewModel.
			BindingContext = ViewModel;
		}

		protected virtual TViewModel CreateViewModel()
		{
			return new TViewModel();
		}
	}
}
