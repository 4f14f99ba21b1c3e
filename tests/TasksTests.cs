/*
 * Scripted runs that create tasks, resolutions and workflow actions through the app and then check
 * the records written to the server's state. Every test builds its own server through newServer
 * and disposes it, since each one adds or changes tasks, comments, sessions or delegations that
 * other tests would otherwise see. The USETASKSACTIONS flag picks the scheme under test: with
 * false a task goes to each chosen performer separately, and with true a single task holds one
 * performer plus participants with roles. The assertions check both the transcript, usually after
 * the last echo of a command, and exact server records, including sequence order where it matters.
 */
using System;
using System.IO;
using System.Linq;
using WebService;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// Tasks, workflow, delegation and push, run from the app's start against a server
    /// stand-in of their own.
    /// </summary>
    [Collection("server")]
    public class TasksTests
    {
        /// <summary>
        /// Returns a server the caller must dispose; useTasksActions is written into the server's
        /// properties before the app signs in.
        /// </summary>
        private static RunningServer newServer(bool useTasksActions = false)
        {
            var server = AppTests.NewServer();
            server.State.Data.Properties["USETASKSACTIONS"] = useTasksActions;
            return server;
        }

        [Fact]
        public void an_independent_task_from_the_list_goes_to_each_performer_in_the_old_scheme()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "tap 6\ntap 3\nrow 2\ntap 3\nrow 3\ntap 6\ntype 12 Сверить остатки\ndate 1 2027-01-15\ntap 13\nquit\n");

                Assert.Contains("(AddResolutionPage, popup)", output);
                Assert.Contains("(DocsListPage, modal", output.Substring(output.LastIndexOf("> tap 13")));
                // One task per chosen performer is expected, matched by its description.
                var tasks = server.State.Data.Tasks.Where(t => t.Descript == "Сверить остатки").ToList();
                // Sorted first, so the check doesn't depend on the order the tasks were created
                // in.
                Assert.Equal(new[] { "u2", "u3" }, tasks.Select(t => t.PerformerId).OrderBy(id => id));
                Assert.All(tasks, t => Assert.True(t.IsIndependent && t.DeclarerId == "u1" && t.DatePlan.Date == new DateTime(2027, 1, 15)));
                // Only u3's copy needs approval, so the flag is kept per performer.
                Assert.True(tasks.Single(t => t.PerformerId == "u3").NeedApprov);
            }
        }

        [Fact]
        public void a_new_scheme_task_has_one_performer_with_co_performers_and_observers_as_participants()
        {
            using (var server = newServer(true))
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "tap 6\ntype 8 Согласовать график\nback\ntype 1 Пет\ntap 2\ntap 4\nrow 3\ntype 8 Ив\ntap 9\ntap 13\nquit\n");

                Assert.Contains("(AddTaskPage, modal)", output);
                var task = server.State.Data.Tasks.Single(t => t.Descript == "Согласовать график");
                Assert.Equal("u2", task.PerformerId);
                // Sequence equality, so both the roles and their order are checked: the
                // co-performer first, then the observer.
                Assert.Equal(new[] { "u3:COEXECUTOR", "u1:OBSERVER" }, task.Participants.Select(p => p.UserId + ":" + p.Role));
            }
        }

        [Fact]
        public void resolutions_on_a_document_are_added_edited_deleted_and_the_responsible_one_set()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "row 5\nrow 14\ntap 3\nrow 2\ntap 5\ntype 8 Подготовить справку\ntap 9\n"     // add, Петрова responsible
                    + "row 14\ntype 8 Справка к 20.12\ntap 3\nrow 3\ntap 13\n"                       // edit the text, add Сидоров
                    + "row 15\ntap 7\ntap 5\ntap 9\nquit\n");                                         // drop Петрова, Сидоров responsible

                Assert.Contains("(AddResolutionPage, popup)", output);
                // Children of task 101 whose text starts with the edited or the original wording.
                var tasks = server.State.Data.Tasks.Where(t => t.ParentTaskId == 101 && t.Descript.StartsWith("Справка")).ToList();
                // Exactly one must remain: editing changes the existing resolution in place rather
                // than adding another.
                var task = Assert.Single(tasks);
                // A tuple compare of five fields: performer, declarer, document type, key and the
                // responsible flag, all in one assert.
                Assert.Equal(("u3", "u1", "INDOC", "1001", true), (task.PerformerId, task.DeclarerId, task.Arso, task.KeyValue, task.IsResponsible));
                Assert.DoesNotContain(server.State.Data.Tasks, t => t.ParentTaskId == 101 && t.PerformerId == "u2");
                // Task 102 loses the responsible flag once another resolution takes it.
                Assert.False(server.State.Data.Tasks.Single(t => t.Id == 102).IsResponsible);
                // The document's responsible text is recalculated on the server, and the
                // transcript after the last tap 9 shows it too.
                Assert.Equal("Сидоров П. О.", server.State.FindDoc("INDOC", "1001", "0").ResponsibleText);
                Assert.Contains("Сидоров П. О.", output.Substring(output.LastIndexOf("> tap 9")));
            }
        }

        [Fact]
        public void a_new_scheme_task_on_a_workflow_document_is_added_and_its_participants_changed()
        {
            using (var server = newServer(true))
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "menu\nrow 3\nrow 5\nrow 16\ntype 1 Сид\ntap 2\ntap 4\nrow 2\ntype 10 Проверить смету\ntap 2\n"
                    + "row 16\ntap 6\ntype 6 Пет\ntap 7\ntap 11\n"
                    + "row 16\ntype 1 Пет\ntap 11\nquit\n");                                   // the performer's name edited

                Assert.Contains("=== Редактирование задачи === (AddTaskPage, modal)", output);
                // Saving after the performer's name was edited is refused with this toast, so the
                // task keeps its earlier performer.
                Assert.Contains("[toast] Укажите исполнителя", output.Substring(output.LastIndexOf("> tap 11")));
                var task = server.State.Data.Tasks.Single(t => t.Descript == "Проверить смету");
                Assert.Equal(("u3", "CONTRACT", "2001"), (task.PerformerId, task.Arso, task.KeyValue));
                // Only the observer added in the second edit remains as a participant.
                Assert.Equal(new[] { "u2:OBSERVER" }, task.Participants.Select(p => p.UserId + ":" + p.Role));
            }
        }

        [Fact]
        public void approving_asks_the_servers_question_until_answered_yes_then_the_document_moves_on_and_leaves_the_list()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "menu\nrow 3\nrow 5\ntap 11\nn\nback\ntap 10\ntype 1 Согласен с условием оплаты\ntap 2\ny\nquit\n");

                var question = "[confirm] Договор Договор поставки № 42: Сумма договора превышает лимит. Всё равно согласовать? (y = Да, n = Нет)";
                // Splitting on the question gives one more piece than it has occurrences: 3 pieces
                // means it was asked exactly twice, once answered no and once yes.
                Assert.Equal(3, output.Split(question).Length);
                // IndexOf finds the first "> n", the answer that cancels the approval.
                Assert.Contains("Согласование отменено.", output.Substring(output.IndexOf("> n")));
                Assert.Contains("Нет документов", output.Substring(output.LastIndexOf("> y")));
                var doc = server.State.FindDoc("CONTRACT", "2001", "0");
                Assert.Equal(1, doc.Workflow.Step);
                Assert.Equal("+", server.State.Data.Tasks.Single(t => t.Id == 201).Status);
                // Moving on must create exactly one new open task for the next approver, u2.
                Assert.Single(server.State.Data.Tasks, t => t.IsGenerate && t.Arso == "CONTRACT" && t.PerformerId == "u2" && t.Status == "");
                // The reason typed before approving is stored as an agreeing comment.
                Assert.Contains(doc.Comments, c => c.UserId == "u1" && c.Text == "Согласен с условием оплаты" && c.IsAgree == "+");
            }
        }

        [Fact]
        public void rejecting_with_a_reason_ends_the_route_and_completing_a_task_closes_it()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "row 5\ntap 9\n"                                                          // task 101: complete
                    + "menu\nrow 3\nrow 5\ntap 9\ntype 1 Сумма не согласована\ntap 2\nquit\n"); // contract: reject

                Assert.Contains("(RejectReasonPage, popup)", output);
                // The window runs from the first "> tap 9" up to "> menu", so it covers only the
                // list shown after task 101 was completed.
                Assert.Contains("Нет документов", output.Substring(output.IndexOf("> tap 9"), output.IndexOf("> menu") - output.IndexOf("> tap 9")));
                Assert.Contains("Нет документов", output.Substring(output.LastIndexOf("> tap 2")));
                Assert.Equal("+", server.State.Data.Tasks.Single(t => t.Id == 101).Status);
                var doc = server.State.FindDoc("CONTRACT", "2001", "0");
                // Rejecting marks both the document and its approval task with "-", which ends the
                // route.
                Assert.Equal(("-", "-"), (doc.Status, server.State.Data.Tasks.Single(t => t.Id == 201).Status));
                Assert.Contains(doc.Comments, c => c.Text == "Сумма не согласована" && c.IsAgree == "-");
            }
        }

        [Fact]
        public void acting_for_a_user_who_delegated_shows_his_folders_and_my_rights_are_delegated_for_a_period()
        {
            using (var server = newServer())
            {
                // The same day is used for both ends of the delegation, formatted as the date
                // command takes it.
                var today = DateTime.Today.ToString("yyyy-MM-dd");
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "menu\ntap 1\nrow 1\ntap 14\ntype 1 Пет\ntap 2\ndate 4 " + today + "\ndate 5 " + today + "\ntap 6\n"
                    + "tap 12\nrow 2\ntoolbar 1\nmenu\nquit\n");

                Assert.Contains("[2] row: Сидоров Пётр Олегович", output);
                var menu = output.Substring(output.LastIndexOf("> menu"));
                Assert.Contains("row: Мои документы | 1", menu);
                // Carriage returns are removed so the line end matches on any platform; the folder
                // name is then followed directly by a newline, with no count after it.
                Assert.Contains("row: На согласование\n", menu.Replace("\r", ""));
                // Acting for another user is stored on the server session as the signed-in user
                // plus the user acted for.
                Assert.Contains(server.State.Sessions.Values, s => s.UserId == "u1" && s.ActAsUserId == "u3");
                var delegation = server.State.Data.Delegations.Single(d => d.FromId == "u1");
                // The delegation runs from u1 to u2 for today only.
                Assert.Equal(("u2", DateTime.Today, DateTime.Today), (delegation.ToId, delegation.DateFrom.Date, delegation.DateTo.Date));
            }
        }

        [Fact]
        public void a_push_asks_first_then_opens_the_task_or_the_document_and_a_payload_with_neither_key_opens_nothing()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "push {\"message\":\"Новая задача\",\"TASKID\":101}\nn\n"
                    + "push {\"message\":\"Новая задача\",\"TASKID\":101}\ny\nback\n"
                    + "push {\"message\":\"Договор\",\"ARSO\":\"CONTRACT\",\"KEYVALUE\":\"2001\",\"KIDCOPY\":\"0\"}\ny\nback\n"
                    + "push {\"message\":\"Без ключей\"}\ny\n"
                    + "home\npush {\"message\":\"Новая задача\",\"TASKID\":101}\nnotification 1\nback\n"
                    + "home\npush {\"message\":\"Договор\",\"ARSO\":\"CONTRACT\",\"KEYVALUE\":\"2001\",\"KIDCOPY\":\"0\"}\nnotification 2\nquit\n");

                // Piece 0 is the transcript before the first push and pieces 1–6 are the pushes in
                // order, each cut at its "> back" so that a later step's output can't satisfy an
                // earlier check.
                var steps = output.Split("> push ").Select(step => step.Split("> back")[0]).ToArray();
                Assert.Contains("[confirm] Новая задача (y = Показать, n = Отмена)", steps[1]);
                // Answering no to the question opens nothing.
                Assert.DoesNotContain("DocViewPage", steps[1]);
                Assert.Contains("(DocViewPage, modal)", steps[2]);
                Assert.Contains("Рассмотреть письмо", steps[2]);
                Assert.Contains("(DocViewPage, modal)", steps[3]);
                Assert.Contains("Договор поставки № 42", steps[3]);
                Assert.Contains("[confirm] Без ключей", steps[4]);
                // Without TASKID or ARSO keys the question is still asked, but answering yes opens
                // no page.
                Assert.DoesNotContain("DocViewPage", steps[4]);
                Assert.Contains("[notification 1] SmartManager: Новая задача (icon LargeIcon)", steps[5]);
                // After home the push is shown as a notification and opening it skips the question
                // entirely.
                Assert.DoesNotContain("[confirm]", steps[5]);
                Assert.Contains("Рассмотреть письмо", steps[5].Substring(steps[5].IndexOf("(DocViewPage, modal)")));
                Assert.Contains("[notification 2] SmartManager: Договор", steps[6]);
                Assert.Contains("Договор поставки № 42", steps[6].Substring(steps[6].IndexOf("(DocViewPage, modal)")));
            }
        }
    }
}
