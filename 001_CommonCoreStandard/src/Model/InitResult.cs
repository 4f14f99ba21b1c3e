namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Reply of INIT: whether the app may run against this server, and the new version when there
	/// is one.
	/// </summary>
	public class InitResult
	{
		public enum Statuses
		{
			Ok,
			SystemModuleNotAllowed,
			SystemObjectKeyNotAllowed,
			NewVersionExists,
			NewVersionForced
		}

		public Statuses Status { get; set; }

		/// <summary>
		/// The new version, e.g. "2.3.1"; empty when there is none.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Where the new version is downloaded from; empty when it comes from the store.
		/// </summary>
		public string Url { get; set; }
	}
}
