// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// Folders and document lists: DESKTOP.GETTASKSFOLDERS, DOCMANAGER.GETTASKS, DESKTOP.GETSEARCHDOCUMENTS;
// the row builders (the document rows' fields) for later document calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebService
{
    public static partial class Methods
    {
        private static void AddDocuments()
        {
            // {STATUS, INCONTROL, HELPEREXEC, DATEFROM?, DATETO?} -> [{NAME, CODE, COUNT}]
            Add("DESKTOP.GETTASKSFOLDERS", false, c => c.State.Data.Folders
                .Select(f => new Dictionary<string, object>
                {
                    { "NAME", f.Name },
                    { "CODE", f.Code },
                    { "COUNT", Rows.List(c, f.Code).Count },
                })
                .ToList());

            // {STATUS, INCONTROL, FOLDER, HELPEREXEC, COUNT?, DATEFROM?, DATETO?} -> [row]
            Add("DOCMANAGER.GETTASKS", false, c =>
            {
                var rows = Rows.List(c, c.Str("FOLDER"));
                var count = c.Int("COUNT");
                return count > 0 ? rows.Take(count).ToList() : rows;
            });

            // {SEARCHTEXT} -> [row]: my rows of every folder, active or done, one a document (the
            // newest; an independent task is its own), whose caption, type, organisation, text or task
            // name or text holds SEARCHTEXT (any case).
            Add("DESKTOP.GETSEARCHDOCUMENTS", false, c =>
            {
                var text = c.Str("SEARCHTEXT").Trim();
                var seen = new HashSet<string>();
                return Rows.List(c, "", new[] { "", "*", "+", "-" })
                    .Where(r => seen.Add((string)r["ARSO"] + r["KEYVALUE"] == "" ? "task " + r["ID"] : r["ARSO"] + "|" + r["KEYVALUE"] + "|" + r["KIDCOPY"]))
                    .Where(r => new[] { "DOC_CAPTION", "DOC_TYPE", "DOC_ORG", "DOC_TEXT", "NAME", "DESCRIPT" }
                        .Any(k => ((string)r[k]).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                    .ToList();
            });

            AddDocumentView();
        }
    }

    /// <summary>
    /// The rows the signed-in user sees, newest first, as the list calls send them.
    /// </summary>
    public static class Rows
    {
        /// <summary>
        /// The rows of a folder ("" = every folder) that pass the call's filter: STATUS (codes split at
        /// ","; ",*" = active "" and "*", "+,-" = done and rejected), INCONTROL (&gt; 0: only tasks I
        /// gave), HELPEREXEC (also the tasks of the users I am the helper of), DATEFROM and DATETO
        /// (inclusive days, on the date the task or document was added). Given statuses replace STATUS.
        /// </summary>
        public static List<Dictionary<string, object>> List(CallContext c, string folderCode, IEnumerable<string> statusCodes = null)
        {
            var me = c.User.Id;
            var performers = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { me };
            if (c.Bool("HELPEREXEC"))
                performers.UnionWith(c.User.HelperOf ?? new List<string>());
            var kinds = c.State.Data.Folders
                .Where(f => string.IsNullOrEmpty(folderCode) || f.Code == folderCode)
                .Select(f => (f.Kind ?? "").ToLowerInvariant())
                .ToList();
            var statuses = new HashSet<string>(statusCodes ?? c.Str("STATUS", ",*").Split(',').Select(s => s.Trim()));
            var from = c.Date("DATEFROM")?.Date ?? DateTime.MinValue;
            var to = c.Date("DATETO")?.Date.AddDays(1) ?? DateTime.MaxValue;
            var inControl = c.Int("INCONTROL") > 0;

            var tasks = c.State.Data.Tasks.Where(t =>
                statuses.Contains(t.Status ?? "") && t.DateAdd >= from && t.DateAdd < to &&
                (!inControl || Same(t.DeclarerId, me)) &&
                kinds.Any(k => TaskInKind(t, k, me, performers)));
            var docs = kinds.Contains("author") && !inControl
                ? c.State.Data.Documents.Where(d => Same(d.AuthorId, me) && statuses.Contains(d.Status ?? "") && d.DateAdd >= from && d.DateAdd < to)
                : Enumerable.Empty<Doc>();

            return tasks.Select(t => (t.DateAdd, Row: TaskRow(c, t)))
                .Concat(docs.Select(d => (d.DateAdd, Row: DocRow(c, d))))
                .OrderByDescending(x => x.DateAdd)
                .Select(x => x.Row)
                .ToList();
        }

        private static bool TaskInKind(TaskItem t, string kind, string me, HashSet<string> performers)
        {
            switch (kind)
            {
                case "performer":
                    return performers.Contains(t.PerformerId ?? "") && !t.IsGenerate;
                case "approval":
                    return performers.Contains(t.PerformerId ?? "") && t.IsGenerate;
                case "control":
                    return Same(t.DeclarerId, me) && !Same(t.PerformerId, me);
                case "participant":
                    return t.Participants.Any(p => Same(p.UserId, me));
                default:
                    return false;
            }
        }

        public static bool Same(string a, string b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A task as a row: its own fields, then its document's DOC_* (an independent task fills them
        /// from its own).
        /// </summary>
        public static Dictionary<string, object> TaskRow(CallContext c, TaskItem t)
        {
            var me = c.User.Id;
            var state = c.State;
            var doc = t.IsIndependent ? null : state.FindDoc(t.Arso, t.KeyValue, t.KidCopy);
            var children = state.Data.Tasks.Where(x => x.ParentTaskId == t.Id && t.Id > 0).ToList();
            var row = new Dictionary<string, object>
            {
                { "ID", t.Id },
                { "NAME", t.Name ?? "" },
                { "DESCRIPT", t.Descript ?? "" },
                { "HTMLDESCRIPT", t.HtmlDescript ?? "" },
                { "DECLARERID", t.DeclarerId ?? "" },
                { "DECLARER", state.UserName(t.DeclarerId) },
                { "PERFORMERID", t.PerformerId ?? "" },
                { "PERFORMER", state.UserName(t.PerformerId) },
            };
            if (t.DatePlan != DateTime.MinValue)
                row["DATEPLAN"] = t.DatePlan;
            row["DATEADD"] = t.DateAdd;
            row["STATUS"] = t.Status ?? "";
            row["TYPE"] = t.Type ?? "";
            row["ISMY"] = Same(t.PerformerId, me);
            row["MYCONTROL"] = Same(t.DeclarerId, me);
            row["ISGENERATE"] = t.IsGenerate;
            row["NEEDAPPROV"] = t.NeedApprov;
            row["NEEDCOMM"] = t.NeedComm;
            row["ARSO"] = t.Arso ?? "";
            row["KEYVALUE"] = t.KeyValue ?? "";
            row["KIDCOPY"] = t.KidCopy ?? "";
            row["SOURCEGUID"] = t.SourceGuid ?? "";
            row["HASORIG"] = (doc?.Attachments ?? t.Attachments).Count;
            row["HASCOMM"] = (doc?.Comments ?? t.Comments).Count;
            row["ISAGREE"] = t.IsAgree;
            row["ISRESPONSIBLE"] = t.IsResponsible;
            row["CHILDCOUNT"] = children.Count;
            row["CHILDDONECOUNT"] = children.Count(x => x.Status == "+");
            row["PRIORITY"] = t.Priority;
            row["ISREAD"] = t.ReadBy.Contains(me, StringComparer.OrdinalIgnoreCase) ? 1 : 0;
            row["USEAGREEWITHCOMMENT"] = t.UseAgreeWithComment;
            row["PARTICIPANTS"] = t.Participants.Select(p => new Dictionary<string, object>
            {
                { "USERID", p.UserId ?? "" },
                { "USERFIO", state.UserName(p.UserId) },
                { "NAME", state.UserName(p.UserId) },
                { "ROLE", (p.Role ?? "").ToUpperInvariant() },
            }).ToList();
            var myRole = t.Participants.FirstOrDefault(p => Same(p.UserId, me))?.Role;
            if (myRole != null)
                row["ROLE"] = myRole.ToUpperInvariant();
            if (doc != null)
                AddDocFields(row, doc);
            else
            {
                row["DOC_TYPE"] = "";
                row["DOC_CAPTION"] = t.Name ?? "";
                row["DOC_ORG"] = "";
                row["DOC_TEXT"] = t.Descript ?? "";
                row["DOC_TEXTHTML"] = t.HtmlDescript ?? "";
                row["DOC_PLANDATE"] = t.DatePlan;
                row["DOC_IMPORTANT"] = t.Priority > 0;
            }
            return row;
        }

        /// <summary>
        /// A document without a task of mine as a row (ID 0: the app opens it by its keys).
        /// </summary>
        public static Dictionary<string, object> DocRow(CallContext c, Doc d)
        {
            var me = c.User.Id;
            var row = new Dictionary<string, object>
            {
                { "ID", 0 },
                { "NAME", d.Caption ?? "" },
                { "DESCRIPT", d.Text ?? "" },
                { "HTMLDESCRIPT", d.TextHtml ?? "" },
                { "DECLARERID", d.AuthorId ?? "" },
                { "DECLARER", c.State.UserName(d.AuthorId) },
                { "PERFORMERID", "" },
                { "PERFORMER", "" },
            };
            if (d.PlanDate != DateTime.MinValue)
                row["DATEPLAN"] = d.PlanDate;
            row["DATEADD"] = d.DateAdd;
            row["STATUS"] = d.Status ?? "";
            row["TYPE"] = "";
            row["ISMY"] = Same(d.AuthorId, me);
            row["MYCONTROL"] = false;
            row["ISGENERATE"] = false;
            row["NEEDAPPROV"] = false;
            row["NEEDCOMM"] = false;
            row["ARSO"] = d.Arso ?? "";
            row["KEYVALUE"] = d.KeyValue ?? "";
            row["KIDCOPY"] = d.KidCopy ?? "";
            row["SOURCEGUID"] = "";
            row["HASORIG"] = d.Attachments.Count;
            row["HASCOMM"] = d.Comments.Count;
            row["ISAGREE"] = false;
            row["ISRESPONSIBLE"] = false;
            row["CHILDCOUNT"] = 0;
            row["CHILDDONECOUNT"] = 0;
            row["PRIORITY"] = d.Priority;
            row["ISREAD"] = d.ReadBy.Contains(me, StringComparer.OrdinalIgnoreCase) ? 1 : 0;
            row["USEAGREEWITHCOMMENT"] = false;
            row["PARTICIPANTS"] = new List<object>();
            AddDocFields(row, d);
            return row;
        }

        private static void AddDocFields(Dictionary<string, object> row, Doc d)
        {
            row["DOC_TYPE"] = d.Type ?? "";
            row["DOC_CAPTION"] = d.Caption ?? "";
            row["DOC_ORG"] = d.Org ?? "";
            row["DOC_TEXT"] = d.Text ?? "";
            row["DOC_TEXTHTML"] = d.TextHtml ?? "";
            row["DOC_PLANDATE"] = d.PlanDate;
            row["DOC_IMPORTANT"] = d.Priority > 0;
        }
    }
}
