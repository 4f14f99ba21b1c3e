/*
 * Uploads a byte array as a multipart form post and returns the server's reply text.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Common.CoreStandard.Helpers
{
    public static class FileUploaderPCL
    {
        public static async Task<string> UploadFile(string name, byte[] bytes)
        {
            LogHelper.WriteToLog(nameof(UploadFile), "Uploading started");
            using (var client = HttpClientHelper.GetHttpClient(true))
            {
                var content = new MultipartFormDataContent();
                // A text part named "fileToUpload" is sent in addition to the file part, which is
                // named "uploadedfile" and carries the given file name.
                HttpContent fileContent = new StringContent("fileToUpload");
                content.Add(fileContent, "fileToUpload");
                var stream = new MemoryStream(bytes);
                fileContent = new StreamContent(stream);
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "uploadedfile", FileName = name };
                content.Add(fileContent);
                // The upload address comes from Settings.Url with "webservice.asmx" replaced by
                // "addfile.ashx".
                var response = await client.PostAsync(Settings.Url.Replace("webservice.asmx", "addfile.ashx"), content);
                LogHelper.WriteToLog(nameof(UploadFile), "Uploading finished");
                // The body is read and returned whatever the response status is.
                return response.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
