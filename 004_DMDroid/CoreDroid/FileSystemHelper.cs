// Common.CoreDroid (the project's Android base library, missing from the repository): the app's folders,
// under its files directory.
using System.IO;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;

namespace Common.CoreDroid
{
    public class FileSystemHelper : IFileSystemHelper
    {
        public Task<string> GetTempFolderPath()
        {
            return Task.FromResult(makeDir("temp"));
        }

        public string GetDocumentsFolderPath()
        {
            return makeDir("Documents");
        }

        private static string makeDir(string name)
        {
            var path = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
