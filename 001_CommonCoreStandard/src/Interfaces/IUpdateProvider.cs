using System.Threading.Tasks;
using Common.CoreStandard.Model;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Installs the new version the server announced at INIT (registered by the platform project).
	/// </summary>
	public interface IUpdateProvider
	{
		/// <summary>
		/// Offers the optional new version and tells where it comes from.
		/// </summary>
		Task<NewVersionType> InstallNewVersion(InitResult initResult);

		/// <summary>
		/// Downloads and installs the forced new version, showing the title meanwhile.
		/// </summary>
		Task UpdateApp(InitResult initResult, string title);
	}
}
