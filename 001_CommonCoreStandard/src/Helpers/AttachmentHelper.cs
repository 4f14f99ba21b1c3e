/*
 * Fetches attachments from the server into the device temp folder and opens them, and uploads
 * local files and then registers them with a web service call. Both Open overloads download the
 * file by its name into the temp folder. The first overload looks the file up by table, key value
 * and ndor first. The second takes a ready AttachmentTempFile, and on Android it hands the path to
 * a platform file opener instead of reading bytes. Upload and UploadForOcrRecognizeText share the
 * same two steps: the platform IFileUploader sends the file and returns a stored name, and that
 * name is passed with the original file name to a named server command.
 */
using System;
using System.IO;
using Acr.UserDialogs;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Plugin.FilePicker;
using Plugin.NetStandardStorage.Implementations;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
	public static class AttachmentHelper
	{
		/// <summary>
		/// Each remote step runs under the loading indicator. The downloaded file is read fully
		/// into memory because the file picker is given a byte array plus a name, not a path.
		/// </summary>
		public static async System.Threading.Tasks.Task Open(string table, string keyValue, int ndor)
		{
		    var folder = await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath();

            var tempFile = await AttachmentRepository.LoadTempFile(table, keyValue, ndor)
				.ExecuteWithLoading(Resources.Loading);

            // The local copy keeps the server-side file name, and that is also the name the opener
            // later receives.
            string downloadedFilePath = await FileDownloader.DownloadFile(folder, tempFile.FileName, Extensions.GetFileUrl(tempFile.FileName))
				.ExecuteWithLoading(Resources.Loading);

			byte[] dataArray;
			using (var stream = new FileSystem().GetFileFromPath(downloadedFilePath)
				.Open(System.IO.FileAccess.Read))
			using (var memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				dataArray = memoryStream.ToArray();
			}
			if (dataArray == null)
				return;

			var fileData = new Plugin.FilePicker.Abstractions.FileData
			{
				DataArray = dataArray,
				FileName = tempFile.FileName
			};
			// Any failure to open becomes a toast, and the exception itself is discarded.
			try
			{
                CrossFilePicker.Current.OpenFile(fileData);
			}
			catch
			{
				UserDialogs.Instance.Toast(Resources.CannotOpenAttachment);
			}
		}

        /// <summary>
        /// This overload is async void, so callers cannot await it. It skips the repository lookup
        /// because the caller already holds the file descriptor.
        /// </summary>
        public static async void Open(AttachmentTempFile tempFile)
        {
            var folder = await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath();
            var downloadedFilePath = await FileDownloader.DownloadFile(folder, tempFile.FileName, Extensions.GetFileUrl(tempFile.FileName))
                .ExecuteWithLoading(Resources.Loading);
            // Android opens the downloaded path directly through IFileOpener. Other platforms use
            // the byte-array route of the first overload.
            if (Device.RuntimePlatform != Device.Android)
            {
                byte[] dataArray;
                using (var stream = new FileSystem().GetFileFromPath(downloadedFilePath)
                    .Open(FileAccess.Read))
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    dataArray = memoryStream.ToArray();
                }
                if (dataArray == null)
                    return;

                var fileData = new Plugin.FilePicker.Abstractions.FileData
                {
                    DataArray = dataArray,
                    FileName = tempFile.FileName
                };

                try
                {
                    CrossFilePicker.Current.OpenFile(fileData);
                }
                catch (Exception ex)
                {
                    // Unlike the first overload, this toast includes the exception message.
                    ApplicationBase.Current.ShowToast(Resources.CannotOpenAttachment + " Error:" + ex.Message);
                }
            }
            else
            {
                var fileOpener = DependencyService.Get<Tools.IFileOpener>();
                try
                {
                    // If no opener is registered, the method returns without any message.
                    if (fileOpener == null)
                        return;
                    var requestResult = fileOpener.FileOpen(downloadedFilePath);
                    if (!requestResult.Success)
                        UserDialogs.Instance.Toast(requestResult.ErrorMessage);
                }
                catch (Exception ex)
                {
                    ApplicationBase.Current.ShowToast(Resources.CannotOpenAttachment + " Error:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// type defaults to an empty string and is forwarded unchanged to ADDATTACHMENT.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> Upload(string table, string keyValue, string localFilePath, string type = "")
		{
			string fileName = Path.GetFileName(localFilePath);

			IFileUploader fileUploader = DependencyService.Get<IFileUploader>();
			// The uploader returns the stored name, and the server command receives both that name
			// and the original local file name.
			string attachmentFileName = await fileUploader.UploadFile(localFilePath);

			return await WebServiceHelper.ExecuteBool("ADDATTACHMENT", new { table, keyValue, fileName, attachmentFileName, type });
		}

		public static async System.Threading.Tasks.Task<bool> UploadForOcrRecognizeText(string processId, string itemId, string localFilePath)
		{
			string fileName = Path.GetFileName(localFilePath);

			IFileUploader fileUploader = DependencyService.Get<IFileUploader>();
			string attachmentFileName = await fileUploader.UploadFile(localFilePath);

			var requestResult = await WebServiceHelper.Execute<RequestResult>("WMS.OCR.IMAGE.RECOGNIZETEXT", new { processId, itemId, fileName, attachmentFileName });

			// Success means the shared request handler found no error in the result, not merely
			// that the call returned.
			return Tools.RequestHandler.HandleRequestResult(new Tools.RequestHandling.RequestHandlingParameters { RequestResult = requestResult }).HasError == false;
		}
	}
}
