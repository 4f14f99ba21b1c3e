// Stand-in for the Plugin.NetStandardStorage package (not served here): files and folders of the real file system.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.NetStandardStorage.Abstractions.Types;
using Plugin.NetStandardStorage.Implementations;

namespace Plugin.NetStandardStorage.Abstractions.Types
{
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }
}

namespace Plugin.NetStandardStorage.Abstractions.Interfaces
{
    public interface IFileSystem
    {
        IFolder GetFolderFromPath(string path);
        IFile GetFileFromPath(string path);
    }

    public interface IFolder
    {
        IFile CreateFile(string name, CreationCollisionOption option);
        IList<IFile> GetFiles();
    }

    public interface IFile
    {
        string Name { get; }
        string FullPath { get; }
        Stream Open(FileAccess fileAccess);
        void WriteAllText(string text);
    }
}

namespace Plugin.NetStandardStorage.Implementations
{
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Null when no such folder exists.
        /// </summary>
        public IFolder GetFolderFromPath(string path)
        {
            return Directory.Exists(path) ? new Folder(Path.GetFullPath(path)) : null;
        }

        /// <summary>
        /// Null when no such file exists.
        /// </summary>
        public IFile GetFileFromPath(string path)
        {
            return File.Exists(path) ? new StorageFile(Path.GetFullPath(path)) : null;
        }
    }

    public class Folder : IFolder
    {
        public Folder(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public IFile CreateFile(string name, CreationCollisionOption option)
        {
            var path = Path.Combine(FullPath, name);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
            {
                File.WriteAllBytes(path, new byte[0]);
            }
            return new StorageFile(path);
        }

        public IList<IFile> GetFiles()
        {
            return Directory.GetFiles(FullPath).OrderBy(f => f).Select(f => (IFile)new StorageFile(f)).ToList();
        }
    }

    public class StorageFile : IFile
    {
        public StorageFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string Name => Path.GetFileName(FullPath);
        public string FullPath { get; }

        public Stream Open(FileAccess fileAccess)
        {
            var mode = fileAccess == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate;
            return new FileStream(FullPath, mode, fileAccess, FileShare.ReadWrite);
        }

        public void WriteAllText(string text)
        {
            File.WriteAllText(FullPath, text, new UTF8Encoding(false));
        }
    }
}
