namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// Holds the text shown by the error and no-network pages.
	/// </summary>
	public class ErrorViewModel : BaseViewModel
	{
		private string _errorMessage;

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { SetPropertyChanged(ref _errorMessage, value); }
		}
	}
}
