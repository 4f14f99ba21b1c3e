// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// The server's state: seeded from data.json (see README), kept in memory, changed by the calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace WebService
{
    public class ServerData
    {
        public Dictionary<string, bool> Properties { get; set; } = new Dictionary<string, bool>();
        public PasswordRecovery PasswordRecovery { get; set; } = new PasswordRecovery();
        public InitSettings Init { get; set; } = new InitSettings();
        public List<User> Users { get; set; } = new List<User>();
        public List<Folder> Folders { get; set; } = new List<Folder>();
        public List<Doc> Documents { get; set; } = new List<Doc>();
        public List<TaskItem> Tasks { get; set; } = new List<TaskItem>();
        public List<Delegation> Delegations { get; set; } = new List<Delegation>();
        /// <summary>The CA list and CA certificates GETCASANDCERTIFICATEFILES serves (Handlers/Signing.cs).</summary>
        public Certification Certification { get; set; } = new Certification();
        /// <summary>The signatures of attachments (SIGNATTACHMENT).</summary>
        public List<SignatureEntry> Signatures { get; set; } = new List<SignatureEntry>();
    }

    public class PasswordRecovery
    {
        public bool Allowed { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// INIT rules. A null list allows every value; otherwise the sent value must be in it (an empty
    /// object, var, is always allowed: the app runs at any).
    /// </summary>
    public class InitSettings
    {
        public List<string> Modules { get; set; }
        public List<string> Objects { get; set; }
        public List<AppVersion> Versions { get; set; } = new List<AppVersion>();
    }

    /// <summary>
    /// The newest version of an app (by appid and, if given, ostype). A client older than MinVersion
    /// must update (NewVersionForced); one older than Version may (NewVersionExists).
    /// </summary>
    public class AppVersion
    {
        public string AppId { get; set; }
        public string OsType { get; set; }
        public string Version { get; set; }
        public string MinVersion { get; set; }
        public string Url { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Photo { get; set; }
        public bool NeedChangePassword { get; set; }
        /// <summary>"sms" or "email": a password sign-in also asks for a temporary password sent there.</summary>
        public string TempPasswordBy { get; set; }
        /// <summary>Ids of the users whose tasks this user executes as their helper (HELPEREXEC).</summary>
        public List<string> HelperOf { get; set; } = new List<string>();
        /// <summary>The user's signing certificate (base64 DER): sign-in by a signature (LOGINALTERNATIVE type 5).</summary>
        public string Certificate { get; set; }
        /// <summary>The private key (base64 PKCS#8) of the user's Mobile ID, for the certificate above (MOBILEID).</summary>
        public string MobileIdKey { get; set; }
    }

    /// <summary>
    /// A folder of the menu. Kind says which rows of the signed-in user it holds: "performer" (tasks
    /// given to me), "approval" (workflow tasks, ISGENERATE, given to me), "control" (tasks I gave to
    /// others), "participant" (tasks where I am a co-performer or observer), "author" (documents I
    /// registered, listed by their keys).
    /// </summary>
    public class Folder
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Kind { get; set; }
    }

    public class Doc
    {
        public string Arso { get; set; }
        public string KeyValue { get; set; }
        public string KidCopy { get; set; } = "";
        public string Type { get; set; } = "";
        public string Caption { get; set; } = "";
        public string Org { get; set; } = "";
        public string Text { get; set; } = "";
        public string TextHtml { get; set; } = "";
        public DateTime PlanDate { get; set; }
        public DateTime DateAdd { get; set; }
        public int Priority { get; set; }
        public string AuthorId { get; set; }
        /// <summary>"" active, "+" done, "-" rejected.</summary>
        public string Status { get; set; } = "";
        public string ResponsibleText { get; set; } = "";
        public string RelArso { get; set; } = "";
        public string RelKeyValue { get; set; } = "";
        public string RelKidCopy { get; set; } = "";
        public string RelType { get; set; } = "";
        public string RelName { get; set; } = "";
        /// <summary>Stored name of the additional-info file (DESKTOP.DOCUMENT.GETDETAILFILE), "" when none.</summary>
        public string DetailFile { get; set; } = "";
        public List<string> ReadBy { get; set; } = new List<string>();
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
        public List<Comment> Comments { get; set; } = new List<Comment>();
        /// <summary>The approval route (WFA_MOVE); null when the document has none.</summary>
        public Workflow Workflow { get; set; }
    }

    /// <summary>
    /// Steps of an approval route. Step is the index of the current one; each step gives one
    /// ISGENERATE task to its performer.
    /// </summary>
    public class Workflow
    {
        public int Step { get; set; }
        public List<WorkflowStep> Steps { get; set; } = new List<WorkflowStep>();
    }

    public class WorkflowStep
    {
        public string Name { get; set; }
        public string PerformerId { get; set; }
        /// <summary>Sign type of the step's task: "", "DLPSIGNDOC" or "DLPSIGNRES".</summary>
        public string Type { get; set; } = "";
        /// <summary>A yes/no question the server asks before moving on (PARAMS.DIALOG "YESNO"); null for none.</summary>
        public string Question { get; set; }
    }

    public class TaskItem
    {
        public int Id { get; set; }
        /// <summary>The document's keys; both empty for an independent task.</summary>
        public string Arso { get; set; } = "";
        public string KeyValue { get; set; } = "";
        public string KidCopy { get; set; } = "";
        public string Name { get; set; } = "";
        public string Descript { get; set; } = "";
        public string HtmlDescript { get; set; } = "";
        public string DeclarerId { get; set; }
        public string PerformerId { get; set; }
        public DateTime DatePlan { get; set; }
        public DateTime DateAdd { get; set; }
        /// <summary>"" or "*" active, "+" done, "-" rejected.</summary>
        public string Status { get; set; } = "";
        public string Type { get; set; } = "";
        public bool IsGenerate { get; set; }
        public bool NeedApprov { get; set; }
        public bool NeedComm { get; set; }
        public bool IsAgree { get; set; }
        public bool UseAgreeWithComment { get; set; }
        public bool IsResponsible { get; set; }
        public int Priority { get; set; }
        public int ParentTaskId { get; set; }
        public string SourceGuid { get; set; } = "";
        public List<Participant> Participants { get; set; } = new List<Participant>();
        public List<string> ReadBy { get; set; } = new List<string>();
        /// <summary>Used for independent tasks; a document's task shows the document's.</summary>
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
        public List<Comment> Comments { get; set; } = new List<Comment>();

        public bool IsIndependent => string.IsNullOrEmpty(Arso) && string.IsNullOrEmpty(KeyValue);
    }

    public class Participant
    {
        public string UserId { get; set; }
        /// <summary>"COEXECUTOR" or "OBSERVER".</summary>
        public string Role { get; set; }
    }

    public class Attachment
    {
        /// <summary>Unique over the server (signatures refer to it).</summary>
        public long Id { get; set; }
        public int Ndor { get; set; }
        public string FileName { get; set; }
        /// <summary>Stored name, served by getfile.ashx.</summary>
        public string TempName { get; set; }
        public string UserId { get; set; }
        public DateTime DateAdd { get; set; }
        /// <summary>A PDF rendition is stored beside it under the same name with .pdf.</summary>
        public bool Pdf { get; set; }
        public bool IsSign { get; set; }
    }

    public class Comment
    {
        public string UserId { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
        /// <summary>"+", "-" or "".</summary>
        public string IsAgree { get; set; } = "";
    }

    /// <summary>
    /// FromId gave their rights to ToId for the days DateFrom to DateTo (ADDDELEGATEUSER).
    /// </summary>
    public class Delegation
    {
        public string FromId { get; set; }
        public string ToId { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }

    public class Session
    {
        public string Ticket { get; set; }
        public string UserId { get; set; }
        /// <summary>The user whose rights the session uses (DELEGATEFROMUSER); null: its own.</summary>
        public string ActAsUserId { get; set; }
        public DateTime Started { get; set; }
    }

    public class CrashReportEntry
    {
        public DateTime Received { get; set; }
        public string Report { get; set; }
    }

    /// <summary>
    /// Everything the server knows. Calls run one at a time under Lock.
    /// </summary>
    public partial class ServerState
    {
        public readonly object Lock = new object();
        public string DataFile { get; }
        public ServerData Data { get; }
        public string FilesFolder { get; }
        public string UploadFolder { get; }
        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();
        public List<CrashReportEntry> CrashReports { get; } = new List<CrashReportEntry>();
        /// <summary>GUIDs given to sign for a sign-in (GETAUTHGUID), each usable once.</summary>
        public HashSet<string> AuthGuids { get; } = new HashSet<string>();
        /// <summary>Files attached to other objects than documents and tasks (ADDATTACHMENT, e.g. the app's log).</summary>
        public List<ObjectAttachment> ObjectAttachments { get; } = new List<ObjectAttachment>();

        public ServerState(string dataFile)
        {
            DataFile = dataFile = Path.GetFullPath(dataFile);
            Data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(dataFile)) ?? new ServerData();
            FilesFolder = Path.Combine(Path.GetDirectoryName(dataFile), "files");
            UploadFolder = Path.Combine(Path.GetTempPath(), "webservice-stub-uploads-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(UploadFolder);
        }

        public User FindUserById(string id) =>
            id == null ? null : Data.Users.FirstOrDefault(u => string.Equals(u.Id, id, StringComparison.OrdinalIgnoreCase));

        public User FindUserByLogin(string login) =>
            login == null ? null : Data.Users.FirstOrDefault(u => string.Equals(u.Login, login.Trim(), StringComparison.OrdinalIgnoreCase));

        public string UserName(string id) => FindUserById(id)?.Name ?? "";

        public Doc FindDoc(string arso, string keyValue, string kidCopy) =>
            Data.Documents.FirstOrDefault(d => d.Arso == arso && d.KeyValue == keyValue && (string.IsNullOrEmpty(kidCopy) || (d.KidCopy ?? "") == kidCopy));

        public Session NewSession(User user)
        {
            var session = new Session { Ticket = Guid.NewGuid().ToString("N"), UserId = user.Id, Started = DateTime.Now };
            Sessions[session.Ticket] = session;
            return session;
        }

        /// <summary>
        /// A stored file: an upload first, then the files folder. Null when there is none.
        /// </summary>
        public string FindFile(string name)
        {
            name = Path.GetFileName(name ?? "");
            if (name.Length == 0)
                return null;
            foreach (var folder in new[] { UploadFolder, FilesFolder })
            {
                var path = Path.Combine(folder, name);
                if (File.Exists(path))
                    return path;
            }
            return null;
        }

        /// <summary>
        /// Uploads last as long as the server: removed when it stops.
        /// </summary>
        public void DeleteUploads()
        {
            try
            {
                Directory.Delete(UploadFolder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Keeps an uploaded file under a new unique name (its extension kept) and returns that name.
        /// </summary>
        public string StoreUpload(string originalName, Stream content)
        {
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(Path.GetFileName(originalName ?? ""));
            using (var file = File.Create(Path.Combine(UploadFolder, name)))
            {
                content.CopyTo(file);
            }
            return name;
        }
    }
}
