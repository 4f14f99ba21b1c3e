namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Outcome of ConnectionHelper.Ping.
	/// </summary>
	public enum PingStatus
	{
		WrongUrl,
		NoNetworkConnection,
		Success,
		Failed
	}
}
