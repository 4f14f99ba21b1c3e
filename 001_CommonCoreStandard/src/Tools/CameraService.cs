/*
 * Wraps the cross-platform media plugin so callers can pick or capture a photo or video with one
 * awaited call that returns a MediaFile or null. Each public method first initialises the plugin,
 * then runs its checks in a fixed order: storage permission, and for capture also camera
 * permission, camera availability and capture support. The first check that fails shows a toast
 * from the resources and returns null, so later prompts never appear and callers must treat null
 * as "nothing obtained". The two private helpers share one check-then-request pattern for a single
 * permission.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Common.CoreStandard.Tools
{
    public class CameraService
    {
        /// <param name="options">Параметры камеры. Указать 
        /// new PickMediaOptions {PhotoSize = PhotoSize.Medium} чтоби установить размер изображения.
        /// Размер сильно влияет на выходной файл при сжатии, и соотношение сжатия от размера постоянное
        /// по этому рекомендуется указать вменку "Medium" этим обеспечем качество изражения</param>
        public static async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            // Awaited before any capability flag such as IsPickPhotoSupported or IsCameraAvailable
            // is read below.
            await CrossMedia.Current.Initialize();
            
            // Storage is checked first in every method here; a denial stops before the picker or
            // camera opens.
            if (!(await checkStoragePermission()))
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CheckStoragePermission);
                return null;
            }

            MediaFile file = null;
            // When picking is unsupported the toast is shown and file stays null, so the method
            // still returns null, just as with a denied permission.
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                file = await CrossMedia.Current.PickPhotoAsync(options);
            }
            else
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.PickPhotoNotSupported);
            }
            return file;
        }

        /// <param name="options">Параметры камеры. Указать 
        /// new StoreCameraMediaOptions {PhotoSize = PhotoSize.Medium} чтоби установить размер изображения.
        /// Размер сильно влияет на выходной файл при сжатии, и соотношение сжатия от размера постоянное
        /// по этому рекомендуется указать вменку "Medium" этим обеспечем качество изражения</param>
        public static async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            await CrossMedia.Current.Initialize();

            // Storage is requested before the camera, so a user who denies storage is never asked
            // for camera access.
            if (!(await checkStoragePermission()))
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CheckStoragePermission);
                return null;
            }

            if (!(await checkCameraPermission()))
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CheckCameraPermission);
                return null;
            }

            // Both permissions can be granted while no camera is present; that case is caught
            // here, separately from the capture-support flag below.
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CameraIsUnavailable);
                return null;
            }

            if (!CrossMedia.Current.IsTakePhotoSupported)
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.TakePhotoNotSupported);
                return null;
            }
            
            // The plugin's result is returned as is, and the options, including PhotoSize, are
            // passed straight through.
            return await CrossMedia.Current.TakePhotoAsync(options);
        }

        public static async Task<MediaFile> PickVideoAsync()
        {
            await CrossMedia.Current.Initialize();

            if (!(await checkStoragePermission()))
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CheckStoragePermission);
                return null;
            }

            MediaFile file = null;
            if (CrossMedia.Current.IsPickVideoSupported)
            {
                file = await CrossMedia.Current.PickVideoAsync();
            }
            else
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.PickVideoNotSupported);
            }
            return file;
        }

        public static async Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            await CrossMedia.Current.Initialize();

            if (!(await checkStoragePermission()))
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CheckStoragePermission);
                return null;
            }

            if (!(await checkCameraPermission()))
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CheckCameraPermission);
                return null;
            }

            if (!CrossMedia.Current.IsCameraAvailable)
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.CameraIsUnavailable);
                return null;
            }

            if (!CrossMedia.Current.IsTakeVideoSupported)
            {
                UserDialogs.Instance.Toast(Common.CoreStandard.Properties.Resources.TakeVideoNotSupported);
                return null;
            }

            return await CrossMedia.Current.TakeVideoAsync(options);
        }

        /// <summary>
        /// Reads the current status first and only shows the system prompt when it is not Granted;
        /// the request returns a dictionary keyed by permission, from which the Storage entry is
        /// read. Any status other than Granted yields false.
        /// </summary>
        private static async Task<bool> checkStoragePermission()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (status != PermissionStatus.Granted)
            {
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))[Permission.Storage];
            }
            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Same pattern as checkStoragePermission for the Camera permission; only the two capture
        /// methods call it.
        /// </summary>
        private static async Task<bool> checkCameraPermission()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

            if (status != PermissionStatus.Granted)
            {
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera))[Permission.Camera];
            }
            return status == PermissionStatus.Granted;
        }
    }
}
