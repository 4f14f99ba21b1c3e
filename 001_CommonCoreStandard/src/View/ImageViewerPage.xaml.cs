/*
 * Shows an image file in an editor page whose Done toolbar item closes the modal page. The
 * constructor puts the title, a file name and the path on the view model. It also sets the locale
 * and points the editor's strings at this assembly's resources. On each save, the saved stream is
 * written to the temp folder, and the resulting path replaces ImagePath.
 */
using System;
using System.Resources;
using System.Reflection;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Helpers;

namespace Common.CoreStandard.View
{
	public class ImageViewerPageXaml : ViewModel.BaseContentPage<ViewModel.ImageViewerViewModel>
	{
		public ImageViewerPageXaml() { }
	}

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageViewerPage : ImageViewerPageXaml
	{
		public ImageViewerPage(string title, string tempName, string imagePath)
		{
			InitializeComponent();

			var doneTbi = new ToolbarItem { Text = Properties.Resources.Done };
			if (Device.RuntimePlatform == Device.iOS)
			{
				doneTbi.Priority = -1;
			}
			doneTbi.Clicked += onDoneClicked;
			ToolbarItems.Add(doneTbi);

			ViewModel.Title = title;
			// A null or empty tempName falls back to the title, so "" with title "Scan" gives
			// "Scan".
			ViewModel.TempName = string.IsNullOrEmpty(tempName) ? title : tempName;

			DependencyService.Get<ILocalize>().SetLocale(Settings.Culture);

			ViewModel.Image = ImageSource.FromFile(imagePath);

			ImageEditorResourceManager.Manager = new ResourceManager("Common.CoreStandard.Properties.Resources", GetType().GetTypeInfo().Assembly);
			ViewModel.ImagePath = imagePath;
		}

		void onDoneClicked(object sender, EventArgs e)
		{
			Navigation.PopModalAsync();
		}

		async void ImageViewerControl_OnImageSaving(object sender, ImageSavingEventArgs args)
		{
			// The awaited path returned by FileHelper.Create becomes ImagePath, so later use
			// follows the latest save.
			ViewModel.ImagePath = await FileHelper.Create(ViewModel.TempName, args.Stream, await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath());
		}
	}
}
