// Common.CoreDroid (the project's Android base library, missing from the repository): files the user reaches
// outside the app (e.g. urls.config), in the documents folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Common.CoreDroid
{
    /// <summary>
    /// Each call reads or writes one whole text file by name under the Documents folder; any
    /// exception goes to ApplicationBase.TrackException and becomes false or null, so callers never
    /// see it thrown.
    /// </summary>
    public class FilePathProvider : Common.CoreStandard.Interfaces.IFilePathProvider
    {
        public async Task<bool> WriteFileAsync(string fileName, string content)
        {
            try
            {
                // The false argument overwrites an existing file instead of appending to it, and a
                // missing file is created.
                using (var writer = new StreamWriter(getPath(fileName), false))
                {
                    await writer.WriteAsync(content);
                }
                return true;
            }
            catch (Exception e)
            {
                Common.CoreStandard.ApplicationBase.TrackException(e);
                return false;
            }
        }

        public async Task<string> ReadFileAsync(string fileName)
        {
            try
            {
                using (var reader = new StreamReader(getPath(fileName)))
                {
                    return await reader.ReadToEndAsync();
                }
            }
            catch (Exception e)
            {
                // A missing file also ends here, so null stands both for a file that is absent and
                // for one that could not be read.
                Common.CoreStandard.ApplicationBase.TrackException(e);
                return null;
            }
        }

        private static string getPath(string fileName)
        {
            // The Documents folder is created on each call if it does not exist yet.
            return Path.Combine(new FileSystemHelper().GetDocumentsFolderPath(), fileName);
        }
    }
}
