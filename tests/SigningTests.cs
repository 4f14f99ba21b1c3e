/*
 * Generates real test keys once per run with a shell script and registers each user's certificate,
 * Mobile ID key and the CA with a server state. The tests then drive the app through typed command
 * scripts. They cover the settings, sign-in by key and by Mobile ID, secure connections and
 * signing attachments. They assert on the app's printed output, its saved preferences and the
 * server's sessions and signatures. Tests that add signatures use a fresh server from newServer.
 * The others share the fixture server, so they compare counts before and after rather than
 * absolute values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Common.EUSignDroid;
using Newtonsoft.Json.Linq;
using WebService;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// Test key material, made once per run by tests/make-key.sh (openssl): a test CA and the key files (PKCS#12,
    /// password KeyPassword) and USB tokens of Иванов and Ярошенко. The server knows their certificates and Mobile
    /// ID keys and the CA's certificate once Trust ran.
    /// </summary>
    public static class TestKeys
    {
        /// <summary>
        /// The one password for every generated PKCS#12 file. It is passed to make-key.sh and also
        /// typed into the app whenever a key file is opened.
        /// </summary>
        public const string KeyPassword = "пароль1";

        /// <summary>
        /// Runs only on the first read of Folder, so the script runs once per process for both
        /// users. Each run gets a fresh GUID-named temp folder, so parallel or repeated runs never
        /// share keys. If the script fails, the Assert throws inside the factory, and Lazy's
        /// default mode caches that exception, so every later read of Folder rethrows it.
        /// </summary>
        private static readonly Lazy<string> folder = new Lazy<string>(() =>
        {
            var dir = Path.Combine(Path.GetTempPath(), "dm-keys-" + Guid.NewGuid().ToString("N"));
            foreach (var user in new[] { ("ivanov", "Иванов Иван Иванович"), ("yaroshenko", "Ярошенко Ольга Петровна") })
            {
                // Only standard error is redirected, so it can go into the assertion message;
                // standard output is left alone.
                var start = new ProcessStartInfo("bash") { RedirectStandardError = true };
                // ArgumentList passes each value as a separate argument, so full names containing
                // spaces reach the script intact without any quoting.
                foreach (var arg in new[] { Path.Combine(ServerFixture.Root, "tests", "make-key.sh"), dir, user.Item1, user.Item2, KeyPassword })
                    start.ArgumentList.Add(arg);
                using (var process = Process.Start(start))
                {
                    // Standard error is read to the end before WaitForExit, which avoids a
                    // deadlock if the script fills the pipe buffer while the test is waiting.
                    var error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    Assert.True(process.ExitCode == 0, "make-key.sh: " + error);
                }
            }
            return dir;
        });

        public static string Folder => folder.Value;

        public static string KeyFile => Path.Combine(Folder, "ivanov.pfx");

        /// <summary>
        /// Is called from every test constructor and from newServer, so it must be safe to repeat.
        /// User fields are simply overwritten, and the CA is added only when it is absent. Users
        /// are matched by login, and a state without those logins is left unchanged.
        /// </summary>
        public static void Trust(ServerState state)
        {
            foreach (var user in state.Data.Users.Where(u => u.Login == "ivanov" || u.Login == "yaroshenko"))
            {
                user.Certificate = Convert.ToBase64String(X509CertificateLoader.LoadCertificateFromFile(Path.Combine(Folder, user.Login + ".crt")).RawData);
                // Drops the PEM armour lines that start with dashes and joins the rest, leaving
                // the key as one base64 string.
                user.MobileIdKey = string.Concat(File.ReadAllLines(Path.Combine(Folder, user.Login + ".key")).Where(l => !l.StartsWith("-----")));
            }
            var ca = Convert.ToBase64String(X509CertificateLoader.LoadCertificateFromFile(Path.Combine(Folder, "ca.crt")).RawData);
            if (!state.Data.Certification.CaCertificates.Contains(ca))
                state.Data.Certification.CaCertificates.Add(ca);
        }
    }

    /// <summary>
    /// The signing jobs (settings, sign-in by a signature, secure connection, signing documents),
    /// run from the app's start with the signing library's stand-in (stubs/euscp) against the server stand-in.
    /// </summary>
    [Collection("server")]
    public class SigningTests
    {
        private readonly ServerFixture _fixture;

        public SigningTests(ServerFixture fixture)
        {
            _fixture = fixture;
            // Runs once per test, because xUnit builds a new class instance for each test. It
            // keeps the shared server trusting the keys even if another test replaced its users.
            TestKeys.Trust(fixture.Server.State);
        }

        /// <summary>
        /// Signed in, the settings open: the CA list comes from the server.
        /// </summary>
        private string openSettings()
        {
            return openSettings(_fixture.Server, "ivanov", "1111");
        }

        private static string openSettings(RunningServer server, string login, string password)
        {
            // Extends the sign-in script: the menu, the first item, then the first row of the
            // menu, which opens the settings.
            return AppTests.SignIn(server, login, password) + "menu\ntap 1\nrow 1\n";
        }

        /// <summary>
        /// Signed in, the centre and the user's key file chosen in the settings (its password is kept for the
        /// session), back on the documents list.
        /// </summary>
        private static string chooseKey(RunningServer server, string login, string password)
        {
            // Picker 4 takes the first centre and picker 6 its first entry. The app then prompts
            // for a file path and a password, which are answered on the next two lines. The login
            // names the file, so each user loads their own key.
            return openSettings(server, login, password) + "pick 4 1\npick 6 1\n" + Path.Combine(TestKeys.Folder, login + ".pfx") + "\n"
                + TestKeys.KeyPassword + "\ntoolbar 1\nmenu\n";
        }

        /// <summary>
        /// Tests that add signatures or change documents use this fresh server, which keeps the
        /// shared fixture unchanged. Callers dispose of it with using.
        /// </summary>
        private static RunningServer newServer()
        {
            var server = AppTests.NewServer();
            TestKeys.Trust(server.State);
            return server;
        }

        private static byte[] fileOf(RunningServer server, Attachment attachment)
        {
            // These are the stored bytes of the attachment, the exact data a valid signature must
            // cover.
            return File.ReadAllBytes(server.State.FindFile(attachment.TempName));
        }

        /// <summary>
        /// A password sign-in that chooses the certification centre in the settings (the CA list is downloaded
        /// then), and a logout: the sign-in page shows again.
        /// </summary>
        private string chooseCentreAndLogOut()
        {
            // Row 2 of the menu with the y confirmation logs out. The following tests rely on the
            // sign-in page being shown afterwards.
            return openSettings() + "pick 4 1\ntoolbar 1\ntap 1\nrow 2\ny\n";
        }

        [Fact]
        public void settings_choose_the_centre_a_key_file_a_USB_token_offline_mode_the_language_and_keep_the_log()
        {
            // Each run gets a fresh home, so its preferences, log and key store start empty and
            // can be inspected afterwards.
            var home = AppTests.NewHome();
            Directory.CreateDirectory(home);
            // Describes one USB device whose descriptors come from the generated token file.
            // Vendor 1003 is 0x03EB and product 37633 is 0x9301, which gives the token label
            // asserted below.
            File.WriteAllText(Path.Combine(home, "usb.json"),
                "[{\"vendorId\": 1003, \"productId\": 37633, \"descriptorsFile\": \"" + Path.Combine(TestKeys.Folder, "ivanov.token") + "\"}]");
            var output = AppTests.RunApp(openSettings()
                + "pick 4 1\npick 6 1\n" + TestKeys.KeyFile + "\n" + TestKeys.KeyPassword + "\n"    // centre, key file
                + "toolbar 1\ntap 1\nrow 1\n"                                                        // closed and opened again
                + "toggle 8\ntoggle 11\ntoggle 16\n"                                                  // token, offline, log
                + "tap 17\n1\ntap 17\n2\ntap 17\n3\npick 2 3\n"                                      // copy, save, mail; English
                + "toolbar 1\ntap 1\nrow 1\nquit\n", home);                                          // the settings open again

            // Keeps the output from toggling the token on up to the next toggle. Splitting on the
            // message and subtracting one counts its occurrences, which must be exactly one.
            var token = output.Substring(output.IndexOf("> toggle 8"));
            Assert.Equal(1, token.Remove(token.IndexOf("> toggle 11")).Split("Reading hardware keys").Length - 1); // not by the closed page
            // Checks the last reopening, so the centre, key and token must have survived closing
            // the page.
            var last = output.Substring(output.LastIndexOf("> row 1"));
            Assert.Contains("picker Выберите центр сертификации: \"Тестовий ЦСК DM\"", last);
            Assert.Contains("picker Выберите ключ: \"IVANOV.PFX\"", last);
            Assert.Contains("cell: Ключ: | USB token 03EB:9301 #1", last);
            Assert.Contains("[alert] Файл сохранен: " + Path.Combine(home, "files", "Documents", "itlog.log"), output);
            Assert.Contains("[e-mail] Attachment: " + Path.Combine(home, "files", "Documents", "itlog.log"), output);
            var saved = AppTests.Preferences(home);
            Assert.Contains("Тестовий ЦСК DM", (string)saved["EUSettings.CertificationCenter"]);
            Assert.Equal("IVANOV.PFX", (string)saved["EUSettings.PrivateKeyName"]);
            Assert.Equal("True", (string)saved["EUSettings.UseHardwareKey"]);
            Assert.Contains("USB token 03EB:9301 #1", (string)saved["EUSettings.HardwareKey"]);
            Assert.Equal("True", (string)saved["EUSettings.IsOfflineMode"]);
            Assert.Equal("en", (string)saved["KEY_CULTURE"]);
            // A second run on the same home must start in English, because the culture saved as en
            // is read back on start.
            Assert.Contains("=== Sign in === (LoginPage)", AppTests.RunApp("quit\n", home));         // restarted: in English
            Assert.Contains("EDS ReadPrivateKeyBinary - End", File.ReadAllText(Path.Combine(home, "files", "Documents", "itlog.log")));
            Assert.True(File.Exists(Path.Combine(home, "files", "FenmeNix.EUKeys")));
        }

        [Fact]
        public void A_key_file_with_a_wrong_password_is_not_kept()
        {
            var home = AppTests.NewHome();
            // The key file is given the wrong password, so the load must fail.
            var output = AppTests.RunApp(openSettings() + "pick 4 1\npick 6 1\n" + TestKeys.KeyFile + "\nwrong\nquit\n", home);

            Assert.Contains("[alert] Личный ключ не загружен", output);
            // After the last alert the key picker is empty again, holding only its add entry.
            Assert.Contains("picker Выберите ключ: \"\"  { 1) Добавить новую настройку }", output.Substring(output.LastIndexOf("[alert]")));
            Assert.False(File.Exists(Path.Combine(home, "files", "FenmeNix.EUKeys")));
        }

        [Fact]
        public void sign_in_with_a_key_file_and_by_Mobile_ID_opens_the_main_page()
        {
            var home = AppTests.NewHome();
            // The fixture server is shared, so only the change in the session count is checked.
            var sessions = _fixture.Server.State.Sessions.Count;
            var output = AppTests.RunApp(chooseCentreAndLogOut()
                + "tab 1\ntap 10\ntap 4\n" + TestKeys.KeyFile + "\ntype 5 " + TestKeys.KeyPassword + "\ntap 6\n"
                + "menu\ntap 1\nrow 2\ny\ntab 1\ntap 10\ntoggle 1\npick 2 1\ntype 3 380440000101\ntap 4\nquit\n", home);

            // Substring takes a start and a length, so the length here is the distance to the
            // first menu command after that tap.
            var byKey = output.Substring(output.IndexOf("> tap 6"), output.IndexOf("> menu", output.IndexOf("> tap 6")) - output.IndexOf("> tap 6"));
            Assert.Contains("(DocsListPage, modal", byKey);
            Assert.Contains("(DocsListPage, modal", output.Substring(output.LastIndexOf("> tap 4")));
            // The password sign-in, the key's and Mobile ID's: each opened a session of Иванов.
            Assert.Equal(sessions + 3, _fixture.Server.State.Sessions.Count);
            // The ticket saved by the last sign-in must belong to a session of user u1.
            Assert.Equal("u1", _fixture.Server.State.Sessions[(string)AppTests.Preferences(home)["KEY_TICKET"]].UserId);
        }

        [Fact]
        public void a_secure_connection_with_a_key_tunnels_to_the_server_is_edited_and_disconnected()
        {
            var home = AppTests.NewHome();
            var port = new Uri(_fixture.Server.BaseUrl).Port;
            // Fields 1 to 4 are the title, host, port and service address, and picker 5 takes the
            // first centre. Taps 7 and 8 prompt for the key path and its password.
            Func<string, string, string, string> add = (title, address, login) => "toolbar 2\ntype 1 " + title + "\ntype 2 127.0.0.1\ntype 3 "
                + port + "\ntype 4 " + address + "\npick 5 1\ntap 7\n" + Path.Combine(TestKeys.Folder, login + ".pfx") + "\ntap 8\n" + TestKeys.KeyPassword + "\n";
            var output = AppTests.RunApp(openSettings() + "toolbar 1\ntap 1\nrow 2\ny\ntab 2\n" // the CA list only, no centre chosen
                + add("Защищённый", "http://127.0.0.1:8080/ws/webservice.asmx", "ivanov")                               // add: through the tunnel
                + add("Второй", "http://127.0.0.1:8082/ws/webservice.asmx", "yaroshenko")                               // another user's
                + "tab 1\ntype 1 yaroshenko\ntype 2 5555\ntap 5\nmenu\ntap 1\nrow 2\ny\n"                               // sign in through it
                + "tab 2\nrow 2\ntype 4 http://127.0.0.1:8081/ws/webservice.asmx\npick 5 2\ntap 8\n"                    // edit the first
                + TestKeys.KeyPassword + "\nquit\n", home);
            var restarted = AppTests.RunApp("tab 1\ntype 1 ivanov\ntype 2 1111\ntap 5\n" + TestKeys.KeyPassword         // through it after a restart
                + "\nmenu\ntap 1\nrow 2\ny\ntab 2\nrow 1\ntap 5\nquit\n", home);                                        // the plain address: disconnect

            // Both secure addresses added and the first edited; the plain one chosen again.
            Assert.Equal(3, output.Substring(output.IndexOf("> toolbar 2")).Split("[toast] Подключение удалось успешно.").Length - 1);
            Assert.Contains("(DocsListPage, modal", output.Substring(output.IndexOf("> tap 5", output.IndexOf("> toolbar 2"))));
            Assert.Contains("(DocsListPage, modal", restarted.Substring(0, restarted.IndexOf("> menu")));
            Assert.Contains("[toast] Подключение удалось успешно.", restarted);
            var saved = AppTests.Preferences(home);
            // Of the saved connections, the first secure one in array order is checked.
            var secure = JArray.Parse((string)saved["KEY_URLS"]).First(u => (bool)u["IsSecure"]);
            var tunnel = new Uri((string)secure["FullWebServiceUrl"]);
            // The saved service URL uses the tunnel's local port, never the server's port, so
            // requests go through the tunnel.
            Assert.Equal((int)secure["LocalPort"], tunnel.Port);
            Assert.NotEqual(port, tunnel.Port);
            // The edit chose centre 2, and its issuer is what was saved.
            Assert.Equal("Другий тестовий ЦСК", (string)secure["CertificationCenter"]["issuerCNs"][0]);
            Assert.Equal("IVANOV.PFX", ((string)secure["FileKeyName"]).ToUpperInvariant());
            // After disconnecting, the current address is the plain service URL again.
            Assert.Equal(_fixture.Server.ServiceUrl, (string)saved["KEY_URL"]);
        }
        [Fact]
        public void an_attachment_is_signed_and_its_signatures_listed_and_verified()
        {
            using (var server = newServer())
            {
                // Opens the document in row 5, then uses a long press on 7 to sign, lists and
                // opens the signatures.
                var output = AppTests.RunApp(chooseKey(server, "ivanov", "1111") + "row 5\nlong 7\nrow 2\nlong 7\nrow 3\ntap 3\nquit\n");

                Assert.Contains("[toast] Подпись создана", output);
                Assert.Contains("[2] row: Иванов Иван Иванович | ", output.Substring(output.LastIndexOf("> row 3")));
                Assert.Contains("award_green.png", output.Substring(output.LastIndexOf("> tap 3")));
                // Looks up attachment number 2 on the server, the one the script signed.
                var note = Signing.FindAttachment(server.State, 2).Attachment;
                var signature = server.State.Data.Signatures.Single(s => s.AttachmentId == note.Id);
                Assert.Equal("u1", signature.UserId);
                // The signature is checked against the stored file bytes, so it must cover exactly
                // that content.
                Assert.NotNull(Signing.Verify(signature.Sign, fileOf(server, note)));
                Assert.Equal("Иванов Иван Иванович", (string)signature.Params["FIO"]);
                Assert.Equal("Тестовий ЦСК DM", (string)signature.Params["KEYCENTER"]);
                Assert.Equal("+", (string)signature.Params["VERIFICATION"]);
                Assert.NotNull(signature.VerificationDate);
            }
        }

        [Fact]
        public void approving_signs_the_document_and_then_the_resolution()
        {
            using (var server = newServer())
            {
                // Ticks the document twice, once before and once after going back to it. After a
                // refresh the list must be empty.
                var output = AppTests.RunApp(chooseKey(server, "yaroshenko", "5555") + "row 5\ntap 16\ntap 17\nback\ntap 1\nrefresh 4\nrow 5\ntap 17\nquit\n");

                // The second tick, on the still-open document, must be refused because the task is
                // already finished.
                Assert.Contains("(MessagePage, popup)\n  Задача уже завершена.", output);  // the tick again on the still-open document
                Assert.Contains("Нет документов", output.Substring(output.LastIndexOf("> tap 17")));
                var doc = server.State.FindDoc("ORDER", "3002", "0");
                Assert.Equal("+", doc.Status);
                var order = doc.Attachments.Single(a => a.FileName == "Приказ 8.txt");
                var resolution = doc.Attachments.Single(a => a.FileName.StartsWith("Резолюция"));
                // Both the order and the generated resolution must carry a verifiable signature by
                // the signing user.
                foreach (var attachment in new[] { order, resolution })
                {
                    var signature = server.State.Data.Signatures.First(s => s.AttachmentId == attachment.Id);
                    Assert.NotNull(Signing.Verify(signature.Sign, fileOf(server, attachment)));
                    Assert.Equal("Ярошенко Ольга Петровна", (string)signature.Params["FIO"]);
                }
            }
        }

        [Fact]
        public void A_signature_over_other_data_fails_verification()
        {
            using (var server = newServer())
            {
                var letter = Signing.FindAttachment(server.State, 1).Attachment;
                var ivanov = server.State.FindUserByLogin("ivanov");
                // The entry is signed with Иванов's Mobile ID key, but over bytes other than the
                // letter's. The key is valid but the content does not match.
                var signature = new SignatureEntry
                {
                    Id = 1,
                    AttachmentId = letter.Id,
                    Sign = Signing.SignByMobileId(ivanov, Encoding.UTF8.GetBytes("other data")),
                    UserId = ivanov.Id,
                    DateAdd = DateTime.Now,
                };
                server.State.Data.Signatures.Add(signature);
                // Marks the letter as signed, so the app offers its signature list.
                letter.IsSign = true;

                var output = AppTests.RunApp(openSettings(server, "ivanov", "1111") + "pick 4 1\ntoolbar 1\nmenu\nrow 5\nlong 6\nrow 3\ntap 3\nquit\n");

                Assert.Contains("award_red.png", output.Substring(output.LastIndexOf("> tap 3")));
                // These assertions read the entry object added above, which is where the
                // verification result and date were written.
                Assert.Equal("-", (string)signature.Params["VERIFICATION"]);
                Assert.NotNull(signature.VerificationDate);
            }
        }

        [Fact]
        public void Strings_cross_to_the_library_in_cp1251_and_come_back()
        {
            // The true flag builds the buffer from the string for the library.
            var marshal = new IEUSignCP.EUMarshal("Подпись: Иванов И. И.", true);

            // cp1251 uses one byte per character, so the byte length equals the character count.
            Assert.Equal("Подпись: Иванов И. И.".Length, (int)marshal.DataLength);
            // The first character, П, is byte 0xCF in windows-1251. The bytes are therefore not
            // UTF-16 or UTF-8.
            Assert.Equal(0xCF, Marshal.ReadByte(marshal.DataPtr));
            Assert.Equal("Подпись: Иванов И. И.", marshal.GetStringData(false));
        }

        [Fact]
        public void A_buffer_the_library_returns_is_read_with_its_length()
        {
            // Five arbitrary bytes, including 0xFF, so a high byte must also come back unchanged.
            var data = new byte[] { 0x30, 0x82, 0x01, 0x00, 0xFF };
            var marshal = new IEUSignCP.EUMarshal(true);
            var libraryBuffer = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, libraryBuffer, data.Length);
            // Fills the two out slots as the library would: a pointer to its buffer, and that
            // buffer's length.
            Marshal.WriteIntPtr(marshal.DataPtr, libraryBuffer);
            Marshal.WriteIntPtr(marshal.BinaryDataLengthPtr, (IntPtr)data.Length);

            Assert.Equal(data, marshal.GetBinaryData(false));
            // The test allocated this buffer, so it frees it after reading.
            Marshal.FreeHGlobal(libraryBuffer);
        }
    }
}
