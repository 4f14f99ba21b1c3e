// Stand-in for the Xam.Plugin.FilePicker package (not served here): its service contract and file data.
using System.Threading.Tasks;

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
        Task<bool> SaveFile(FileData fileToSave);
        void OpenFile(FileData fileToOpen);
    }

    public class FileData
    {
        public string FileName { get; set; }
        public byte[] DataArray { get; set; }
    }

    /// <summary>
    /// Names of file types; 003 only refers to the type (an alias).
    /// </summary>
    public static class UTType
    {
    }
}
