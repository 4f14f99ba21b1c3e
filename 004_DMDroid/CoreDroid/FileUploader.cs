// Common.CoreDroid (the project's Android base library, missing from the repository): uploads a local file to
// the server's file handler.
using System.IO;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;

namespace Common.CoreDroid
{
    public class FileUploader : IFileUploader
    {
        public async Task<string> UploadFile(string localFilePath)
        {
            var data = await FileHelper.GetFileData(localFilePath);
            return await FileUploaderPCL.UploadFile(Path.GetFileName(localFilePath), data);
        }
    }
}
