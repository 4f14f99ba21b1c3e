using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// The main page, document lists, search, the filter, the document view, attachments and comments,
    /// run from the app's start as ivanov. Jobs that change the server's data run against a
    /// server stand-in of their own.
    /// </summary>
    [Collection("server")]
    public class DocumentsTests
    {
        private readonly ServerFixture _fixture;

        public DocumentsTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Returns the text from "&gt; command" to the end of the output. If the command never
        /// appears, IndexOf gives -1 and Substring throws.
        /// </summary>
        private static string after(string output, string command, bool first = false)
        {
            return output.Substring(first ? output.IndexOf("> " + command + "\n", StringComparison.Ordinal)
                : output.LastIndexOf("> " + command + "\n", StringComparison.Ordinal));
        }

        /// <summary>
        /// What the app printed after the (last or first) command up to the next one.
        /// </summary>
        private static string between(string output, string command, bool first = false)
        {
            var text = after(output, command, first);
            // The search starts at 1 to skip the prompt that the text itself begins with.
            var next = text.IndexOf("\n> ", 1, StringComparison.Ordinal);
            // When no command follows, everything to the end counts.
            return next < 0 ? text : text.Substring(0, next);
        }

        [Fact]
        public void the_menu_shows_the_users_photo_and_name_and_the_folders_with_their_counts()
        {
            var output = AppTests.RunApp(AppTests.SignIn(_fixture.Server, "ivanov", "1111") + "menu\nquit\n");

            var menu = after(output, "menu");
            Assert.Contains("(image: " + _fixture.Server.BaseUrl + "/ws/getfile.ashx?file=ivanov.svg&folder=content)", menu);
            Assert.Contains("  Иванов Иван Иванович", menu);
            Assert.Contains("[2] row: На исполнение | 1", menu);
            Assert.Contains("[4] row: На контроле | 2", menu);
            // The line break right after the name shows that a folder with no documents prints no
            // "| count".
            Assert.Contains("[6] row: Мои документы\n", menu);
        }

        [Fact]
        public void a_folders_documents_are_listed_filtered_by_text_and_refreshed()
        {
            var output = AppTests.RunApp(AppTests.SignIn(_fixture.Server, "ivanov", "1111")
                + "menu\nrow 4\ntype 2 договор\nrefresh 4\nquit\n");

            Assert.Contains("квартале. | 1 / 0 | от:", between(output, "tap 5"));  // one sub-task, none done
            var folder = after(output, "row 4");
            Assert.Contains("2 rows", folder);
            Assert.Contains("Договор поставки № 42 | 01.06.2025", folder);
            Assert.Contains("Письмо № 15/3 от ООО «Ромашка» | 20.06.2025", folder);
            var filtered = after(output, "type 2 договор");
            Assert.Contains("1 row", filtered);
            // The check stops at "> refresh" because the refresh lists every document again.
            Assert.DoesNotContain("Письмо № 15/3", filtered.Substring(0, filtered.IndexOf("> refresh")));
            Assert.Contains("[loading] Загрузка папок...", after(output, "refresh 4"));
        }

        [Fact]
        public void the_search_on_all_documents_finds_them_on_the_server_and_closes_with_the_back_arrow()
        {
            var output = AppTests.RunApp(AppTests.SignIn(_fixture.Server, "ivanov", "1111")
                + "type 2 приказ\ntap 5\ntap 1\nquit\n");

            Assert.Contains("В текущем списке нет документов", after(output, "type 2 приказ"));
            var found = after(output, "tap 5");
            Assert.Contains("[1] tap: (left_white.png)", found);
            Assert.Contains("1 row", found);
            Assert.Contains("Приказ № 7 «Об отпусках» | 10.04.2025", found);
            var closed = after(output, "tap 1");
            Assert.Contains("[1] tap: (hamburger_white.png)", closed);
            Assert.Contains("Рассмотреть письмо", closed);
        }

        [Fact]
        public void the_filter_chooses_done_documents_a_period_and_tasks_on_control_and_a_helper_sees_the_tasks_of_the_user_she_helps()
        {
            // These tests change server data, so each one gets a fresh server and the shared one
            // stays as loaded from data.json.
            using (var server = AppTests.NewServer())
            {
                // Cleared so that petrova's sign-in goes straight to the main page, as ivanov's
                // does.
                server.State.FindUserByLogin("petrova").NeedChangePassword = false;
                var done = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111") + "tap 3\ntoggle 3\noutside\nmenu\nmenu\n"
                    + "tap 3\ntoggle 1\ntoggle 8\ndate 5 2025-05-21\noutside\nmenu\nquit\n");
                var helper = AppTests.RunApp(AppTests.SignIn(server, "petrova", "2222") + "tap 3\ntoggle 2\noutside\nquit\n");

                Assert.Contains("[2] switch: off (disabled)", after(done, "toggle 3"));
                // The script says "outside" twice, and the first one closes the done-documents
                // filter.
                Assert.Contains("Приказ № 7 «Об отпусках»", between(done, "outside", true));
                // The first "menu" shows the counts under the done filter. The last one, read
                // below, shows the counts after the period filter.
                Assert.Contains("[6] row: Мои документы | 1", between(done, "menu", true));
                var period = after(done, "menu");
                // The trailing line break pins the count to exactly 1, not a number that merely
                // starts with 1.
                Assert.Contains("[4] row: На контроле | 1\n", period);
                Assert.Contains("[2] row: На исполнение\n", period);
                Assert.Contains("Организовать совещание", between(helper, "tap 5"));
                Assert.DoesNotContain("Рассмотреть письмо", between(helper, "tap 5"));
                Assert.Contains("Рассмотреть письмо", between(helper, "outside"));
            }
        }

        [Fact]
        public void the_document_view_shows_details_moves_to_the_next_and_previous_and_opens_the_description_and_related_document()
        {
            using (var server = AppTests.NewServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "menu\nrow 4\nrow 5\ntap 3\ntap 11\nback\ntap 12\nback\ntap 2\ntap 7\nquit\n");

                var contract = after(output, "row 5");
                Assert.Contains("Договор поставки № 42", contract);
                Assert.Contains("Проверить договор", contract);
                Assert.Contains("[7] row: Основание Письмо № 15/3", contract);
                Assert.Contains("Договор проверен юристом.", contract);
                Assert.Contains("(file: contract.pdf)", contract);
                var next = after(output, "tap 3");
                Assert.Contains("Подготовить ответ", next);
                Assert.Contains("-- Задачи от меня --", next);
                Assert.Contains("Прошу рассмотреть в срок.", next);
                Assert.Contains("(HtmlDescriptionPage, modal)", after(output, "tap 11"));
                Assert.Contains("О поставке оборудования во втором квартале.", after(output, "tap 11"));
                Assert.Contains("(file: card-1001.pdf)", after(output, "tap 12"));
                Assert.Contains("Проверить договор", after(output, "tap 2"));
                var related = after(output, "tap 7");
                Assert.Contains("Письмо № 15/3 от ООО «Ромашка»", related);
                Assert.Contains("Подготовить проект ответа до 18.06.", related);
                // This is how DateTime.MinValue formats, so a missing date must never be printed
                // as a date.
                Assert.DoesNotContain("01.01.0001", output);
                // u1 is ivanov's id, and opening the document marks it read for him.
                Assert.Contains("u1", server.State.FindDoc("INDOC", "1001", "0").ReadBy);
            }
        }

        [Fact]
        public void attachments_are_previewed_saved_added_and_deleted()
        {
            using (var server = AppTests.NewServer())
            {
                var home = AppTests.NewHome();
                var folder = Directory.CreateDirectory(Path.Combine(home, "picked")).FullName;
                File.WriteAllText(Path.Combine(folder, "Ответ.txt"), "Проект ответа\n");
                // The lines after "row 1" and "tap 5" answer the app's prompts: a folder to save
                // into and a file to attach.
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "row 5\nlong 7\nrow 1\n" + folder + "\ntap 5\n" + Path.Combine(folder, "Ответ.txt") + "\nlong 8\nrow 3\nquit\n", home);

                var files = server.State.FilesFolder;
                Assert.Contains("(file: letter.pdf)", after(output, "row 5"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(files, "letter.pdf")), File.ReadAllBytes(Path.Combine(home, "files", "temp", "letter.pdf")));
                // The saved copy takes the attachment's shown name, not the server's stored name
                // note.txt.
                Assert.Equal(File.ReadAllBytes(Path.Combine(files, "note.txt")), File.ReadAllBytes(Path.Combine(folder, "Сопроводительная записка.txt")));
                Assert.Contains("[8] row: Ответ.txt", after(output, "tap 5"));
                Assert.Contains("[3] row: Удалить вложение", after(output, "long 8"));
                Assert.Contains("list: 2 rows", after(output, "row 3"));
                var doc = server.State.FindDoc("INDOC", "1001", "0");
                // The file added and then deleted leaves the document with its two original
                // attachments, while the upload itself stays in UploadFolder.
                Assert.Equal(new[] { "letter.pdf", "note.txt" }, doc.Attachments.Select(a => a.TempName));
                Assert.Contains(Directory.GetFiles(server.State.UploadFolder), f => File.ReadAllText(f) == "Проект ответа\n");
            }
        }

        [Fact]
        public void a_comment_is_kept_by_the_server_and_shown_when_the_task_is_opened_again()
        {
            using (var server = AppTests.NewServer())
            {
                var output = AppTests.RunApp(AppTests.SignIn(server, "ivanov", "1111")
                    + "menu\nrow 5\nrow 5\nrow 12\ntype 13 Буду на совещании.\ntap 14\nback\nrow 5\nquit\n");

                Assert.Contains("Иванов Иван Иванович | Буду на совещании.", after(output, "row 5"));
                // Task 104 is the one opened through "row 12".
                var comment = server.State.Data.Tasks.Single(t => t.Id == 104).Comments.Single();
                Assert.Equal("u1", comment.UserId);
                Assert.Equal("Буду на совещании.", comment.Text);
            }
        }
    }
}
