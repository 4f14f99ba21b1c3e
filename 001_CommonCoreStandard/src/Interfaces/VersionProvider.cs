using System.Reflection;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Version of the running app, read from its entry assembly.
	/// </summary>
	public class VersionProvider
	{
		public string VersionName
		{
			get
			{
				var assembly = Assembly.GetEntryAssembly() ?? typeof(VersionProvider).Assembly;
				return assembly.GetName().Version?.ToString() ?? string.Empty;
			}
		}
	}
}
