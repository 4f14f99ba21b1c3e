namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Outcome of a server action, with the message to show (see Tools.RequestHandler).
	/// </summary>
	public class RequestResult
	{
		public bool Success { get; set; }

		public string ErrorMessage { get; set; }

		public string SuccessMessage { get; set; }
	}
}
