namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Reply of MOBILEID.
	/// </summary>
	public class MobileIDResult
	{
		public bool Success { get; set; }

		/// <summary>
		/// The GUID signed by the phone, for LoginHelper.LoginAlternative.
		/// </summary>
		public string Sign { get; set; }

		public string ErrorMessage { get; set; }
	}
}
