// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// The document view: DOCMANAGER.GETTASKINFO, DOCMANAGER.GETDOCINFO, DESKTOP.DOCUMENT.GETDETAILFILE;
// attachments (DESKTOP.TASK.GETATTACHMENT, WFA1ORIG, DESKTOP.TASK.ADDATTACHMENT, DESKTOP.DOCUMENT.ADDATTACHMENT,
// DESKTOP.TASK.DELETEATTACH, DESKTOP.DOCUMENT.DELETEATTACH) and comments (DESKTOP.TASK.ADDCOMMENT,
// DESKTOP.DOCUMENT.ADDCOMMENT). A task of a document shows and changes the document's attachments and
// comments; an independent task (no keys) has its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WebService
{
    public static partial class Methods
    {
        private static void AddDocumentView()
        {
            // {ID} -> the task's row with its document's details; the task is read by me from now on.
            Add("DOCMANAGER.GETTASKINFO", false, c =>
            {
                var task = DocumentView.FindTask(c);
                var details = DocumentView.Details(c, Rows.TaskRow(c, task), task, DocumentView.DocOf(c, task));
                DocumentView.MarkRead(c, task.ReadBy);
                return details;
            });

            // {ARSO, KEYVALUE, KIDCOPY} -> the document's row (ID 0) with its details; read by me from now on.
            Add("DOCMANAGER.GETDOCINFO", false, c =>
            {
                var doc = DocumentView.FindDoc(c);
                var details = DocumentView.Details(c, Rows.DocRow(c, doc), null, doc);
                DocumentView.MarkRead(c, doc.ReadBy);
                return details;
            });

            // {ARSO, KEYVALUE, KIDCOPY} -> the stored name of the document's additional-info file, "" for none.
            Add("DESKTOP.DOCUMENT.GETDETAILFILE", false, c => DocumentView.FindDoc(c).DetailFile ?? "");

            // {ID, NDOR} / {ARSO, KEYVALUE, NDOR} -> {ID, FILENAME (stored name), FILETYPE, PDF}
            Add("DESKTOP.TASK.GETATTACHMENT", false, c => DocumentView.AttachmentFile(c, DocumentView.Attachments(c, DocumentView.FindTask(c))));
            Add("WFA1ORIG", false, c => DocumentView.AttachmentFile(c, DocumentView.FindDoc(c).Attachments));

            // {ID, FILENAME, TEMPFILENAME} / {ARSO, KEYVALUE, FILENAME, TEMPFILENAME} -> true: the upload
            // (addfile.ashx) TEMPFILENAME becomes my attachment FILENAME.
            Add("DESKTOP.TASK.ADDATTACHMENT", false, c => DocumentView.AddAttachment(c, DocumentView.Attachments(c, DocumentView.FindTask(c))));
            Add("DESKTOP.DOCUMENT.ADDATTACHMENT", false, c => DocumentView.AddAttachment(c, DocumentView.FindDoc(c).Attachments));

            // {ID, NDOR} / {ARSO, KEYVALUE, NDOR} -> true: only the user who added an attachment deletes it.
            Add("DESKTOP.TASK.DELETEATTACH", false, c => DocumentView.DeleteAttachment(c, DocumentView.Attachments(c, DocumentView.FindTask(c))));
            Add("DESKTOP.DOCUMENT.DELETEATTACH", false, c => DocumentView.DeleteAttachment(c, DocumentView.FindDoc(c).Attachments));

            // {ID, TEXT} / {ARSO, KEYVALUE, KIDCOPY, TEXT} -> true: my comment, now, in the discussion.
            Add("DESKTOP.TASK.ADDCOMMENT", false, c => DocumentView.AddComment(c, DocumentView.Comments(c, DocumentView.FindTask(c))));
            Add("DESKTOP.DOCUMENT.ADDCOMMENT", false, c => DocumentView.AddComment(c, DocumentView.FindDoc(c).Comments));
        }
    }

    public static class DocumentView
    {
        public static TaskItem FindTask(CallContext c) => c.State.Data.Tasks.FirstOrDefault(t => t.Id == c.Int("ID"))
            ?? throw new ServerError(c.T("Задача " + c.Int("ID") + " не найдена.", "Task " + c.Int("ID") + " not found."));

        public static Doc FindDoc(CallContext c) => c.State.FindDoc(c.Str("ARSO"), c.Str("KEYVALUE"), c.Str("KIDCOPY"))
            ?? throw new ServerError(c.T("Документ не найден.", "Document not found."));

        /// <summary>The task's document; null for an independent task.</summary>
        public static Doc DocOf(CallContext c, TaskItem task) => task.IsIndependent ? null : c.State.FindDoc(task.Arso, task.KeyValue, task.KidCopy);

        public static List<Attachment> Attachments(CallContext c, TaskItem task) => DocOf(c, task)?.Attachments ?? task.Attachments;

        public static List<Comment> Comments(CallContext c, TaskItem task) => DocOf(c, task)?.Comments ?? task.Comments;

        public static void MarkRead(CallContext c, List<string> readBy)
        {
            if (!readBy.Contains(c.User.Id, StringComparer.OrdinalIgnoreCase))
                readBy.Add(c.User.Id);
        }

        /// <summary>
        /// The row plus DOC_RESPONSIBLETEXT, REL_*, ORIGINALS, TASKS and COMMENTS. TASKS are the tasks I gave:
        /// on the document (but the opened one), or the subtasks of an independent task.
        /// </summary>
        public static Dictionary<string, object> Details(CallContext c, Dictionary<string, object> row, TaskItem task, Doc doc)
        {
            var me = c.User.Id;
            row["DOC_RESPONSIBLETEXT"] = doc?.ResponsibleText ?? "";
            row["REL_ARSO"] = doc?.RelArso ?? "";
            row["REL_KEYVALUE"] = doc?.RelKeyValue ?? "";
            row["REL_KIDCOPY"] = doc?.RelKidCopy ?? "";
            row["REL_TYPE"] = doc?.RelType ?? "";
            row["REL_NAME"] = doc?.RelName ?? "";
            row["ORIGINALS"] = (doc?.Attachments ?? task.Attachments).Select(a => new Dictionary<string, object>
            {
                { "ID", a.Id },
                { "NDOR", a.Ndor },
                { "FILENAME", a.FileName ?? "" },
                { "TEMPFILENAME", a.TempName ?? "" },
                { "USER", c.State.UserName(a.UserId) },
                { "DATEADD", a.DateAdd },
                { "ISMY", Rows.Same(a.UserId, me) },
                { "FILETYPE", FileType(a) },
                { "ISSIGN", a.IsSign },
                { "ISRELATED", false },
            }).ToList();
            var given = doc != null
                ? c.State.Data.Tasks.Where(t => t != task && t.Arso == doc.Arso && t.KeyValue == doc.KeyValue && (t.KidCopy ?? "") == (doc.KidCopy ?? "") && Rows.Same(t.DeclarerId, me))
                : c.State.Data.Tasks.Where(t => t.ParentTaskId == task.Id && Rows.Same(t.DeclarerId, me));
            row["TASKS"] = given.OrderBy(t => t.DateAdd).Select(t => Rows.TaskRow(c, t)).ToList();
            row["COMMENTS"] = (doc?.Comments ?? task.Comments).OrderBy(x => x.Date).Select(x => new Dictionary<string, object>
            {
                { "USER", c.State.UserName(x.UserId) },
                { "USERID", x.UserId ?? "" },
                { "DATE", x.Date },
                { "TEXT", x.Text ?? "" },
                { "ISAGREE", x.IsAgree ?? "" },
            }).ToList();
            return row;
        }

        /// <summary>The extension of the shown name, without the dot ("pdf").</summary>
        private static string FileType(Attachment a) => Path.GetExtension(a.FileName ?? "").TrimStart('.').ToLowerInvariant();

        private static Attachment FindAttachment(CallContext c, List<Attachment> attachments) =>
            attachments.FirstOrDefault(a => a.Ndor == c.Int("NDOR"))
            ?? throw new ServerError(c.T("Вложение " + c.Int("NDOR") + " не найдено.", "Attachment " + c.Int("NDOR") + " not found."));

        public static object AttachmentFile(CallContext c, List<Attachment> attachments)
        {
            var a = FindAttachment(c, attachments);
            return new Dictionary<string, object>
            {
                { "ID", a.Id },
                { "FILENAME", a.TempName ?? "" },
                { "FILETYPE", FileType(a) },
                { "PDF", a.Pdf },
            };
        }

        public static object AddAttachment(CallContext c, List<Attachment> attachments)
        {
            var tempName = c.Str("TEMPFILENAME");
            var fileName = c.Str("FILENAME").Trim();
            if (tempName.Length == 0 || c.State.FindFile(tempName) == null)
                throw new ServerError(c.T("Файл не загружен: ", "No such upload: ") + tempName);
            var all = c.State.Data.Documents.SelectMany(d => d.Attachments).Concat(c.State.Data.Tasks.SelectMany(t => t.Attachments));
            attachments.Add(new Attachment
            {
                Id = all.Select(a => a.Id).DefaultIfEmpty(0).Max() + 1,
                Ndor = attachments.Select(a => a.Ndor).DefaultIfEmpty(0).Max() + 1,
                FileName = fileName.Length > 0 ? fileName : tempName,
                TempName = Path.GetFileName(tempName),
                UserId = c.User.Id,
                DateAdd = DateTime.Now,
            });
            return "true";
        }

        public static object DeleteAttachment(CallContext c, List<Attachment> attachments)
        {
            var a = FindAttachment(c, attachments);
            if (!Rows.Same(a.UserId, c.User.Id))
                throw new ServerError(c.T("Удалить вложение может только тот, кто его добавил.", "Only the user who added the attachment may delete it."));
            attachments.Remove(a);
            return "true";
        }

        public static object AddComment(CallContext c, List<Comment> comments)
        {
            var text = c.Str("TEXT");
            if (text.Trim().Length == 0)
                throw new ServerError(c.T("Пустой комментарий.", "The comment is empty."));
            comments.Add(new Comment { UserId = c.User.Id, Date = DateTime.Now, Text = text, IsAgree = "" });
            return "true";
        }
    }
}
