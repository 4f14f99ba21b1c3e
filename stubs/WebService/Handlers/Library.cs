// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// The calls of the 001 library that DM itself does not make: MP.USERPARAM, GPS.LOGINDEVICE and the
// position posts (gps.ashx), WMS.OCR.IMAGE.RECOGNIZETEXT, GETATTACHMENT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebService
{
    /// <summary>
    /// A device that reports its position: Id is the propid of its posts.
    /// </summary>
    public class TrackedDevice
    {
        public int Id { get; set; }
        public string Mac { get; set; }
        public string UserId { get; set; }
        public List<Position> Positions { get; } = new List<Position>();
    }

    public class Position
    {
        public DateTime Received { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// An image given for text recognition: the recognition service takes it from here.
    /// </summary>
    public class OcrRequest
    {
        public DateTime Received { get; set; }
        public string ProcessId { get; set; }
        public string ItemId { get; set; }
        public string FileName { get; set; }
        /// <summary>The uploaded file (addfile.ashx).</summary>
        public string StoredName { get; set; }
        public string UserId { get; set; }
    }

    public partial class ServerState
    {
        public List<TrackedDevice> Devices { get; } = new List<TrackedDevice>();
        public List<OcrRequest> OcrRequests { get; } = new List<OcrRequest>();
    }

    public static class Library
    {
        /// <summary>Seconds between two positions that GPS.LOGINDEVICE asks for.</summary>
        public const int TrackingInterval = 60;

        /// <summary>
        /// {propid, o: [[lat, lon], ...]} to gps.ashx: the positions are added to the device's track.
        /// </summary>
        public static object PostPositions(ServerState state, JObject body)
        {
            lock (state.Lock)
            {
                var device = state.Devices.FirstOrDefault(d => d.Id == (body?.Value<int?>("propid") ?? 0));
                if (device == null)
                    return false;
                foreach (var point in body["o"] as JArray ?? new JArray())
                    device.Positions.Add(new Position { Received = DateTime.Now, Latitude = point[0].Value<double>(), Longitude = point[1].Value<double>() });
                return true;
            }
        }
    }

    public static partial class Methods
    {
        private static void AddLibrary()
        {
            // {login} -> the user's parameters {ID, LOGIN, FIO, EMAIL, PHONE}
            Add("MP.USERPARAM", false, c =>
            {
                var user = c.State.FindUserByLogin(c.Str("login"));
                if (user == null)
                    throw new ServerError(c.T("Пользователь \"" + c.Str("login") + "\" не найден.", "Unknown user \"" + c.Str("login") + "\"."));
                return new Dictionary<string, object>
                {
                    { "ID", user.Id },
                    { "LOGIN", user.Login },
                    { "FIO", user.Name ?? "" },
                    { "EMAIL", user.Email ?? "" },
                    { "PHONE", user.Phone ?? "" },
                };
            });

            // {uhdev: MAC address} -> {Id, Url, Interval}: the device (the same id for the same MAC)
            // posts its positions to Url with propid = Id
            Add("GPS.LOGINDEVICE", false, c =>
            {
                var mac = c.Str("uhdev").Trim().ToUpperInvariant();
                if (mac.Length == 0)
                    throw new ServerError(c.T("Не указан адрес устройства.", "No device address."));
                var device = c.State.Devices.FirstOrDefault(d => d.Mac == mac);
                if (device == null)
                {
                    device = new TrackedDevice { Id = c.State.Devices.Count + 1, Mac = mac };
                    c.State.Devices.Add(device);
                }
                device.UserId = c.User.Id;
                return new Dictionary<string, object>
                {
                    { "Id", device.Id },
                    { "Url", c.ServiceUrl.Substring(0, c.ServiceUrl.LastIndexOf('/') + 1) + "gps.ashx" },
                    { "Interval", Library.TrackingInterval },
                };
            });

            // {processId, itemId, fileName, attachmentFileName (the uploaded file)} ->
            // {Success, ErrorMessage, SuccessMessage}: the image joins the recognition queue
            Add("WMS.OCR.IMAGE.RECOGNIZETEXT", false, c =>
            {
                if (c.State.FindFile(c.Str("attachmentFileName")) == null)
                    return new Dictionary<string, object>
                    {
                        { "Success", false },
                        { "ErrorMessage", c.T("Файл не загружен: ", "The file was not uploaded: ") + c.Str("fileName") },
                    };
                c.State.OcrRequests.Add(new OcrRequest
                {
                    Received = DateTime.Now,
                    ProcessId = c.Str("processId"),
                    ItemId = c.Str("itemId"),
                    FileName = c.Str("fileName"),
                    StoredName = c.Str("attachmentFileName"),
                    UserId = c.User.Id,
                });
                return new Dictionary<string, object>
                {
                    { "Success", true },
                    { "SuccessMessage", c.T("Изображение «" + c.Str("fileName") + "» принято на распознавание текста.",
                        "The image \"" + c.Str("fileName") + "\" is queued for text recognition.") },
                };
            });

            // {table, keyValue, ndor} -> {ID, FILENAME, FILETYPE}: the attachment number ndor of a document
            // (table = its ARSO) or of another object (ADDATTACHMENT, numbered from 1 in the order added)
            // is copied to a temporary file, FILENAME, served by getfile.ashx
            Add("GETATTACHMENT", false, c =>
            {
                var table = c.Str("table");
                var keyValue = c.Str("keyValue");
                var ndor = c.Int("ndor");
                var doc = c.State.Data.Documents.FirstOrDefault(d => string.Equals(d.Arso, table, StringComparison.OrdinalIgnoreCase) && d.KeyValue == keyValue);
                var attachment = doc?.Attachments.FirstOrDefault(a => a.Ndor == ndor);
                var other = doc != null || ndor < 1 ? null : c.State.ObjectAttachments
                    .Where(a => string.Equals(a.Table, table, StringComparison.OrdinalIgnoreCase) && a.KeyValue == keyValue)
                    .Skip(ndor - 1).FirstOrDefault();
                var fileName = attachment?.FileName ?? other?.FileName;
                var file = c.State.FindFile(attachment?.TempName ?? other?.StoredName);
                if (file == null)
                    throw new ServerError(c.T("Вложение не найдено: ", "No such attachment: ") + table + " " + keyValue + " " + ndor);
                string name;
                using (var stream = File.OpenRead(file))
                {
                    name = c.State.StoreUpload(fileName, stream);
                }
                return new Dictionary<string, object>
                {
                    { "ID", attachment != null ? attachment.Id.ToString() : ndor.ToString() },
                    { "FILENAME", name },
                    { "FILETYPE", Path.GetExtension(fileName ?? "").TrimStart('.').ToLowerInvariant() },
                };
            });
        }
    }
}
