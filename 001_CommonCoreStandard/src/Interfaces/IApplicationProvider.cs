namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// The running app on the platform (registered by the platform project).
	/// </summary>
	public interface IApplicationProvider
	{
		/// <summary>
		/// Closes the app.
		/// </summary>
		void Close();
	}
}
