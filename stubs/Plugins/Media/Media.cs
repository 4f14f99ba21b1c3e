// Stand-in for the Xam.Plugin.Media package (not served here): no camera on this host; photos and videos are picked by a path typed on the console.
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new ConsoleMedia();
    }

    internal class ConsoleMedia : IMedia
    {
        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable => false;
        public bool IsTakePhotoSupported => false;
        public bool IsTakeVideoSupported => false;
        public bool IsPickPhotoSupported => true;
        public bool IsPickVideoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return pick("photo");
        }

        public Task<MediaFile> PickVideoAsync()
        {
            return pick("video");
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            throw new NotSupportedException("No camera on this host.");
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            throw new NotSupportedException("No camera on this host.");
        }

        private static async Task<MediaFile> pick(string kind)
        {
            var path = (await UserDialogs.Ask($"[media] Path of the {kind} to pick (empty = cancel):"))?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (!File.Exists(path))
            {
                UserDialogs.Print("[media] No such file: " + path);
                return null;
            }
            return new MediaFile(Path.GetFullPath(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsPickVideoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> PickVideoAsync();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }

    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
    }

    public class StoreVideoOptions
    {
    }
}
