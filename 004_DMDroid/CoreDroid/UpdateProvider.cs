// Common.CoreDroid (the project's Android base library, missing from the repository): installs the new
// version the server announced: from the store, or the package downloaded from the server's address.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using Xamarin.Forms;

namespace Common.CoreDroid
{
    public class UpdateProvider : IUpdateProvider
    {
        /// <summary>
        /// Opens the app's store page, or the download address when the server gives one.
        /// </summary>
        public Task<NewVersionType> InstallNewVersion(InitResult initResult)
        {
            if (string.IsNullOrEmpty(initResult.Url))
            {
                Device.OpenUri(new Uri("market://details?id=" + Android.App.Application.Context.PackageName));
                return Task.FromResult(NewVersionType.Store);
            }

            Device.OpenUri(new Uri(initResult.Url));
            return Task.FromResult(NewVersionType.Download);
        }

        /// <summary>
        /// Downloads the package from the server's address while the title shows, then opens it with
        /// the package installer.
        /// </summary>
        public async Task UpdateApp(InitResult initResult, string title)
        {
            if (string.IsNullOrEmpty(initResult.Url))
            {
                await InstallNewVersion(initResult);
                return;
            }

            string path;
            using (UserDialogs.Instance.Loading(title))
            using (var client = HttpClientHelper.GetHttpClient(true))
            {
                // As a platform download: a failure is told to the user and the app goes on; the file keeps the name
                // the server gives it (Content-Disposition, else the file query value, else the path's last part).
                HttpResponseMessage response;
                byte[] data;
                try
                {
                    response = (await client.GetAsync(initResult.Url)).EnsureSuccessStatusCode();
                    data = await response.Content.ReadAsByteArrayAsync();
                }
                catch (HttpRequestException e)
                {
                    UserDialogs.Instance.Toast(e.Message);
                    return;
                }
                var uri = new Uri(initResult.Url);
                var disposition = response.Content.Headers.ContentDisposition;
                var name = Path.GetFileName((disposition?.FileNameStar ?? disposition?.FileName)?.Trim('"') ?? HttpUtility.ParseQueryString(uri.Query)["file"] ?? uri.AbsolutePath);
                path = Path.Combine(new FileSystemHelper().GetDocumentsFolderPath(), string.IsNullOrEmpty(name) ? "update.apk" : name);
                File.WriteAllBytes(path, data);
            }

            new FileOpener().FileOpen(path);
        }
    }
}
