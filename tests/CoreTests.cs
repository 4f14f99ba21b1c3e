using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.CoreStandard;
using Common.CoreStandard.Converters;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Common.CoreStandard.Tools.RequestHandling;
using Common.CoreStandard.WebService;
using Xunit;

namespace DM.Tests
{
    [Collection("server")]
    public class CoreTests
    {
        private readonly ServerFixture _fixture;

        public CoreTests(ServerFixture fixture)
        {
            _fixture = fixture;
            // Settings.Url is static and shared by every test in the run, so each test class
            // points it back at the shared server before its tests start.
            Settings.Url = fixture.Server.ServiceUrl;
        }

        [Fact]
        public async Task A_bare_host_is_expanded_to_the_service_url_that_answers()
        {
            var host = new Uri(_fixture.Server.BaseUrl).Authority;

            var found = await ConnectionHelper.CheckConnection(host);

            Assert.Equal("http://" + host + "/ws/webservice.asmx", found);
            // A URL that answers also becomes the stored Settings.Url.
            Assert.Equal(found, Settings.Url);
        }

        [Fact]
        public async Task An_unreachable_server_gives_no_url_and_keeps_the_previous_one()
        {
            // Nothing answers at this address, so the result is null and Settings.Url must stay as
            // the constructor set it.
            var found = await ConnectionHelper.CheckConnection("http://127.0.0.1:9/ws/webservice.asmx");

            Assert.Null(found);
            Assert.Equal(_fixture.Server.ServiceUrl, Settings.Url);
        }

        [Fact]
        public async Task Sign_in_gives_the_servers_reason_or_a_session_that_later_calls_use()
        {
            // Logging out first means a ticket left by an earlier test cannot make the failed
            // sign-in look like a session.
            LoginHelper.Logout();
            var wrong = await LoginHelper.Login("ivanov", "wrong");
            Assert.False(wrong.Success);
            Assert.False(string.IsNullOrEmpty(wrong.FailReason));
            // Without a session the contacts call returns null rather than throwing.
            Assert.Null(await ContactsRepository.UpdateContacts(new List<string> { "ivanov" }, true, false));

            var right = await LoginHelper.Login("ivanov", "1111");
            Assert.True(right.Success);
            Assert.Equal(right.Ticket, Settings.Ticket);
            var contacts = await ContactsRepository.UpdateContacts(new List<string> { "ivanov" }, true, false);
            Assert.Equal("Иванов Иван Иванович", contacts[0].Name);
        }

        [Fact]
        public void A_request_result_is_null_failed_or_done()
        {
            // With no RequestResult at all, the result counts as null rather than failed.
            Assert.True(RequestHandler.HandleRequestResult(new RequestHandlingParameters()).IsNull);

            var failed = RequestHandler.HandleRequestResult(new RequestHandlingParameters { RequestResult = new RequestResult { Success = false, ErrorMessage = "x" } });
            Assert.True(failed.HasError);

            var done = RequestHandler.HandleRequestResult(new RequestHandlingParameters { RequestResult = new RequestResult { Success = true } });
            Assert.False(done.HasError);
            Assert.False(done.IsNull);
        }

        [Fact]
        public void A_missing_date_shows_as_not_specified()
        {
            var converter = new DateToFullStringWithoutSeconds();

            Assert.Equal(Common.CoreStandard.Properties.Resources.NotSpecified, converter.Convert(null, typeof(string), null, null));
            Assert.Equal(Common.CoreStandard.Properties.Resources.NotSpecified, converter.Convert(DateTime.MinValue, typeof(string), null, null));
            Assert.NotEqual(Common.CoreStandard.Properties.Resources.NotSpecified, converter.Convert(new DateTime(2020, 4, 1, 10, 30, 0), typeof(string), null, null));
        }
    }
}
