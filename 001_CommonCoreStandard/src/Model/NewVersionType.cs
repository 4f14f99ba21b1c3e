namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Where a new version of the app is installed from.
	/// </summary>
	public enum NewVersionType
	{
		Store,
		Download
	}
}
