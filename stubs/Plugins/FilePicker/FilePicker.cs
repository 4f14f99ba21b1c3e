// Stand-in for the Xam.Plugin.FilePicker package (not served here): picks and saves files by a path typed on the console.
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; set; } = new ConsoleFilePicker();
    }

    internal class ConsoleFilePicker : IFilePicker
    {
        public async Task<FileData> PickFile()
        {
            var path = (await UserDialogs.Ask("[file] Path of the file to pick (empty = cancel):"))?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (!File.Exists(path))
            {
                UserDialogs.Print("[file] No such file: " + path);
                return null;
            }
            return new FileData
            {
                FileName = Path.GetFileName(path),
                DataArray = File.ReadAllBytes(path)
            };
        }

        public async Task<bool> SaveFile(FileData fileToSave)
        {
            var path = (await UserDialogs.Ask($"[file] Save {fileToSave.FileName} to (file or folder path, empty = cancel):"))?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (Directory.Exists(path))
            {
                path = Path.Combine(path, fileToSave.FileName);
            }
            File.WriteAllBytes(path, fileToSave.DataArray);
            UserDialogs.Print("[file] Saved: " + Path.GetFullPath(path));
            return true;
        }

        public void OpenFile(FileData fileToOpen)
        {
            // There is no viewer here: the file is put in DM_HOME/open and its place is shown.
            var path = Path.Combine(DmHome.Path("open"), fileToOpen.FileName);
            File.WriteAllBytes(path, fileToOpen.DataArray);
            UserDialogs.Print("[file] Opened: " + path);
        }
    }
}
