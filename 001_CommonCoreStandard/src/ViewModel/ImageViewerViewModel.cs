using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// The image shown in the editor, the path of its file (the last saved copy after an edit) and
	/// the file name a save is written under.
	/// </summary>
	public class ImageViewerViewModel : BaseViewModel
	{
		private string _tempName;
		private ImageSource _image;
		private string _imagePath;

		public string TempName
		{
			get { return _tempName; }
			set { SetPropertyChanged(ref _tempName, value); }
		}

		public ImageSource Image
		{
			get { return _image; }
			set { SetPropertyChanged(ref _image, value); }
		}

		public string ImagePath
		{
			get { return _imagePath; }
			set { SetPropertyChanged(ref _imagePath, value); }
		}
	}
}
