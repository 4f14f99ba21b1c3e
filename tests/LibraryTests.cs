using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Common.CoreStandard.View;
using Common.CoreStandard.WebService;
using Realms;
using Xamarin.Forms;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// The public calls of the 001 library that DM does not make: each test is a short
    /// example of the library's use, as an app built on it makes the call, against the server stand-in.
    /// </summary>
    [Collection("server")]
    public class LibraryTests
    {
        private readonly ServerFixture _fixture;

        public LibraryTests(ServerFixture fixture)
        {
            _fixture = fixture;
            Settings.Url = fixture.Server.ServiceUrl;
            // Runs for every test, but registration happens only once per process.
            registerPlatformServices();
        }

        [Fact]
        public async Task choose_one_user_and_several_users()
        {
            await LoginHelper.Login("ivanov", "1111");
            var contacts = await ContactsRepository.UpdateContacts(new List<string> { "u1", "u2", "u3" }, false, false);
            var users = new ObservableCollectionFast<User>(contacts.Select(c => new User { Id = c.UserId, Name = c.Name }));
            User chosen = null;
            ObservableCollection<User> several = null, severalModified = null;

            await ServerFixture.OnMain(async () =>
            {
                var navigation = new NavigationPage(new ContentPage());

                var one = new ChooseUserPage(users, "Исполнитель");
                one.OnUserChoosed += (sender, e) => chosen = e.CurrentUser;
                await navigation.PushAsync(one);
                // "Пет" matches only one of the three users. Filtering finishes later, so the test
                // polls.
                one.FindByName<Entry>("filterEntry").Text = "Пет";
                await until(() => one.ViewModel.FilteredUsers.Count == 1);
                one.FindByName<ListView>("usersListView").SelectedItem = one.ViewModel.FilteredUsers[0];

                // u1 starts out selected, so picking u3 gives u1 then u3.
                var many = new ChooseUsersPage(users, new ObservableCollection<User> { users[0] }, "Согласующие");
                many.OnUsersChoosed += (sender, e) => several = e.SelectedItems;
                await navigation.PushAsync(many);
                ((IPageController)many).SendAppearing();
                many.FindByName<ListView>("usersListView").SelectedItem = many.ViewModel.FilteredUsers.First(u => u.Id == "u3");
                ((IMenuItemController)many.ToolbarItems[0]).Activate();

                var modified = new ChooseUsersPageModified(users, null, "Наблюдатели");
                modified.OnUsersChoosed += (sender, e) => severalModified = e.SelectedItems;
                await navigation.PushAsync(modified);
                modified.FindByName<SearchBar>("searchBar").Text = "Ив";
                await until(() => modified.ViewModel.FilteredUsers.Count == 1);
                modified.FindByName<ListView>("usersListView").SelectedItem = modified.ViewModel.FilteredUsers[0];
                // Once a user is picked, the list widens back to all three. The second pick waits
                // for that.
                await until(() => modified.ViewModel.FilteredUsers.Count == 3);
                modified.FindByName<ListView>("usersListView").SelectedItem = modified.ViewModel.FilteredUsers.First(u => u.Id == "u2");
                ((IMenuItemController)modified.ToolbarItems[0]).Activate();
                // All three pages close themselves after a choice, leaving only the root page.
                await until(() => navigation.Navigation.NavigationStack.Count == 1);
            });

            Assert.Equal("Петрова Анна Сергеевна", chosen.Name);
            Assert.Equal(new[] { "u1", "u3" }, several.Select(u => u.Id));
            Assert.Equal(new[] { "u1", "u2" }, severalModified.Select(u => u.Id));
        }

        [Fact]
        public async Task the_pdf_viewer_and_the_image_viewer_save_a_copy()
        {
            var pdf = Path.Combine(ServerFixture.Root, "stubs", "WebService", "files", "letter.pdf");
            var image = Path.Combine(ServerFixture.Root, "004_DMDroid", "Resources", "drawable", "LargeIcon.png");
            var temp = await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath();
            // The current culture is kept here and set again on the main thread at the end, so
            // later tests format text as before.
            var culture = CultureInfo.CurrentCulture;
            string savedImage = null;

            await ServerFixture.OnMain(async () =>
            {
                var navigation = new NavigationPage(new ContentPage());

                var pdfPage = new PdfViewerPage("Письмо 15-3", "letter-copy.pdf", pdf);
                await navigation.Navigation.PushModalAsync(pdfPage);
                ((IPageController)pdfPage).SendAppearing();
                pdfPage.FindByName<Syncfusion.SfPdfViewer.XForms.SfPdfViewer>("pdfViewerControl").SaveDocument();
                // The test waits until the length matches, because the file can exist before it is
                // fully written.
                await until(() => File.Exists(Path.Combine(temp, "letter-copy.pdf")) && new FileInfo(Path.Combine(temp, "letter-copy.pdf")).Length == new FileInfo(pdf).Length);
                ((IMenuItemController)pdfPage.ToolbarItems[0]).Activate();

                var imagePage = new ImageViewerPage("Снимок", "shot-copy.png", image);
                await navigation.Navigation.PushModalAsync(imagePage);
                await imagePage.FindByName<Syncfusion.SfImageEditor.XForms.SfImageEditor>("imageViewerControl").Save();
                // The viewer's path changes only once the copy is saved.
                await until(() => imagePage.ViewModel.ImagePath != image);
                savedImage = imagePage.ViewModel.ImagePath;
                ((IMenuItemController)imagePage.ToolbarItems[0]).Activate();
                DependencyService.Get<ILocalize>().SetLocale(culture.Name);
            });

            Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(Path.Combine(temp, "letter-copy.pdf")));
            Assert.Equal(Path.Combine(temp, "shot-copy.png"), savedImage);
            Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(savedImage));
        }

        [Fact]
        public async Task contacts_and_user_parameters()
        {
            await LoginHelper.Login("ivanov", "1111");

            var contacts = await ContactsRepository.UpdateContacts(new List<string> { "petrova", "sidorov" }, true, true);
            var parameters = await UserRepository.GetUserParameters("sidorov");

            Assert.Equal(new[] { "Петрова Анна Сергеевна", "Сидоров Пётр Олегович" }, contacts.Select(c => c.Name));
            Assert.Equal("+380 44 000 01 02", contacts[0].Phone);
            Assert.Equal("sidorov@example.com", parameters["EMAIL"]);
        }

        [Fact]
        public async Task gps_device_login_and_position_post()
        {
            await LoginHelper.Login("ivanov", "1111");

            var tracking = await LocationRepository.GetTrackingParameters("02:00:00:00:00:29");
            await LocationRepository.TrackLocation(tracking.Id, 50.4501, 30.5234, tracking.Url);

            Assert.Equal(_fixture.Server.BaseUrl + "/ws/gps.ashx", tracking.Url);
            // The server writes Devices on its own threads, so reads take its lock.
            lock (_fixture.Server.State.Lock)
            {
                var device = _fixture.Server.State.Devices.Single(d => d.Id == tracking.Id);
                Assert.Equal("u1", device.UserId);
                Assert.Equal(50.4501, device.Positions.Last().Latitude);
                Assert.Equal(30.5234, device.Positions.Last().Longitude);
            }
        }

        [Fact]
        public async Task camera_and_gallery_capture_and_ocr_upload()
        {
            await LoginHelper.Login("ivanov", "1111");
            var picture = Path.Combine(ServerFixture.Root, "004_DMDroid", "Resources", "drawable", "LargeIcon.png");
            var ask = UserDialogs.Ask;
            // Ask is swapped so the camera and gallery get this file instead of a prompt. The
            // finally restores it for the other tests.
            UserDialogs.Ask = prompt => Task.FromResult(picture);
            try
            {
                var photo = await CameraService.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions());
                var picked = await CameraService.PickPhotoAsync();
                var recognized = await AttachmentHelper.UploadForOcrRecognizeText("INVENTORY-7", "42", photo.Path);

                // A photo is copied under DM_HOME/files/Pictures with an IMG_ name, while a picked
                // file keeps its own path.
                Assert.StartsWith(Path.Combine(Environment.GetEnvironmentVariable("DM_HOME"), "files", "Pictures", "IMG_"), photo.Path);
                Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(photo.Path));
                Assert.Equal(picture, picked.Path);
                Assert.True(recognized);
                lock (_fixture.Server.State.Lock)
                {
                    var request = _fixture.Server.State.OcrRequests.Last();
                    Assert.Equal(("INVENTORY-7", "42", Path.GetFileName(photo.Path)), (request.ProcessId, request.ItemId, request.FileName));
                    Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(_fixture.Server.State.FindFile(request.StoredName)));
                }
            }
            finally
            {
                UserDialogs.Ask = ask;
            }
        }

        [Fact]
        public void crypt_encrypts_and_decrypts_a_string_with_a_password()
        {
            var encrypted = Crypt.Encrypt("Пароль к ключу: 1234", "секрет");

            // The same text and password encrypt differently each time, yet each result still
            // decrypts.
            Assert.NotEqual(encrypted, Crypt.Encrypt("Пароль к ключу: 1234", "секрет"));
            Assert.Equal("Пароль к ключу: 1234", Crypt.Decrypt(encrypted, "секрет"));
            // A wrong password throws instead of returning other text.
            Assert.ThrowsAny<Exception>(() => Crypt.Decrypt(encrypted, "другой"));
        }

        [Fact]
        public void the_realm_repository_writes_finds_retrieves_and_deletes()
        {
            var repository = new NoteRepository();

            // Add must run inside Write, because Realm only accepts changes within a write
            // transaction. Write returns true once that transaction succeeds.
            Assert.True(repository.Write(() => repository.Add(new Note { Id = "n1", Text = "Позвонить в ООО «Ромашка»" })));
            Assert.True(repository.Write(() => repository.Add(new Note { Id = "n2", Text = "Подписать договор" })));
            Assert.True(repository.Find("n2", out Note found));
            Assert.True(repository.TryRetrieve<Note>(n => n.Text.StartsWith("Позвонить"), out var calls));
            Assert.True(repository.Delete(found));
            Assert.True(repository.TryRetrieve<Note>(out var left));

            Assert.Equal("Подписать договор", found.Text);
            Assert.Equal("n1", calls.Single().Id);
            Assert.Equal(new[] { "n1" }, left.Select(n => n.Id));
        }

        [Fact]
        public void the_analytics_tracker_records_events()
        {
            Settings.IsLoggingEnabled = true;

            FirebaseTracker.SendEvent("DocumentOpened", "TASKID", "5");

            var log = Plugin.SimpleLogger.CrossSimpleLogger.Current.GetAllLogContent();
            // Logging is turned off again before the assert, so a failure cannot leave it on for
            // later tests.
            Settings.IsLoggingEnabled = false;
            Assert.Contains("Analytics: DocumentOpened - TASKID=5", log);
        }

        [Fact]
        public async Task the_event_log_is_uploaded_as_an_attachment_of_the_app()
        {
            await LoginHelper.Login("ivanov", "1111");
            Settings.IsLoggingEnabled = true;
            LogHelper.WriteToLog("LibraryTests", "a line of the event log");

            var uploaded = await LogHelper.SendLastLogAsAttachment(ApplicationBase.Current.AppId);

            Settings.IsLoggingEnabled = false;
            Assert.True(uploaded);
            Assert.Contains(_fixture.Server.State.ObjectAttachments, a => a.Table == "WEBAPPS" && a.KeyValue == ApplicationBase.Current.AppId);
        }

        [Fact]
        public async Task an_attachment_opens_by_table_and_key()
        {
            await LoginHelper.Login("ivanov", "1111");

            await AttachmentHelper.Open("INDOC", "1001", 2);

            // The open folder can hold files from earlier tests, so the newest .txt is taken.
            var opened = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("DM_HOME"), "open"), "*.txt")
                .OrderBy(File.GetLastWriteTime).Last();
            Assert.Equal(File.ReadAllText(Path.Combine(ServerFixture.Root, "stubs", "WebService", "files", "note.txt")), File.ReadAllText(opened));
        }

        public class Note : RealmObject
        {
            public string Id { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// A repository of the app's own objects over the library's base.
        /// </summary>
        private class NoteRepository : RealmRepositoryBase
        {
            public void Add(Note note)
            {
                // Valid only inside a write transaction, such as the one Write opens.
                Realm.Add(note);
            }
        }

        private static async Task until(Func<bool> done)
        {
            // Up to 100 tries 50 ms apart, about 5 s in all. The last check fails the test if the
            // state never came.
            for (var i = 0; i < 100 && !done(); i++)
                await Task.Delay(50);
            Assert.True(done());
        }

        /// <summary>
        /// The head registers these when its activity starts, which the test process does not run.
        /// </summary>
        private static void registerPlatformServices()
        {
            // DependencyService.Get returns null until something is registered, so later
            // constructions return here.
            if (DependencyService.Get<IFileSystemHelper>() != null)
                return;
            // The types are looked up by name. A wrong name gives null, and CreateInstance then
            // throws.
            var head = Assembly.LoadFrom(ServerFixture.Head);
            DependencyService.RegisterSingleton((IFileUploader)Activator.CreateInstance(head.GetType("Common.CoreDroid.FileUploader")));
            DependencyService.RegisterSingleton((ILocalize)Activator.CreateInstance(head.GetType("Common.CoreDroid.Localize")));
            DependencyService.RegisterSingleton((IFirebaseAnalytics)Activator.CreateInstance(head.GetType("Common.CoreDroid.FirebaseAnalytics")));
            DependencyService.RegisterSingleton((IFileSystemHelper)Activator.CreateInstance(head.GetType("Common.CoreDroid.FileSystemHelper")));
        }
    }
}
