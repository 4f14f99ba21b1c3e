// Stand-in for the Xam.Plugin.Media package (not served here): photos and videos are picked by a path typed on the console;
// the camera's shot is the file whose path is typed, stored as a new file in the app's Pictures or Movies folder.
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

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsTakeVideoSupported => true;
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
            return take("photo", "Pictures", "IMG_");
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            return take("video", "Movies", "VID_");
        }

        /// <summary>
        /// The camera: what it shoots is the file typed on the console; the shot is kept as a new
        /// file (IMG_/VID_ and the time) in the app's folder. An empty answer is the user's cancel.
        /// </summary>
        private static async Task<MediaFile> take(string kind, string folder, string prefix)
        {
            var shot = await pick(kind + " the camera takes");
            if (shot == null)
            {
                return null;
            }
            var path = Path.Combine(DmHome.Path("files", folder), prefix + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + Path.GetExtension(shot.Path));
            File.Copy(shot.Path, path);
            return new MediaFile(path);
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
