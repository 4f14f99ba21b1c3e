namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Reply of GPS.LOGINDEVICE: how the device reports its position.
	/// </summary>
	public class LocationTrackingParameters
	{
		/// <summary>
		/// The tracking id sent back as "propid" with every position.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Address the positions are posted to.
		/// </summary>
		public string Url { get; set; }
	}
}
