namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Request of MOBILEID: the phone whose SIM key signs the server's GUID.
	/// </summary>
	public class MobileModel
	{
		public string PhoneNumber { get; set; }

		/// <summary>
		/// Name of the mobile operator.
		/// </summary>
		public string Operator { get; set; }

		/// <summary>
		/// The GUID to sign (GETAUTHGUID).
		/// </summary>
		public string Guid { get; set; }
	}
}
