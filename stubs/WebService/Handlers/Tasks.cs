// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// Tasks, workflow and delegation: GETUSERS, DESKTOP.TASK.ADD, DESKTOP.DOCUMENT.ADDTASK, DESKTOP.UPDATETASK,
// DESKTOP.DELETETASK, DESKTOP.TASK.SETRESPONSIBLE, DESKTOP.TASK.COMPLETE, WFA_MOVE, GETDELEGATEDUSERS,
// DELEGATEFROMUSER, ADDDELEGATEUSER.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebService
{
    public static partial class Methods
    {
        private static void AddTasks()
        {
            // {NAME} -> [{ID, FIO}]: the users whose name holds NAME ("" = all), by name.
            Add("GETUSERS", false, c => c.State.Data.Users
                .Where(u => (u.Name ?? "").IndexOf(c.Str("NAME"), StringComparison.CurrentCultureIgnoreCase) >= 0)
                .OrderBy(u => u.Name, StringComparer.CurrentCulture)
                .Select(u => new Dictionary<string, object> { { "ID", u.Id }, { "FIO", u.Name ?? "" } })
                .ToList());

            // {USERID, NAME, DATE, TEXT, NEEDAPPROV?, NEEDCOMM?, PARENTTASKID?, PARTICIPANTS?} -> new id. A
            // subtask belongs to its parent's document; without a parent the task is independent.
            Add("DESKTOP.TASK.ADD", false, c =>
            {
                var task = NewTask(c);
                var parentId = c.Int("PARENTTASKID");
                if (parentId > 0)
                {
                    var parent = Tasks.Find(c, parentId);
                    task.ParentTaskId = parent.Id;
                    task.Arso = parent.Arso;
                    task.KeyValue = parent.KeyValue;
                    task.KidCopy = parent.KidCopy;
                }
                return Tasks.Store(c, task);
            });

            // {ARSO, KEYVALUE, KIDCOPY, USERID, NAME, DATE, TEXT, NEEDAPPROV?, NEEDCOMM? | PARTICIPANTS?} -> new id
            Add("DESKTOP.DOCUMENT.ADDTASK", false, c =>
            {
                var doc = Tasks.FindDoc(c);
                var task = NewTask(c);
                task.Arso = doc.Arso;
                task.KeyValue = doc.KeyValue;
                task.KidCopy = doc.KidCopy ?? "";
                return Tasks.Store(c, task);
            });

            // {ID, USERID, NAME, DATE, TEXT, PARTICIPANTS?} -> true. Only the task's author changes it. With the
            // new scheme (USETASKSACTIONS) the participants are always sent, so none sent means none left.
            Add("DESKTOP.UPDATETASK", false, c =>
            {
                var task = Tasks.Find(c, c.Int("ID"));
                Tasks.CheckAuthor(c, task);
                task.PerformerId = Tasks.FindUser(c, c.Str("USERID")).Id;
                task.Name = c.Str("NAME", task.Name);
                task.Descript = c.Str("TEXT", task.Descript);
                task.DatePlan = c.Date("DATE") ?? task.DatePlan;
                if (c.Get("PARTICIPANTS") != null || UsesTasksActions(c))
                    task.Participants = Tasks.ReadParticipants(c);
                return "true";
            });

            // {ID} -> true: the author deletes the task with its subtasks.
            Add("DESKTOP.DELETETASK", false, c =>
            {
                var task = Tasks.Find(c, c.Int("ID"));
                Tasks.CheckAuthor(c, task);
                var removed = new HashSet<int> { task.Id };
                while (c.State.Data.Tasks.Any(t => t.ParentTaskId > 0 && removed.Contains(t.ParentTaskId) && removed.Add(t.Id)))
                {
                }
                c.State.Data.Tasks.RemoveAll(t => removed.Contains(t.Id));
                return "true";
            });

            // {ID} -> true: the task becomes the responsible one among the tasks its author gave on the same
            // document (or parent task); the document names its performer as responsible.
            Add("DESKTOP.TASK.SETRESPONSIBLE", false, c =>
            {
                var task = Tasks.Find(c, c.Int("ID"));
                Tasks.CheckAuthor(c, task);
                foreach (var other in c.State.Data.Tasks.Where(t => Rows.Same(t.DeclarerId, task.DeclarerId) && t.ParentTaskId == task.ParentTaskId
                    && !t.IsIndependent && t.Arso == task.Arso && t.KeyValue == task.KeyValue && t.KidCopy == task.KidCopy))
                    other.IsResponsible = false;
                task.IsResponsible = true;
                var doc = task.IsIndependent ? null : c.State.FindDoc(task.Arso, task.KeyValue, task.KidCopy);
                if (doc != null)
                    doc.ResponsibleText = Tasks.ShortName(c.State.UserName(task.PerformerId));
                return "true";
            });

            // {ID, STATUS, COMMENT} -> true: the performer (or their helper) closes the task; a comment goes
            // to the discussion.
            Add("DESKTOP.TASK.COMPLETE", false, c =>
            {
                var task = Tasks.Find(c, c.Int("ID"));
                if (!Tasks.Performs(c, task))
                    throw new ServerError(c.T("Задача назначена другому исполнителю.", "The task is assigned to another performer."));
                if (task.Status != "" && task.Status != "*")
                    throw new ServerError(c.T("Задача уже завершена.", "The task is already closed."));
                task.Status = c.Str("STATUS", "+") == "-" ? "-" : "+";
                Tasks.AddComment(c, task, c.Str("COMMENT"), task.Status);
                return "true";
            });

            Add("WFA_MOVE", false, Workflows.Move);

            // {} -> [{USERID, USERNAME}]: myself, then the users whose rights I hold today.
            Add("GETDELEGATEDUSERS", false, c =>
            {
                var me = c.State.FindUserById(c.Session.UserId);
                return new[] { me }.Concat(Tasks.DelegatorsOf(c, me.Id))
                    .Select(u => new Dictionary<string, object> { { "USERID", u.Id }, { "USERNAME", u.Name ?? "" } })
                    .ToList();
            });

            // {USERID} -> {SUCCESS}: the session acts from now on as that user (myself or one who delegated to me).
            Add("DELEGATEFROMUSER", false, c =>
            {
                var id = c.Str("USERID");
                var allowed = Rows.Same(id, c.Session.UserId) || Tasks.DelegatorsOf(c, c.Session.UserId).Any(u => Rows.Same(u.Id, id));
                if (!allowed)
                    return new Dictionary<string, object> { { "SUCCESS", false }, { "MESSAGE", c.T("Нет прав этого пользователя.", "You hold no rights of this user.") } };
                c.Session.ActAsUserId = Rows.Same(id, c.Session.UserId) ? null : c.State.FindUserById(id).Id;
                return new Dictionary<string, object> { { "SUCCESS", true } };
            });

            // {USERID, DATEFROM, DATETO} -> {SUCCESS}: I (the signed-in user) give my rights for the period.
            Add("ADDDELEGATEUSER", false, c =>
            {
                var user = Tasks.FindUser(c, c.Str("USERID"));
                var from = c.Date("DATEFROM") ?? DateTime.MinValue;
                var to = c.Date("DATETO") ?? DateTime.MaxValue;
                string message = null;
                if (Rows.Same(user.Id, c.Session.UserId))
                    message = c.T("Нельзя передать права самому себе.", "You can't delegate to yourself.");
                else if (from.Date > to.Date)
                    message = c.T("Дата начала позже даты окончания.", "The period starts after it ends.");
                if (message != null)
                    return new Dictionary<string, object> { { "SUCCESS", false }, { "MESSAGE", message } };
                c.State.Data.Delegations.Add(new Delegation { FromId = c.Session.UserId, ToId = user.Id, DateFrom = from, DateTo = to });
                return new Dictionary<string, object> { { "SUCCESS", true } };
            });
        }

        private static bool UsesTasksActions(CallContext c) => c.State.Data.Properties.TryGetValue("USETASKSACTIONS", out var on) && on;

        /// <summary>
        /// A task from the call: given now by me to USERID, active.
        /// </summary>
        private static TaskItem NewTask(CallContext c)
        {
            var text = c.Str("TEXT");
            if (text.Trim().Length == 0)
                throw new ServerError(c.T("Не указан текст задачи.", "The task has no text."));
            return new TaskItem
            {
                Name = c.Str("NAME", text),
                Descript = text,
                DeclarerId = c.User.Id,
                PerformerId = Tasks.FindUser(c, c.Str("USERID")).Id,
                DatePlan = c.Date("DATE") ?? DateTime.MinValue,
                DateAdd = DateTime.Now,
                NeedApprov = c.Bool("NEEDAPPROV"),
                NeedComm = c.Bool("NEEDCOMM"),
                Participants = Tasks.ReadParticipants(c),
                ReadBy = new List<string> { c.User.Id },
            };
        }
    }

    public static class Tasks
    {
        public static TaskItem Find(CallContext c, int id) => c.State.Data.Tasks.FirstOrDefault(t => t.Id == id)
            ?? throw new ServerError(c.T("Задача " + id + " не найдена.", "Task " + id + " not found."));

        public static Doc FindDoc(CallContext c) => c.State.FindDoc(c.Str("ARSO"), c.Str("KEYVALUE"), c.Str("KIDCOPY"))
            ?? throw new ServerError(c.T("Документ не найден.", "Document not found."));

        public static User FindUser(CallContext c, string id) => c.State.FindUserById(id)
            ?? throw new ServerError(c.T("Пользователь " + id + " не найден.", "User " + id + " not found."));

        public static void CheckAuthor(CallContext c, TaskItem task)
        {
            if (!Rows.Same(task.DeclarerId, c.User.Id))
                throw new ServerError(c.T("Изменять задачу может только её автор.", "Only the task's author may change it."));
        }

        /// <summary>The task's performer is me or a user whose helper I am.</summary>
        public static bool Performs(CallContext c, TaskItem task) =>
            Rows.Same(task.PerformerId, c.User.Id) || (c.User.HelperOf ?? new List<string>()).Any(id => Rows.Same(id, task.PerformerId));

        public static string Store(CallContext c, TaskItem task)
        {
            task.Id = c.State.Data.Tasks.Count == 0 ? 1 : c.State.Data.Tasks.Max(t => t.Id) + 1;
            c.State.Data.Tasks.Add(task);
            return task.Id.ToString();
        }

        /// <summary>
        /// PARTICIPANTS [{USERID, ROLE}]: known users, each once, as co-performer or observer.
        /// </summary>
        public static List<Participant> ReadParticipants(CallContext c)
        {
            var result = new List<Participant>();
            foreach (var item in c.Get("PARTICIPANTS") as JArray ?? new JArray())
            {
                var user = FindUser(c, item.Value<string>("USERID"));
                var role = (item.Value<string>("ROLE") ?? "").ToUpperInvariant();
                if (role != "COEXECUTOR" && role != "OBSERVER")
                    throw new ServerError(c.T("Неизвестная роль участника: ", "Unknown participant role: ") + role);
                if (!result.Any(p => Rows.Same(p.UserId, user.Id)))
                    result.Add(new Participant { UserId = user.Id, Role = role });
            }
            return result;
        }

        /// <summary>
        /// A comment of mine in the discussion of the task's document (an independent task keeps its own).
        /// </summary>
        public static void AddComment(CallContext c, TaskItem task, string text, string isAgree)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            var doc = task.IsIndependent ? null : c.State.FindDoc(task.Arso, task.KeyValue, task.KidCopy);
            (doc?.Comments ?? task.Comments).Add(new Comment { UserId = c.User.Id, Date = DateTime.Now, Text = text, IsAgree = isAgree });
        }

        /// <summary>The users who gave their rights to this one for a period that holds today.</summary>
        public static IEnumerable<User> DelegatorsOf(CallContext c, string userId)
        {
            var today = DateTime.Today;
            return c.State.Data.Delegations
                .Where(d => Rows.Same(d.ToId, userId) && d.DateFrom.Date <= today && today <= d.DateTo.Date)
                .Select(d => c.State.FindUserById(d.FromId))
                .Where(u => u != null)
                .Distinct();
        }

        /// <summary>"Иванов Иван Иванович" -> "Иванов И. И."</summary>
        public static string ShortName(string name)
        {
            var parts = (name ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 0 ? "" : parts[0] + string.Concat(parts.Skip(1).Select(p => " " + p[0] + "."));
        }
    }

    /// <summary>
    /// WFA_MOVE over a document's route (data.json "workflow"): each step gives one ISGENERATE task to its
    /// performer; approving it starts the next step (the last one closes the document), rejecting it ends
    /// the route and rejects the document.
    /// </summary>
    public static class Workflows
    {
        /// <summary>
        /// {ARSO, KEYVALUE, KIDCOPY, MOVEMODE (1 approve, 0 reject), COMMENT, FORMAT, RESULT {DIALOG, RESULT} | null,
        /// COMPTASKID} -> {SUCCESS, LOG, HIDEDOC, DATE_K, PARAMS {DIALOG, MESSAGE}}. A step with a question
        /// asks it (PARAMS) before it moves; the answer comes back in RESULT.
        /// </summary>
        public static object Move(CallContext c)
        {
            var doc = Tasks.FindDoc(c);
            var route = doc.Workflow;
            if (route == null || doc.Status != "" || route.Step < 0 || route.Step >= route.Steps.Count)
                return Failed(c.T("Документ не находится на маршруте согласования.", "The document is not on an approval route."));
            var step = route.Steps[route.Step];
            if (c.State.Data.Tasks.Any(t => t.Id == c.Int("COMPTASKID") && !Active(t)))
                return Failed(c.T("Задача уже завершена.", "The task is already closed."));
            var task = c.State.Data.Tasks.FirstOrDefault(t => t.Id == c.Int("COMPTASKID") && t.IsGenerate && Matches(t, doc) && Active(t))
                ?? c.State.Data.Tasks.FirstOrDefault(t => t.IsGenerate && Matches(t, doc) && Active(t) && Tasks.Performs(c, t));
            if (task == null || !Tasks.Performs(c, task))
                return Failed(c.T("Этап «" + step.Name + "» выполняет другой пользователь.", "Another user performs the step \"" + step.Name + "\"."));

            var approve = c.Int("MOVEMODE") == 1;
            if (approve && !string.IsNullOrEmpty(step.Question))
            {
                var answer = c.Get("RESULT") as JObject;
                if (answer == null || !string.Equals(answer.Value<string>("DIALOG"), "YESNO", StringComparison.OrdinalIgnoreCase))
                    return new Dictionary<string, object>
                    {
                        { "SUCCESS", false },
                        { "LOG", "" },
                        { "HIDEDOC", false },
                        { "PARAMS", new Dictionary<string, object> { { "DIALOG", "YESNO" }, { "MESSAGE", step.Question } } },
                    };
                if (!answer.Value<bool>("RESULT"))
                    return Failed(c.T("Согласование отменено.", "The approval was cancelled."));
            }

            task.Status = approve ? "+" : "-";
            Tasks.AddComment(c, task, c.Str("COMMENT"), approve ? "+" : "-");
            if (!approve)
            {
                doc.Status = "-";
                route.Step = -1;
            }
            else if (++route.Step >= route.Steps.Count)
                doc.Status = "+";
            else
            {
                var next = route.Steps[route.Step];
                Tasks.Store(c, new TaskItem
                {
                    Arso = doc.Arso,
                    KeyValue = doc.KeyValue,
                    KidCopy = doc.KidCopy ?? "",
                    Name = next.Name,
                    Descript = next.Name + ": " + doc.Caption,
                    DeclarerId = task.DeclarerId,
                    PerformerId = next.PerformerId,
                    DatePlan = doc.PlanDate,
                    DateAdd = DateTime.Now,
                    Type = next.Type ?? "",
                    IsGenerate = true,
                    IsAgree = true,
                    UseAgreeWithComment = task.UseAgreeWithComment,
                });
            }

            // The document stays in my list only while a task of mine on it is still active.
            var hide = !c.State.Data.Tasks.Any(t => Matches(t, doc) && Active(t) && Tasks.Performs(c, t));
            return new Dictionary<string, object>
            {
                { "SUCCESS", true },
                { "LOG", "" },
                { "HIDEDOC", hide },
                { "DATE_K", DateTime.Now },
            };
        }

        private static bool Matches(TaskItem t, Doc doc) => t.Arso == doc.Arso && t.KeyValue == doc.KeyValue && (t.KidCopy ?? "") == (doc.KidCopy ?? "");

        private static bool Active(TaskItem t) => t.Status == "" || t.Status == "*";

        private static Dictionary<string, object> Failed(string log) => new Dictionary<string, object>
        {
            { "SUCCESS", false },
            { "LOG", log },
            { "HIDEDOC", false },
        };
    }
}
