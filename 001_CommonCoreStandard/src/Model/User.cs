namespace Common.CoreStandard.Model
{
	/// <summary>
	/// A user offered by the choose-user pages.
	/// </summary>
	public class User
	{
		public string Id { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Avatar colour as a hex string; a random one is used when empty.
		/// </summary>
		public string Color { get; set; }

		public string PhotoUrl { get; set; }
	}
}
