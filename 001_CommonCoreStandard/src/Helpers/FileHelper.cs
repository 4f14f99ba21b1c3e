/*
 * Wraps the storage plugin for reading, copying and creating files given plain path strings. Each
 * method builds its own FileSystem and resolves paths through it, so no state is kept between
 * calls. Copy reads the whole source into memory with GetFileData and writes it back out through
 * the byte-array Create, which the stream overload also ends in. Files are created with
 * ReplaceExisting except in GetOrCreateTextFile and GetFilePath, which open an existing file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.NetStandardStorage.Abstractions.Types;
using Plugin.NetStandardStorage.Implementations;

namespace Common.CoreStandard.Helpers
{
    public static class FileHelper
    {
        public static async Task<byte[]> GetFileData(string filePath)
        {
            // A missing file gives null rather than an exception.
            if (!await IsExist(filePath))
            {
                return null;
            }
            IFileSystem fileSystem = new FileSystem();
            IFile file = fileSystem.GetFileFromPath(filePath);
            using (Stream fileHandler = file.Open(FileAccess.Read))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The whole file is copied into memory, so memory use grows with the file
                    // size.
                    fileHandler.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        public static async Task<bool> IsExist(string filePath)
        {
            IFileSystem fileSystem = new FileSystem();
            var file = fileSystem.GetFileFromPath(filePath);
            // Existence is taken as GetFileFromPath returning a non-null file.
            return file != null;
        }

        public static async Task<string> Copy(string filePath, string destinationFolder)
        {
            IFileSystem fileSystem = new FileSystem();
            var file = fileSystem.GetFileFromPath(filePath);
            // The copy keeps the source file's name and replaces any file of that name in the
            // destination folder.
            var name = file.Name;

            var bytes = await GetFileData(filePath);
            return await Create(name, bytes, destinationFolder);
        }

        public static async Task<string> Create(string name, byte[] data, string destinationFolder)
        {
            IFileSystem fileSystem = new FileSystem();
            var folder = fileSystem.GetFolderFromPath(destinationFolder);
            var file = folder.CreateFile(name, CreationCollisionOption.ReplaceExisting);
            using (Stream fileHandler = file.Open(FileAccess.ReadWrite))
            {
                // The full array is written from offset zero into the freshly created file.
                await fileHandler.WriteAsync(data, 0, data.Length);
            }
            return file.FullPath;
        }

        public static async Task<string> Create(string name, Stream fileStream, string destinationFolder)
        {
            var ms = fileStream as MemoryStream;
            byte[] data;
            if (ms != null)
            {
                // MemoryStream.ToArray returns the whole buffer regardless of Position, whereas
                // the CopyTo branch copies only from the stream's current position onward.
                data = ms.ToArray();
            }
            else
            {
                using (MemoryStream tms = new MemoryStream())
                {
                    fileStream.CopyTo(tms);
                    data = tms.ToArray();
                }
            }
            return await Create(name, data, destinationFolder);
        }

        public static async Task<string> CreateTextFile(string name, string content, string destinationFolder)
        {
            IFileSystem fileSystem = new FileSystem();
            var folder = fileSystem.GetFolderFromPath(destinationFolder);
            var file = folder.CreateFile(name, CreationCollisionOption.ReplaceExisting);
            // Overwrites the file's text with the given content.
            file.WriteAllText(content);
            return file.FullPath;
        }

        public static async Task<string> GetOrCreateTextFile(string name, string content, string destinationFolder)
        {
            IFileSystem fileSystem = new FileSystem();
            var folder = fileSystem.GetFolderFromPath(destinationFolder);
            // OpenIfExists keeps the existing file, but the text written next still replaces its
            // content.
            var file = folder.CreateFile(name, CreationCollisionOption.OpenIfExists);
            file.WriteAllText(content);
            return file.FullPath;
        }

        public static async Task<string> GetFilePath(string name, string content, string destinationFolder)
        {
            IFileSystem fileSystem = new FileSystem();
            var folder = fileSystem.GetFolderFromPath(destinationFolder);
            // Файл может быть уже создан, например при отправке журнала событий из класса LogHelper
            var file = folder.CreateFile(name, CreationCollisionOption.OpenIfExists);
            // Only the path is resolved; nothing is written to the file here.
            return file.FullPath;
        }
    }
}
