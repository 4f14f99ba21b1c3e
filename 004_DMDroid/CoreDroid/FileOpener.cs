// Common.CoreDroid (the project's Android base library, missing from the repository): opens a downloaded file
// in the platform's viewer (a view intent for the file).
using System;
using System.IO;
using Common.CoreStandard.Model;
using Common.CoreStandard.Tools;
using Xamarin.Forms;

namespace Common.CoreDroid
{
    public class FileOpener : IFileOpener
    {
        public RequestResult FileOpen(string path)
        {
            if (!File.Exists(path))
            {
                return new RequestResult { Success = false, ErrorMessage = path };
            }
            Device.OpenUri(new Uri(Path.GetFullPath(path)));
            return new RequestResult { Success = true };
        }
    }
}
