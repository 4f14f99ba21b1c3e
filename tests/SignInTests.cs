using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.View;
using DM.Repository;
using Newtonsoft.Json.Linq;
using WebService;
using Xamarin.Forms;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// Connections, sign-in, password change, auto-login, the start-up check, logout and crash reports,
    /// run from the app's start against the server stand-in.
    /// </summary>
    [Collection("server")]
    public class SignInTests
    {
        /// <summary>
        /// Shared by every test in the "server" collection; xUnit runs that collection's tests one
        /// at a time, which the in-process tests depend on because they change Settings.Url and the
        /// modal stack.
        /// </summary>
        private readonly ServerFixture _fixture;
        private readonly string _host;

        public SignInTests(ServerFixture fixture)
        {
            _fixture = fixture;
            _host = new Uri(fixture.Server.BaseUrl).Authority;
            // Reset for every test because xUnit builds a new instance per test and the no-network
            // test points this elsewhere for a while.
            Settings.Url = fixture.Server.ServiceUrl;
        }

        [Fact]
        public void connections_are_added_typed_scanned_or_by_link_chosen_deleted_exported_and_imported()
        {
            var home = AppTests.NewHome();
            var output = AppTests.RunApp(
                "toolbar 3\ntype 3 " + _host + "\ntap 4\n"                                       // typed bare host
                + "tab 2\ntoolbar 3\ntap 2\nhttp://" + _host + "/scan/webservice.asmx\n"        // scanned
                + "link smartmanager.2018.itconfig://" + _host + "/link/webservice.asmx\n"      // auto-config link
                + "tab 2\ntoolbar 1\n1\n"                                                       // export
                + "row 1\ntype 1 Main\ntap 5\n"                                                 // edit, make current
                + "long 3\n1\nlong 2\n1\n"                                                      // delete two
                + "toolbar 1\n2\nquit\n", home);                                                // import

            Assert.Contains("[toast] Подключение удалось успешно.", output);
            Assert.Contains("[toast] Настройки успешно экспортированы", output);
            // LastIndexOf finds the echo of the final delete, so only the list printed after both
            // deletes is checked; if the echo were missing, Substring(-1) would throw and fail the
            // test.
            var afterDelete = output.Substring(output.LastIndexOf("> long 2"));
            Assert.Contains("list: 1 row", afterDelete);
            Assert.Contains("[1] row: Main | " + _host, afterDelete);
            // The last toolbar 1 is the import, which brings back the three connections that were
            // exported before the two deletes.
            Assert.Contains("list: 3 rows", output.Substring(output.LastIndexOf("> toolbar 1")));
            // The current connection, the row renamed Main, is expected to be stored in the full
            // /ws/webservice.asmx form even though only the bare host was typed for it.
            Assert.Equal("http://" + _host + "/ws/webservice.asmx", (string)AppTests.Preferences(home)["KEY_URL"]);
            // The export ran before the deletes, so the file still lists the scanned and link
            // connections removed later.
            var exported = File.ReadAllText(Path.Combine(home, "files", "Documents", "urls.config"));
            Assert.Contains("http://" + _host + "/scan/webservice.asmx", exported);
            Assert.Contains("http://" + _host + "/link/webservice.asmx", exported);
        }

        [Fact]
        public void a_wrong_password_shows_the_servers_reason_forgot_password_asks_the_server_and_remember_me_is_kept()
        {
            var home = AppTests.NewHome();
            var output = AppTests.RunApp(AppTests.Link(_fixture.Server.BaseUrl) + "tab 1\ntap 4\ntype 1 ivanov\ntype 2 wrong\ntap 5\ntype 2 1111\ntoggle 3\ntap 5\nquit\n", home);

            // The alert text must carry the message held in the server's data, which shows the app
            // shows the server's reply rather than its own text.
            Assert.Contains("[alert] Восстановить пароль: " + _fixture.Server.State.Data.PasswordRecovery.Message, output);
            Assert.Contains("[alert] Вход: Неверный пароль.", output);
            Assert.Contains("(DocsListPage, modal", output.Substring(output.LastIndexOf("> tap 5")));
            var saved = AppTests.Preferences(home);
            Assert.Equal("True", (string)saved["KEY_REMEMBER_ME"]);
            // The saved ticket must name a session the server actually opened, not just any
            // non-empty value.
            Assert.True(_fixture.Server.State.Sessions.ContainsKey((string)saved["KEY_TICKET"]));
        }

        [Fact]
        public void the_forced_change_of_password_changes_it_on_the_server()
        {
            // A private server, because the test permanently changes petrova's password and clears
            // her forced-change flag.
            using (var server = AppTests.NewServer())
            {
                var change = AppTests.RunApp(AppTests.SignIn(server, "petrova", "2222")
                    + "type 1 2222\ntype 2 new5\ntype 3 new5\ntap 4\nquit\n");
                // The helper signs in with the old password again, so the wrong-password alert is
                // expected first; the script then types new5 into the same field and taps sign-in
                // a second time.
                var again = AppTests.RunApp(AppTests.SignIn(server, "petrova", "2222") + "type 2 new5\ntap 5\nquit\n");

                Assert.Contains("(ChangePasswordPage, modal)", change);
                Assert.Contains("[toast] Пароль успешно изменен.", change);
                Assert.Contains("(DocsListPage, modal", change.Substring(change.LastIndexOf("> tap 4")));
                Assert.Contains("[alert] Вход: Неверный пароль.", again);
                Assert.Contains("(DocsListPage, modal", again.Substring(again.LastIndexOf("> tap 5")));
                var petrova = server.State.FindUserByLogin("petrova");
                Assert.Equal("new5", petrova.Password);
                Assert.False(petrova.NeedChangePassword);
            }
        }

        [Fact]
        public void a_remembered_user_is_signed_in_again_at_the_next_start()
        {
            var home = AppTests.NewHome();
            AppTests.RunApp(AppTests.Link(_fixture.Server.BaseUrl) + "tab 1\ntype 1 ivanov\ntype 2 1111\ntoggle 3\ntap 5\nquit\n", home);
            var firstTicket = (string)AppTests.Preferences(home)["KEY_TICKET"];

            // A run that only quits: any page past sign-in can come only from the remembered
            // credentials.
            var output = AppTests.RunApp("quit\n", home);

            // IndexOf skips whatever is printed before the first page header, so this checks the
            // first page shown.
            Assert.StartsWith("=== Документы === (DocsListPage, modal", output.Substring(output.IndexOf("===")));
            var ticket = (string)AppTests.Preferences(home)["KEY_TICKET"];
            // Auto-login must open a fresh session rather than reuse the stored ticket.
            Assert.NotEqual(firstTicket, ticket);
            Assert.Equal("u1", _fixture.Server.State.Sessions[ticket].UserId);

            // A remembered user who needs a temporary password as well is sent to the sign-in page, which asks for it.
            home = AppTests.NewHome();
            var started = DateTime.Now;
            // AppProcess is used instead of RunApp because the code to type is known only after
            // the server has sent it.
            using (var app = new AppProcess(home))
            {
                app.Send(AppTests.Link(_fixture.Server.BaseUrl) + "tab 1\ntype 1 tkachenko\ntype 2 4444\ntoggle 3\ntap 5\n");
                var sms = AltLoginTests.sentSince(_fixture.Server.State, started);
                // The code is taken as the last six characters of the message text.
                app.Send(sms.Text.Substring(sms.Text.Length - 6) + "\n");
                app.Quit();
            }
            output = AppTests.RunApp("quit\n", home);
            Assert.StartsWith("=== Вход === (LoginPage)", output.Substring(output.IndexOf("===")));
        }

        [Fact]
        public void a_module_the_server_does_not_allow_closes_the_app_at_start()
        {
            // Format "N" gives 32 hex digits without hyphens, so parallel or repeated runs never
            // share a temp file.
            var dataFile = Path.Combine(Path.GetTempPath(), "dm-init-" + Guid.NewGuid().ToString("N") + ".json");
            var data = JObject.Parse(File.ReadAllText(ServerFixture.DataFile));
            // Only an unrelated module is left in the start-up data, so the app's own module is
            // missing from the list the server sends.
            data["init"]["modules"] = new JArray("OTHER");
            File.WriteAllText(dataFile, data.ToString());
            try
            {
                // The using sits inside the try, so the server is disposed before the finally
                // deletes the file it was started from.
                using (var server = StubServer.Start(dataFile))
                {
                    var home = AppTests.NewHome();
                    // The first run signs in; the second run starts the app again, and that
                    // start-up check is what the assertions cover.
                    AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111") + "quit\n", home);

                    var output = AppTests.RunApp("tab 1\nquit\n", home);

                    Assert.Contains("[alert] " + Common.CoreStandard.Properties.Resources.NoModule + " \"SMARTMANAGER\"", output);
                    Assert.Contains("[activity finished]", output);
                    // The app must close before it ever shows the sign-in page.
                    Assert.DoesNotContain("(LoginPage)", output);
                }
            }
            finally
            {
                File.Delete(dataFile);
            }
        }

        [Fact]
        public void exit_from_the_menu_ends_the_session_and_shows_the_sign_in_page()
        {
            var home = AppTests.NewHome();
            var output = AppTests.RunApp(AppTests.SignIn(_fixture.Server, "sidorov", "3333") + "menu\ntap 1\nrow 2\ny\nquit\n", home);

            Assert.Contains("[confirm] Выход из приложения: Вы действительно хотите выйти?", output);
            var afterExit = output.Substring(output.LastIndexOf("> y"));
            Assert.Contains("=== Вход === (LoginPage)", afterExit);
            Assert.DoesNotContain("modal", afterExit);
            // Logout leaves an empty string in the preference rather than deleting the key, which
            // the cast and Equal rely on.
            Assert.Equal("", (string)AppTests.Preferences(home)["KEY_TICKET"]);
        }

        [Fact]
        public async Task a_crash_is_reported_to_the_server_and_the_exception_page_opens()
        {
            // Without a registered provider nothing would send the report, since the test process
            // never starts the head's activity.
            registerCrashReportProvider();
            // Reports already on the server are counted so that only ones added by this test are
            // searched.
            var reports = _fixture.Server.State.CrashReports.Count;

            // A fresh GUID in the message lets the search match this crash only.
            dropFaultedTask("crash " + Guid.NewGuid().ToString("N"), out var message);
            // The exception is reported when the collector finalizes the task, and the report is sent after that.
            Func<bool> reported = () => _fixture.Server.State.CrashReports.ToArray().Skip(reports).Any(r => r.Report.Contains(message));
            // Up to 100 rounds of about 100 ms each; every round forces a collection and runs
            // pending finalizers so the dropped task's exception is raised.
            for (var i = 0; i < 100 && !reported(); i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Thread.Sleep(100);
            }

            Assert.True(reported());
            Assert.IsType<ExceptionPage>(await waitForModal<ExceptionPage>());
            // Popped on the main thread so later tests don't find this page on top of the modal
            // stack.
            await ServerFixture.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync());
        }

        [Fact]
        public async Task a_call_that_cannot_reach_the_server_opens_the_no_network_page()
        {
            // Points the service URL at a loopback address so the call fails to connect.
            Settings.Url = "http://127.0.0.1:9/ws/webservice.asmx";
            try
            {
                // GetProperties is expected to return null rather than throw when the server can't
                // be reached.
                Assert.Null(await PropertiesRepository.GetProperties());
            }
            finally
            {
                Settings.Url = _fixture.Server.ServiceUrl;
            }

            Assert.IsType<NetworkConnectionError>(await waitForModal<NetworkConnectionError>());
            await ServerFixture.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync());
        }

        /// <summary>
        /// A background task fails and nobody looks at it; its exception surfaces when it is collected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void dropFaultedTask(string text, out string message)
        {
            // The message is handed back through the out parameter, so the caller has it without
            // keeping any reference to the task.
            message = text;
            // Waiting on the handle instead of calling Wait or reading Result lets the task finish
            // without its exception being observed; once the method returns and the task is
            // unreachable, finalizing it reports the exception as unobserved.
            var task = Task.Run(() => throw new InvalidOperationException(text));
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
        }

        /// <summary>
        /// The head registers its crash report provider when its activity starts, which the test
        /// process does not run.
        /// </summary>
        private static void registerCrashReportProvider()
        {
            // Registered at most once per process, since several tests or runs may reach here.
            if (DependencyService.Get<ICrashReportProvider>() != null)
                return;
            // The head assembly is loaded from its path, and the provider is built by reflection
            // through its parameterless constructor.
            var head = Assembly.LoadFrom(ServerFixture.Head);
            DependencyService.RegisterSingleton((ICrashReportProvider)Activator.CreateInstance(head.GetType("Common.CoreDroid.CrashReportProvider")));
        }

        /// <summary>
        /// Polls the top modal page up to 100 times, about 100 ms apart, and returns whatever is on
        /// top at the end, or null when there is no main page or no modal page, so a caller's
        /// IsType check fails with the page actually found.
        /// </summary>
        private static async Task<Page> waitForModal<T>() where T : Page
        {
            Page top = null;
            for (var i = 0; i < 100 && !(top is T); i++)
            {
                await ServerFixture.OnMain(() =>
                {
                    // Read inside OnMain because the navigation stack belongs to the main thread.
                    top = Application.Current.MainPage?.Navigation.ModalStack.LastOrDefault();
                    return Task.CompletedTask;
                });
                if (!(top is T))
                    Thread.Sleep(100);
            }
            return top;
        }
    }
}
