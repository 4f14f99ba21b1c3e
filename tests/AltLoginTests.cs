using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Repository;
using Common.CoreStandard.WebService;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using WebService;
using Xunit;

namespace DM.Tests
{
    /// <summary>
    /// The client certificate of a connection and the sign-ins other than by password,
    /// run from the app's start against the server stand-in.
    /// </summary>
    [Collection("server")]
    public class AltLoginTests
    {
        private readonly ServerFixture _fixture;

        public AltLoginTests(ServerFixture fixture)
        {
            _fixture = fixture;
            // Settings.Url is static, so each test points it at the shared server; the direct
            // repository calls in the second test go there.
            Settings.Url = fixture.Server.ServiceUrl;
        }

        [Fact]
        public void sign_in_by_a_temporary_password_sent_by_sms()
        {
            var state = _fixture.Server.State;
            // Taken before anything runs, so sentSince and the session check count only what this
            // test caused, not messages or sessions other tests left on the shared server.
            var started = DateTime.Now;
            using (var app = new AppProcess())
            {
                // The asserts below show that this script asks for a temporary password by SMS to
                // +380 44 000 01 01.
                app.Send(AppTests.Link(_fixture.Server.BaseUrl) + "tab 1\ntap 6\ntype 1 +380 44 000 01 01\ntap 2\n");
                var sms = sentSince(state, started);
                // The temporary password is the last six characters of the SMS text: a text ending
                // in "code 482913" gives "482913".
                var password = sms.Text.Substring(sms.Text.Length - 6);
                // The first try is always wrong: "111111" when the real code is "000000",
                // otherwise "000000". This makes the wrong-password message appear before the real
                // code is typed.
                app.Send("type 3 " + (password == "000000" ? "111111" : "000000") + "\ntap 4\ntype 3 " + password + "\ntap 4\n");
                var output = app.Quit();

                Assert.Equal("sms", sms.Channel);
                Assert.Equal("+380 44 000 01 01", sms.To);
                Assert.Contains("Временный пароль отправлен по SMS на номер +380 44 000 01 01.", output);
                Assert.Contains("Неверный временный пароль.", output);
                // Only output after the last "> tap 4" (the real code) is searched, so the list
                // must open after the right password, not after the wrong one.
                Assert.Contains("(DocsListPage", output.Substring(output.LastIndexOf("> tap 4")));
                lock (state.Lock)
                {
                    Assert.Contains(state.Sessions.Values, s => s.UserId == "u1" && s.Started >= started);
                }
            }
        }

        [Fact]
        public async Task A_password_sign_in_with_a_second_factor_opens_the_session_only_after_the_temporary_password()
        {
            var state = _fixture.Server.State;
            var started = DateTime.Now;
            // The sign-out makes the IsAutenticated check below depend on this login alone, not on
            // a session an earlier test left.
            LoginHelper.Logout();

            var login = await LoginHelper.Login("tkachenko", "4444");
            var sms = sentSince(state, started);
            // The provisional ticket from the first step goes with CheckTempPassword. The asserts
            // show the server never makes it a session; the session is under right.Ticket.
            Settings.Ticket = login.Ticket;
            var wrong = LoginHelper.ToLoginInfo(await AltLoginRepository.CheckTempPassword("x"));
            var right = LoginHelper.ToLoginInfo(await AltLoginRepository.CheckTempPassword(sms.Text.Substring(sms.Text.Length - 6)));

            Assert.True(login.TempPasswordRequired);
            Assert.False(Settings.IsAutenticated);
            Assert.Equal("+380 44 000 01 04", sms.To);
            Assert.False(wrong.Success);
            Assert.True(right.Success);
            lock (state.Lock)
            {
                Assert.DoesNotContain(login.Ticket, state.Sessions.Keys);
                Assert.Equal("u4", state.Sessions[right.Ticket].UserId);
            }
        }

        [Fact]
        public void sign_in_with_a_google_or_facebook_account_of_a_user()
        {
            var state = _fixture.Server.State;
            var started = DateTime.Now;

            // The lines after "tap 9" and "tap 8" answer the stub presenter's account question.
            // The first is an address no user has (the Facebook toast); the second belongs to u3
            // (the Google sign-in).
            var output = AppTests.RunApp(AppTests.Link(_fixture.Server.BaseUrl) + "tab 1\ntap 9\nnobody@example.com\ntap 8\nsidorov@example.com\nquit\n");

            Assert.Contains("[toast] Учётная запись Facebook nobody@example.com не связана ни с одним пользователем.", output);
            Assert.Contains("[sign-in] https://accounts.google.com/o/oauth2/auth", output);
            Assert.Contains("(DocsListPage", output.Substring(output.LastIndexOf("> tap 8")));
            lock (state.Lock)
            {
                Assert.Contains(state.Sessions.Values, s => s.UserId == "u3" && s.Started >= started);
            }
        }

        [Fact]
        public async Task a_connection_with_a_client_certificate_reaches_the_port_that_wants_one()
        {
            // A unique folder per run keeps certificates and the app's home apart from other runs;
            // it is deleted in the finally block.
            var dir = Path.Combine(Path.GetTempPath(), "dm-certs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            makeCertificates(dir);
            // Port 0 lets the system choose free ports; the real addresses are read after the
            // start. With --client-ca, the TLS port asks for a client certificate issued by
            // ca.pem.
            var server = StubServer.Create(new[]
            {
                "--urls", "http://127.0.0.1:0", "--data", ServerFixture.DataFile,
                "--tls-url", "https://127.0.0.1:0", "--tls-cert", Path.Combine(dir, "server.pem"), "--client-ca", Path.Combine(dir, "ca.pem"),
            });
            await server.StartAsync();
            try
            {
                var addresses = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
                var plain = addresses.First(a => a.StartsWith("http:"));
                var secure = addresses.First(a => a.StartsWith("https:")) + "/ws/webservice.asmx";
                var home = Path.Combine(dir, "home");

                string output;
                // The app gets its own home folder. SSL_CERT_FILE points at ca.pem so it trusts
                // the server certificate the test CA issued.
                using (var app = new AppProcess(home, new Dictionary<string, string> { { "SSL_CERT_FILE", Path.Combine(dir, "ca.pem") } }))
                {
                    // The script first connects to the secure URL without a certificate, then
                    // turns the certificate on and picks ivanov.pfx with its passphrase. It
                    // connects again and signs in as ivanov.
                    app.Send(AppTests.Link(plain) + "row 1\ntype 2 " + secure + "\ntoolbar 1\ntoggle 3\ntap 4\n" + Path.Combine(dir, "ivanov.pfx")
                        + "\nsecret\ntoolbar 1\ntab 1\ntype 1 ivanov\ntype 2 1111\ntap 5\n");
                    output = app.Quit();
                }

                // Substring takes a start and a length, so this is the output from the first ">
                // toolbar 1" up to "> toggle 3", the attempt without a certificate.
                var withoutCertificate = output.Substring(output.IndexOf("> toolbar 1"), output.IndexOf("> toggle 3") - output.IndexOf("> toolbar 1"));
                Assert.Contains("[toast] Невозможно подключиться к серверу приложения. " + secure, withoutCertificate);
                var afterConnect = output.Substring(output.LastIndexOf("> toolbar 1"));
                Assert.Contains("[toast] Подключение удалось успешно.", afterConnect);
                Assert.Contains("| " + secure, afterConnect);
                Assert.Contains("(DocsListPage", output.Substring(output.LastIndexOf("> tap 5")));
                // The chosen certificate is saved under the app's home, tied to the server URL.
                var saved = File.ReadAllText(Path.Combine(home, "files", "client_certificates.json"));
                Assert.Contains("\"SERVERURL\":\"" + secure + "\"", saved);
                Assert.Contains("\"FILENAME\":\"ivanov.pfx\"", saved);
            }
            finally
            {
                // Runs even when an assert fails, so the extra server stops and the certificate
                // folder goes.
                await server.StopAsync();
                await server.DisposeAsync();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The first message the server sent since then (waits for it up to a minute).
        /// </summary>
        internal static SentMessage sentSince(ServerState state, DateTime since)
        {
            // Checks every 100 ms, up to 600 times. The sleep is outside the lock, so the server
            // can add the message in between.
            for (var waited = 0; waited < 60000; waited += 100)
            {
                lock (state.Lock)
                {
                    // Returns the first message in outbox order sent at or after since, not the
                    // newest.
                    var message = state.Outbox.FirstOrDefault(m => m.Sent >= since);
                    if (message != null)
                        return message;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("The server sent nothing.");
        }

        /// <summary>
        /// A CA, the server's certificate for 127.0.0.1 (server.pem with its key) and Иванов's client
        /// certificate (ivanov.pfx, passphrase "secret"), as an administrator makes them.
        /// </summary>
        private static void makeCertificates(string dir)
        {
            // Validity starts a day back, so a small clock difference cannot make a certificate
            // not yet valid.
            var now = DateTimeOffset.Now;
            using (var caKey = RSA.Create(2048))
            using (var serverKey = RSA.Create(2048))
            using (var clientKey = RSA.Create(2048))
            {
                var caRequest = new CertificateRequest("CN=DM test CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // Marks a CA with no path-length limit. KeyCertSign lets it sign the two
                // certificates below.
                caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
                using (var ca = caRequest.CreateSelfSigned(now.AddDays(-1), now.AddDays(30)))
                {
                    File.WriteAllText(Path.Combine(dir, "ca.pem"), ca.ExportCertificatePem());

                    var serverRequest = new CertificateRequest("CN=127.0.0.1", serverKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddIpAddress(System.Net.IPAddress.Loopback);
                    serverRequest.CertificateExtensions.Add(names.Build());
                    // Ends a day before the CA, since CertificateRequest.Create throws when a
                    // certificate outlives its issuer. Serials 1 and 2 keep the two issued
                    // certificates distinct.
                    using (var serverCertificate = serverRequest.Create(ca, now.AddDays(-1), now.AddDays(29), new byte[] { 1 }))
                    {
                        // server.pem holds the certificate followed by its PKCS#8 private key.
                        File.WriteAllText(Path.Combine(dir, "server.pem"), serverCertificate.ExportCertificatePem() + "\n" + serverKey.ExportPkcs8PrivateKeyPem());
                    }

                    var clientRequest = new CertificateRequest("CN=ivanov", clientKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    using (var clientCertificate = clientRequest.Create(ca, now.AddDays(-1), now.AddDays(29), new byte[] { 2 }))
                    using (var withKey = clientCertificate.CopyWithPrivateKey(clientKey))
                    {
                        File.WriteAllBytes(Path.Combine(dir, "ivanov.pfx"), withKey.Export(X509ContentType.Pfx, "secret"));
                    }
                }
            }
        }
    }
}
