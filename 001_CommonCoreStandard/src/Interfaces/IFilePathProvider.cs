using System.Threading.Tasks;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Files the user can reach outside the app, by name (e.g. urls.config).
	/// </summary>
	public interface IFilePathProvider
	{
		/// <summary>
		/// Writes the text to the file, replacing it; false when it could not be written.
		/// </summary>
		Task<bool> WriteFileAsync(string fileName, string content);

		/// <summary>
		/// The file's text, or null when it cannot be read.
		/// </summary>
		Task<string> ReadFileAsync(string fileName);
	}
}
