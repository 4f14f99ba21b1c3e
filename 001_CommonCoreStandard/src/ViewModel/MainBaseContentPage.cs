/*
 * Gives pages two hooks: OnLoaded runs on the first OnAppearing only, and OnOrientationChanged
 * runs when a size allocation switches between landscape and portrait.
 */
using Common.CoreStandard.Interfaces;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// A content page that tells its subclasses when it first appears and when the device turns.
	/// </summary>
	public class MainBaseContentPage : ContentPage
	{
		private bool _isLoaded;
		private DeviceOrientation _orientation;

		public Color BarTextColor
		{
			set
			{
				// This takes effect only while the page's direct parent is a NavigationPage;
				// otherwise the value is dropped.
				if (Parent is NavigationPage navigationPage)
					navigationPage.BarTextColor = value;
			}
		}

		public Color BarBackgroundColor
		{
			get { return ApplicationBase.Current?.MainAppColor ?? Color.Default; }
		}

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

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// A square size counts as portrait; 800 by 600 is landscape.
			var orientation = width > height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
			if (orientation == _orientation) return;

			_orientation = orientation;
			OnOrientationChanged(orientation);
		}

		protected virtual void OnOrientationChanged(DeviceOrientation orientation)
		{
		}
	}
}
