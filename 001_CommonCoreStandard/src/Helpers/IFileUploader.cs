using System.Threading.Tasks;

namespace Common.CoreStandard.Helpers
{
	public interface IFileUploader
	{
		/// <summary>
		/// Uploads the local file and gives the name under which the server stored it.
		/// </summary>
		Task<string> UploadFile(string localFilePath);
	}
}
