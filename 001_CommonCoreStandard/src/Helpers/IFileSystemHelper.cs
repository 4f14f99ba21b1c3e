using System.Threading.Tasks;

namespace Common.CoreStandard.Helpers
{
	/// <summary>
	/// Folders of the platform (registered by the platform project).
	/// </summary>
	public interface IFileSystemHelper
	{
		/// <summary>
		/// Folder for downloaded files that may be removed at any time.
		/// </summary>
		Task<string> GetTempFolderPath();

		/// <summary>
		/// Folder for files the user keeps (e.g. a saved log).
		/// </summary>
		string GetDocumentsFolderPath();
	}
}
