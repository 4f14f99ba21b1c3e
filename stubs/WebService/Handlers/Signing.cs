// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// Electronic signatures: the certification centres' list (GETCASANDCERTIFICATEFILES); signing attachments and
// resolutions (BEFORESIGNATTACHMENT, SIGNATTACHMENT, DESKTOP.DOCUMENT.SIGNTASKS, DESKTOP.DOCUMENT.AFTERSIGNTASK)
// and their signatures (GETATTACHMENTSIGNATURES, UPDATEATTACHMENTSIGNATURE); sign-in by a signature of the
// server's GUID (GETAUTHGUID, LOGINALTERNATIVE type 5) made with a key or by Mobile ID (MOBILEID); files attached
// to other objects (ADDATTACHMENT, e.g. the app's event log). Signatures are detached CMS in base64, checked with
// System.Security.Cryptography.Pkcs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebService
{
    /// <summary>
    /// The files of GETCASANDCERTIFICATEFILES: the CA list (CAs.json, the certification centres: issuerCNs,
    /// tspAddress, tspAddressPort, ocspAccessPointAddress, ocspAccessPointPort, cmpAddress, cmpAddressPort) and
    /// the CA certificates (a PKCS#7 bundle), with their versions.
    /// </summary>
    public class Certification
    {
        public string VersionCas { get; set; } = "";
        public string VersionCert { get; set; } = "";
        public JArray Cas { get; set; } = new JArray();
        /// <summary>Base64 DER.</summary>
        public List<string> CaCertificates { get; set; } = new List<string>();
    }

    /// <summary>
    /// A signature of an attachment with the signer's details the app sent (PARAMS: SIGNDATE, FIO, EMAIL, POST,
    /// ORGANIZATION, CITY, ORGANIZATIONSTATECODE, USERSTATECODE, KEYCENTER, KEYNUMBER, VERIFICATION).
    /// </summary>
    public class SignatureEntry
    {
        public int Id { get; set; }
        public long AttachmentId { get; set; }
        public string Sign { get; set; }
        public string UserId { get; set; }
        public DateTime DateAdd { get; set; }
        public string Comment { get; set; } = "";
        public JObject Params { get; set; } = new JObject();
        public DateTime? VerificationDate { get; set; }
    }

    /// <summary>
    /// A file attached to an object of a table (ADDATTACHMENT), e.g. table WEBAPPS, the app's id.
    /// </summary>
    public class ObjectAttachment
    {
        public string Table { get; set; }
        public string KeyValue { get; set; }
        public string FileName { get; set; }
        public string StoredName { get; set; }
        public string Type { get; set; }
        public string UserId { get; set; }
        public DateTime DateAdd { get; set; }
    }

    public static class Signing
    {
        /// <summary>
        /// The signer's certificate of a detached CMS signature (base64) over the data; null when it is not one
        /// or it does not verify.
        /// </summary>
        public static X509Certificate2 Verify(string sign, byte[] data)
        {
            try
            {
                var cms = new SignedCms(new ContentInfo(data), true);
                cms.Decode(Convert.FromBase64String(sign ?? ""));
                cms.CheckSignature(true);
                return cms.SignerInfos[0].Certificate;
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// An attachment of a document or an independent task, by its id; with the document (or null) it belongs to.
        /// </summary>
        public static (Attachment Attachment, Doc Doc, TaskItem Task) FindAttachment(ServerState state, long id)
        {
            foreach (var doc in state.Data.Documents)
            {
                var a = doc.Attachments.FirstOrDefault(x => x.Id == id);
                if (a != null)
                    return (a, doc, null);
            }
            foreach (var task in state.Data.Tasks)
            {
                var a = task.Attachments.FirstOrDefault(x => x.Id == id);
                if (a != null)
                    return (a, null, task);
            }
            return (null, null, null);
        }

        /// <summary>
        /// The attachment's file; a ServerError when it has none.
        /// </summary>
        public static byte[] FileOf(CallContext c, Attachment a)
        {
            var path = c.State.FindFile(a.TempName);
            if (path == null)
                throw new ServerError(c.T("Файл вложения не найден: ", "The attachment's file is missing: ") + a.FileName);
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// LOGINALTERNATIVE type 5, id = {"GUID", "SIGN"}: the GUID must be one given by GETAUTHGUID (once), the
        /// signature must verify over it, and its signer's certificate must be a user's certificate.
        /// </summary>
        public static object LoginBySignature(CallContext c)
        {
            JObject id;
            try
            {
                id = JObject.Parse(c.Str("id"));
            }
            catch (JsonException)
            {
                id = new JObject();
            }
            var guid = id.Value<string>("GUID") ?? "";
            if (!c.State.AuthGuids.Remove(guid))
                return Failed(c.T("Данные для подписи устарели, повторите вход.", "The data to sign is out of date; sign in again."));
            var signer = Verify(id.Value<string>("SIGN"), Encoding.UTF8.GetBytes(guid));
            if (signer == null)
                return Failed(c.T("Подпись не прошла проверку.", "The signature does not verify."));
            var user = c.State.Data.Users.FirstOrDefault(u => !string.IsNullOrEmpty(u.Certificate)
                && Convert.FromBase64String(u.Certificate).AsSpan().SequenceEqual(signer.RawData));
            if (user == null)
                return Failed(c.T("Сертификат подписи не принадлежит ни одному пользователю.", "The signing certificate belongs to no user."));
            var session = c.State.NewSession(user);
            return new Dictionary<string, object>
            {
                { "Success", true },
                { "Id", user.Id },
                { "UserName", user.Name },
                { "LOGIN", user.Login },
                { "Ticket", session.Ticket },
                { "FailReason", "" },
                { "NeedChangePassword", false },
                { "TempPasswordRequired", false },
            };
        }

        private static object Failed(string reason) => new Dictionary<string, object>
        {
            { "Success", false },
            { "FailReason", reason },
            { "NeedChangePassword", false },
            { "TempPasswordRequired", false },
        };

        /// <summary>
        /// A detached CMS signature (base64) of the data with the user's Mobile ID key and certificate.
        /// </summary>
        public static string SignByMobileId(User user, byte[] data)
        {
            using var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(user.Certificate));
            var key = Convert.FromBase64String(user.MobileIdKey);
            using var withKey = certificate.GetKeyAlgorithm() == "1.2.840.10045.2.1"
                ? withEcdsa(certificate, key)
                : withRsa(certificate, key);
            var cms = new SignedCms(new ContentInfo(data), true);
            var signer = new CmsSigner(withKey);
            signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.Now));
            cms.ComputeSignature(signer);
            return Convert.ToBase64String(cms.Encode());
        }

        private static X509Certificate2 withEcdsa(X509Certificate2 certificate, byte[] pkcs8)
        {
            using var key = ECDsa.Create();
            key.ImportPkcs8PrivateKey(pkcs8, out _);
            return certificate.CopyWithPrivateKey(key);
        }

        private static X509Certificate2 withRsa(X509Certificate2 certificate, byte[] pkcs8)
        {
            using var key = RSA.Create();
            key.ImportPkcs8PrivateKey(pkcs8, out _);
            return certificate.CopyWithPrivateKey(key);
        }

        public static Dictionary<string, object> SignatureRow(CallContext c, SignatureEntry s)
        {
            var p = s.Params ?? new JObject();
            string text(string key) => p.Value<string>(key) ?? "";
            var row = new Dictionary<string, object>
            {
                { "ID", s.Id },
                { "SIGNATURE", s.Sign },
                { "COMM", s.Comment ?? "" },
                { "USERADD", c.State.UserName(s.UserId) },
                { "DATEADD", s.DateAdd },
                { "CheckSignatureOperatively", true },
                { "FIO", text("FIO") },
                { "EMAIL", text("EMAIL") },
                { "POST", text("POST") },
                { "ORGANIZATION", text("ORGANIZATION") },
                { "CITY", text("CITY") },
                { "ORGANIZATIONSTATECODE", text("ORGANIZATIONSTATECODE") },
                { "USERSTATECODE", text("USERSTATECODE") },
                { "KEYCENTER", text("KEYCENTER") },
                { "KEYNUMBER", text("KEYNUMBER") },
                { "VERIFICATION", text("VERIFICATION") },
                { "VERIFICATIONDATE", s.VerificationDate?.ToString("dd.MM.yyyy HH:mm") ?? "" },
            };
            var signDate = p["SIGNDATE"];
            if (signDate != null && signDate.Type == JTokenType.Date && signDate.Value<DateTime>() > DateTime.MinValue)
                row["SIGNDATE"] = signDate.Value<DateTime>();
            return row;
        }

        /// <summary>
        /// The text of a resolution (a task of a document) that DESKTOP.DOCUMENT.SIGNTASKS gives to sign.
        /// </summary>
        public static string ResolutionText(CallContext c, TaskItem task, Doc doc)
        {
            return string.Join("\n",
                c.T("Резолюция № ", "Resolution No. ") + task.Id,
                c.T("Документ: ", "Document: ") + (doc?.Caption ?? ""),
                c.T("Автор: ", "Author: ") + c.State.UserName(task.DeclarerId),
                c.T("Исполнитель: ", "Performer: ") + c.State.UserName(task.PerformerId),
                c.T("Поручение: ", "Task: ") + task.Name,
                task.Descript ?? "",
                c.T("Срок: ", "Due: ") + (task.DatePlan > DateTime.MinValue ? task.DatePlan.ToString("dd.MM.yyyy") : "-"),
                "");
        }
    }

    public static partial class Methods
    {
        private static void AddSigning()
        {
            // {versionCas, versionCert} (the client's) -> {FileCas, FileCert, VersionCas, VersionCert}; the files
            // only when a version differs (no files: the client keeps the list it has).
            Add("GETCASANDCERTIFICATEFILES", false, c =>
            {
                var certification = c.State.Data.Certification ?? new Certification();
                var reply = new Dictionary<string, object>
                {
                    { "VersionCas", certification.VersionCas },
                    { "VersionCert", certification.VersionCert },
                };
                if (c.Str("versionCas") == certification.VersionCas && c.Str("versionCert") == certification.VersionCert)
                    return reply;
                var cas = "CAs." + certification.VersionCas + ".json";
                var certs = "CACertificates." + certification.VersionCert + ".p7b";
                File.WriteAllText(Path.Combine(c.State.UploadFolder, cas), certification.Cas.ToString(Formatting.Indented));
                var bundle = new X509Certificate2Collection();
                foreach (var der in certification.CaCertificates)
                    bundle.Add(X509CertificateLoader.LoadCertificate(Convert.FromBase64String(der)));
                File.WriteAllBytes(Path.Combine(c.State.UploadFolder, certs), bundle.Export(X509ContentType.Pkcs7));
                reply["FileCas"] = cas;
                reply["FileCert"] = certs;
                return reply;
            });

            // {ID} (attachment) -> {ID, FILETYPE, FILENAME, NEEDSIGN, PDF}: the file to download and sign.
            Add("BEFORESIGNATTACHMENT", false, c =>
            {
                var a = Signing.FindAttachment(c.State, c.Int("ID")).Attachment
                    ?? throw new ServerError(c.T("Вложение не найдено.", "No such attachment."));
                return new Dictionary<string, object>
                {
                    { "ID", a.Id },
                    { "FILETYPE", Path.GetExtension(a.FileName ?? "").TrimStart('.').ToLowerInvariant() },
                    { "FILENAME", a.TempName },
                    { "NEEDSIGN", true },
                    { "PDF", a.Pdf },
                };
            });

            // {ID, SIGN, PARAMS} -> true when the signature verifies over the attachment's file (it is kept).
            Add("SIGNATTACHMENT", false, c =>
            {
                var a = Signing.FindAttachment(c.State, c.Int("ID")).Attachment;
                if (a == null || Signing.Verify(c.Str("SIGN"), Signing.FileOf(c, a)) == null)
                    return false;
                c.State.Data.Signatures.Add(new SignatureEntry
                {
                    Id = c.State.Data.Signatures.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1,
                    AttachmentId = a.Id,
                    Sign = c.Str("SIGN"),
                    UserId = c.User.Id,
                    DateAdd = DateTime.Now,
                    Params = c.Get("PARAMS") as JObject ?? new JObject(),
                });
                a.IsSign = true;
                return true;
            });

            // {ID} (attachment) -> [Signature]
            Add("GETATTACHMENTSIGNATURES", false, c => c.State.Data.Signatures
                .Where(s => s.AttachmentId == c.Int("ID"))
                .Select(s => Signing.SignatureRow(c, s))
                .ToList());

            // {ID (signature), PARAMS} -> true: the app's check of the signature (VERIFICATION "+" or "-").
            Add("UPDATEATTACHMENTSIGNATURE", false, c =>
            {
                var signature = c.State.Data.Signatures.FirstOrDefault(s => s.Id == c.Int("ID"))
                    ?? throw new ServerError(c.T("Подпись не найдена.", "No such signature."));
                signature.Params = c.Get("PARAMS") as JObject ?? new JObject();
                signature.VerificationDate = DateTime.Now;
                return true;
            });

            // {ID} (a task of a document) -> {ID, FILETYPE, FILENAME, SignDocumentTasksResult}: the resolution as a
            // new attachment of the document (a text file) to sign; ERRORMESSAGE when there is nothing to sign.
            Add("DESKTOP.DOCUMENT.SIGNTASKS", false, c =>
            {
                var task = c.State.Data.Tasks.FirstOrDefault(t => t.Id == c.Int("ID"));
                var doc = task == null ? null : c.State.FindDoc(task.Arso, task.KeyValue, task.KidCopy);
                if (task == null)
                    return new Dictionary<string, object> { { "ERRORMESSAGE", c.T("Задание не найдено.", "No such task.") } };
                var attachments = doc?.Attachments ?? task.Attachments;
                var fileName = c.T("Резолюция ", "Resolution ") + task.Id + ".txt";
                string stored;
                using (var text = new MemoryStream(Encoding.UTF8.GetBytes(Signing.ResolutionText(c, task, doc))))
                    stored = c.State.StoreUpload(fileName, text);
                var a = new Attachment
                {
                    Id = c.State.Data.Documents.SelectMany(d => d.Attachments).Concat(c.State.Data.Tasks.SelectMany(t => t.Attachments))
                        .Select(x => x.Id).DefaultIfEmpty(0).Max() + 1,
                    Ndor = attachments.Select(x => x.Ndor).DefaultIfEmpty(0).Max() + 1,
                    FileName = fileName,
                    TempName = stored,
                    UserId = c.User.Id,
                    DateAdd = DateTime.Now,
                };
                attachments.Add(a);
                return new Dictionary<string, object>
                {
                    { "ID", a.Id },
                    { "FILETYPE", "txt" },
                    { "FILENAME", a.TempName },
                    { "SignDocumentTasksResult", new Dictionary<string, object> { { "TASKID", task.Id }, { "ATTACHMENTID", a.Id } } },
                };
            });

            // {DOCUMENTSIGNRESULT, SIGN} -> true when the resolution's attachment holds that signature.
            Add("DESKTOP.DOCUMENT.AFTERSIGNTASK", false, c =>
            {
                var result = c.Get("DOCUMENTSIGNRESULT") as JObject ?? new JObject();
                var attachmentId = result.Value<long?>("ATTACHMENTID") ?? 0;
                return c.State.Data.Signatures.Any(s => s.AttachmentId == attachmentId && s.Sign == c.Str("SIGN") && s.UserId == c.User.Id);
            });

            // {} -> {GUID}: a GUID to sign for a sign-in.
            Add("GETAUTHGUID", true, c =>
            {
                var guid = Guid.NewGuid().ToString();
                c.State.AuthGuids.Add(guid);
                return new Dictionary<string, object> { { "GUID", guid } };
            });

            // {PhoneNumber, Operator, Guid} -> {Success, Sign, ErrorMessage}: the operator has the phone's SIM key
            // sign the GUID (here at once, with the user's Mobile ID key in the data).
            Add("MOBILEID", true, c =>
            {
                var phone = new string(c.Str("PhoneNumber").Where(char.IsDigit).ToArray());
                var user = c.State.Data.Users.FirstOrDefault(u => new string((u.Phone ?? "").Where(char.IsDigit).ToArray()) == phone);
                if (!c.State.AuthGuids.Contains(c.Str("Guid")))
                    return new Dictionary<string, object> { { "Success", false }, { "ErrorMessage", c.T("Данные для подписи устарели.", "The data to sign is out of date.") } };
                if (phone.Length == 0 || user == null || string.IsNullOrEmpty(user.MobileIdKey) || string.IsNullOrEmpty(user.Certificate))
                    return new Dictionary<string, object> { { "Success", false }, { "ErrorMessage", c.T("Для этого номера Mobile ID не подключён.", "Mobile ID is not set up for this number.") } };
                return new Dictionary<string, object> { { "Success", true }, { "Sign", Signing.SignByMobileId(user, Encoding.UTF8.GetBytes(c.Str("Guid"))) } };
            });

            // Type 5 (Constants.AltLoginTypes.SignCertificateLogin) is the sign-in by a signature; the other types
            // go to the handler registered before, if any.
            var other = all.TryGetValue("LOGINALTERNATIVE", out var registered) ? registered.Handler : null;
            Add("LOGINALTERNATIVE", true, c => c.Int("type") == 5 ? Signing.LoginBySignature(c)
                : other != null ? other(c) : throw new ServerError(c.T("Способ входа не поддерживается.", "This way of signing in is not supported.")));

            // {table, keyValue, fileName, attachmentFileName (the upload's name), type} -> true
            Add("ADDATTACHMENT", false, c =>
            {
                if (c.State.FindFile(c.Str("attachmentFileName")) == null)
                    return false;
                c.State.ObjectAttachments.Add(new ObjectAttachment
                {
                    Table = c.Str("table"),
                    KeyValue = c.Str("keyValue"),
                    FileName = c.Str("fileName"),
                    StoredName = c.Str("attachmentFileName"),
                    Type = c.Str("type"),
                    UserId = c.User.Id,
                    DateAdd = DateTime.Now,
                });
                return true;
            });
        }
    }
}
