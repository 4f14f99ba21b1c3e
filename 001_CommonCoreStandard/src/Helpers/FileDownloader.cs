/*
 * Downloads files and strings over HTTP and can show a progress dialog while doing so. The
 * folder-path overload resolves the folder and calls the IFolder overload, which creates or
 * replaces the target file and streams the response into it through downloadFileAsync.
 * downloadFileAsync reads in fixed-size chunks and reports a percentage to an optional
 * Progress<double>. The progress handler opens, updates and hides a dialog held in one static
 * field, so all downloads running at the same time share that dialog. Failures are logged and
 * turned into a null result rather than thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Properties;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.NetStandardStorage.Abstractions.Types;
using Plugin.NetStandardStorage.Implementations;

namespace Common.CoreStandard.Helpers
{
    public static class FileDownloader
    {
        /// <summary>
        /// Shared by every download; it is set when the first progress report arrives and cleared
        /// when a report reaches exactly 100.
        /// </summary>
        private static IProgressDialog _progressDialog { get; set; }

        /// <remarks>
        /// 1) Create file
        /// 2) Download data from url
        /// 3) Write data
        /// </remarks>
        public static async Task<string> DownloadFile(IFolder folder, string name, string url, bool showProgress, bool cancelable, Action onCancel)
        {
            // Cancelled only from the dialog's cancel button; its token is passed to the HTTP
            // request and checked before every chunk read.
            var cancellationToken = new CancellationTokenSource();

            // Create progress callback only if we need to display it
            Progress<double> progress = null;
            if (showProgress)
            {
                progress = new Progress<double>();
                // The reported double is truncated to an int, so 99.9 shows as 99, and only a
                // report of exactly 100 hides the dialog.
                progress.ProgressChanged += (sender, value) => {
                    var progressValue = (int)value;
                    // The dialog is opened only when Extensions.IsBusy is false and no dialog is
                    // open yet; when busy, reports are dropped until a later report finds it
                    // clear.
                    if (!Extensions.IsBusy && _progressDialog == null)
                    {
                        _progressDialog = UserDialogs.Instance.Progress(new ProgressDialogConfig()
                        {
                            IsDeterministic = true,
                            Title = Resources.Loading,
                            CancelText = cancelable ? Environment.NewLine + Resources.Cancel : string.Empty,
                            OnCancel = cancelable ? new Action(() => { onCancel?.Invoke(); cancellationToken.Cancel(true); }) : null
                        });
                        _progressDialog.PercentComplete = progressValue;
                    }
                    if (_progressDialog != null)
                    {
                        _progressDialog.PercentComplete = progressValue;
                        if (progressValue == 100)
                        {
                            _progressDialog.Hide();
                            _progressDialog = null;
                        }
                    }
                };
            }

            LogHelper.WriteToLog("DownloadFile", "Loading started");

            try
            {
                // ReplaceExisting means an earlier file with the same name is overwritten, even if
                // this download later fails.
                IFile file = folder.CreateFile(name, CreationCollisionOption.ReplaceExisting);
                using (Stream fileHandler = file.Open(FileAccess.ReadWrite))
                {
                    // The using block closes the file stream before the path is returned, so the
                    // caller gets a file that is no longer held open.
                    await downloadFileAsync(url, fileHandler, progress, cancellationToken.Token);
                }
                LogHelper.WriteToLog("DownloadFile", "Loading finished", "Success");
                return file.FullPath;
            }
            catch (Exception ex)
            {
                // Cancellation from the dialog also lands here, as an OperationCanceledException,
                // so a cancelled download returns null.
                LogHelper.WriteToLog("DownloadFile", "Loading finished - Fail", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// useFastHttpClient is accepted but not passed on; the other optional arguments are
        /// forwarded unchanged.
        /// </summary>
        public static async Task<string> DownloadFile(string folderPath, string name, string url, bool showProgress = false, bool cancelable = false, Action onCancel = null, bool useFastHttpClient = false)
        {
            IFileSystem fileSystem = new FileSystem();
            var folder = fileSystem.GetFolderFromPath(folderPath);
            return await DownloadFile(folder, name, url, showProgress, cancelable, onCancel);
        }

        private static async Task downloadFileAsync(string url, Stream fileHandler, IProgress<double> progress, CancellationToken token)
        {
            // The long-request client has a 600 second timeout instead of 100.
            using (var httpClient = HttpClientHelper.GetHttpClient(true))
            {
                // wait for HttpCompletionOption.ResponseHeadersRead so we don't buffer the whole file being downloaded
                var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
                // On a non-success status nothing is written and nothing is thrown, so
                // DownloadFile still logs success and returns the file's path.
                if (response.IsSuccessStatusCode)
                {
                    var total = response.Content.Headers.ContentLength.HasValue ? response.Content.Headers.ContentLength.Value : -1L;
                    var canReportProgress = total != -1 && progress != null;

                    // Without a Content-Length no percentage can be computed, so 100 is reported
                    // at once, which opens and then closes the dialog in the same handler call.
                    if (total == -1)
                    {
                        progress?.Report(100);
                    }

                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        // read file in chunks in order to track progress
                        var totalRead = 0L;
                        var buffer = new byte[4096];
                        var isMoreToRead = true;
                        do
                        {
                            // Cancellation is checked before each chunk as well as being passed to
                            // ReadAsync, so a cancel stops the loop at the next chunk boundary.
                            token.ThrowIfCancellationRequested();

                            int read = await stream.ReadAsync(buffer, 0, buffer.Length, token);

                            if (read == 0)
                            {
                                isMoreToRead = false;
                            }
                            else
                            {
                                await fileHandler.WriteAsync(buffer, 0, read);

                                totalRead += read;

                                if (canReportProgress)
                                {
                                    // Example: with total 10000, after three full 4096-byte reads
                                    // totalRead is 10000 and the report is 100; after two reads it
                                    // is 8192, giving 81.92, shown as 81.
                                    progress.Report((totalRead * 1d) / (total * 1d) * 100);
                                }
                            }
                        }
                        while (isMoreToRead);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike DownloadFile, errors are not caught here and reach the caller; a null body is
        /// returned as an empty string.
        /// </summary>
        public static async Task<string> DownloadString(string url)
        {
            using (var httpClient = HttpClientHelper.GetHttpClient(true))
            {
                LogHelper.WriteToLog("DownloadString", "Loading started");
                string result = await httpClient.GetStringAsync(url);
                LogHelper.WriteToLog("DownloadString", "Loading finished", string.IsNullOrEmpty(result) ? "Result is null or empty" : $"Success");
                return result ?? string.Empty;
            }
        }
    }
}
