using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// A tabbed page that tells its subclasses when it first appears.
	/// </summary>
	public class MainBaseTabbedPage : TabbedPage
	{
		private bool _isLoaded;

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (_isLoaded) return;
			_isLoaded = true;
			OnLoaded();
		}

		protected virtual void OnLoaded()
		{
		}
	}
}
