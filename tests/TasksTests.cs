using System;
using System.IO;
using System.Linq;
using WebService;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// Tasks, workflow, delegation and push (J21, J22, J25, J26), run from the app's start against a server
    /// stand-in of their own.
    /// </summary>
    [Collection("server")]
    public class TasksTests
    {
        private static RunningServer newServer(bool useTasksActions = false)
        {
            var server = StubServer.Start(Path.Combine(ServerFixture.Root, "stubs", "WebService", "data.json"));
            server.State.Data.Properties["USETASKSACTIONS"] = useTasksActions;
            return server;
        }

        [Fact]
        public void J21_an_independent_task_from_the_list_goes_to_each_performer_in_the_old_scheme()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "tap 6\ntap 3\nrow 2\ntap 3\nrow 3\ntap 6\ntype 12 Сверить остатки\ndate 1 2027-01-15\ntap 13\nquit\n");

                Assert.Contains("(AddResolutionPage, popup)", output);
                Assert.Contains("(DocsListPage, modal", output.Substring(output.LastIndexOf("> tap 13")));
                var tasks = server.State.Data.Tasks.Where(t => t.Descript == "Сверить остатки").ToList();
                Assert.Equal(new[] { "u2", "u3" }, tasks.Select(t => t.PerformerId).OrderBy(id => id));
                Assert.All(tasks, t => Assert.True(t.IsIndependent && t.DeclarerId == "u1" && t.DatePlan.Date == new DateTime(2027, 1, 15)));
                Assert.True(tasks.Single(t => t.PerformerId == "u3").NeedApprov);
            }
        }

        [Fact]
        public void J21_a_new_scheme_task_has_one_performer_with_co_performers_and_observers_as_participants()
        {
            using (var server = newServer(true))
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "tap 6\ntype 1 Пет\ntap 2\ntap 4\nrow 3\ntype 8 Ив\ntap 9\ntype 12 Согласовать график\ntap 13\nquit\n");

                Assert.Contains("(AddTaskPage, modal)", output);
                var task = server.State.Data.Tasks.Single(t => t.Descript == "Согласовать график");
                Assert.Equal("u2", task.PerformerId);
                Assert.Equal(new[] { "u3:COEXECUTOR", "u1:OBSERVER" }, task.Participants.Select(p => p.UserId + ":" + p.Role));
            }
        }

        [Fact]
        public void J25_acting_for_a_user_who_delegated_shows_his_folders_and_my_rights_are_delegated_for_a_period()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "menu\ntap 1\nrow 1\ntap 14\ntype 1 Пет\ntap 2\ndate 4 2030-01-10\ndate 5 2030-01-31\ntap 6\n"
                    + "tap 12\nrow 2\ntoolbar 1\nmenu\nquit\n");

                Assert.Contains("[2] row: Сидоров Пётр Олегович", output);
                var menu = output.Substring(output.LastIndexOf("> menu"));
                Assert.Contains("row: Мои документы | 1", menu);
                Assert.Contains("row: На согласование\n", menu.Replace("\r", ""));
                Assert.Contains(server.State.Sessions.Values, s => s.UserId == "u1" && s.ActAsUserId == "u3");
                var delegation = server.State.Data.Delegations.Single(d => d.FromId == "u1");
                Assert.Equal(("u2", new DateTime(2030, 1, 10), new DateTime(2030, 1, 31)), (delegation.ToId, delegation.DateFrom.Date, delegation.DateTo.Date));
            }
        }

        [Fact]
        public void J26_a_push_asks_first_then_opens_the_task_or_the_document_and_a_payload_with_neither_key_opens_nothing()
        {
            using (var server = newServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "push {\"message\":\"Новая задача\",\"TASKID\":101}\nn\n"
                    + "push {\"message\":\"Новая задача\",\"TASKID\":101}\ny\nback\n"
                    + "push {\"message\":\"Договор\",\"ARSO\":\"CONTRACT\",\"KEYVALUE\":\"2001\",\"KIDCOPY\":\"0\"}\ny\nback\n"
                    + "push {\"message\":\"Без ключей\"}\ny\nquit\n");

                var steps = output.Split("> push ");
                Assert.Contains("[confirm] Новая задача (y = Показать, n = Отмена)", steps[1]);
                Assert.DoesNotContain("DocViewPage", steps[1]);
                Assert.Contains("(DocViewPage, modal)", steps[2]);
                Assert.Contains("(DocViewPage, modal)", steps[3]);
                Assert.Contains("[confirm] Без ключей", steps[4]);
                Assert.DoesNotContain("DocViewPage", steps[4]);
            }
        }
    }
}
