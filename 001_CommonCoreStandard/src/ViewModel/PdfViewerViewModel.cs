namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// Title of the viewer page and the file name a saved copy of the document is written under.
	/// </summary>
	public class PdfViewerViewModel : BaseViewModel
	{
		private string _tempName;

		public string TempName
		{
			get { return _tempName; }
			set { SetPropertyChanged(ref _tempName, value); }
		}
	}
}
