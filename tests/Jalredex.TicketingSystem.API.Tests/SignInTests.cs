/*
 * Exercises token sign-in and the user listing endpoints of a running API through a shared
 * ApiFixture, checking JSON bodies, HTTP status codes and a line in the API log.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    /// <summary>
    /// Tests in the Api collection share one fixture, with its seeded users and tokens.
    /// </summary>
    [Collection("Api")]
    public class SignInTests
    {
        private readonly ApiFixture _api;

        public SignInTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Posts the body without a token and returns only the parsed JSON, so callers read
        /// Authenticated and token from it.
        /// </summary>
        private JToken Authenticate(object body)
        {
            return _api.Send(HttpMethod.Post, "api/Token/Authenticate", null, body).Body;
        }

        [Fact]
        public void AGroupMemberSignsInWithTheEmailInAnyCasing()
        {
            var result = Authenticate(new { email = "Bob@JALREDEX.local", password = "bob-pass" });
            Assert.True((bool)result["Authenticated"]);
            Assert.Equal("value", (string)_api.Get("api/Value/GetAuthorize", (string)result["token"]).Body);
            // The log shows the email in lower case although sign-in used mixed case, so the
            // address is normalized before the notification is logged.
            Assert.True(ApiFixture.Eventually(() => ApiFixture.ReadLog("api.log").Contains("Notify user bob@jalredex.local for on going call -- response No on-going call for bob@jalredex.local")));
        }

        [Fact]
        public void WrongPasswordOutsiderAndMissingEmailAreRefused()
        {
            // Refused cases: another member's password, an empty password, and a user outside the
            // group with their own password.
            Assert.False((bool)Authenticate(new { email = "bob@jalredex.local", password = "alice-pass" })["Authenticated"]);
            Assert.False((bool)Authenticate(new { email = "bob@jalredex.local", password = "" })["Authenticated"]);
            Assert.False((bool)Authenticate(new { email = "carol@jalredex.local", password = "carol-pass" })["Authenticated"]);
            // Without an email the body still holds Authenticated false together with an
            // ExceptionMessage.
            var missing = Authenticate(new { password = "bob-pass" });
            Assert.False((bool)missing["Authenticated"]);
            Assert.NotNull((string)missing["ExceptionMessage"]);
            Assert.Equal("value", (string)_api.Get("api/Value/Get", null).Body);
        }

        [Fact]
        public void UsersAreTheTicketingGroupsMembers()
        {
            var users = _api.Get("api/Users/GetUsers", _api.User).Body;
            Assert.Equal(new[] { "alice:alice@jalredex.local", "bob:bob@jalredex.local", "dave:helpdesk@jalredex.local", "erin:helpdesk@jalredex.local" },
                users.Select(u => (string)u["UserName"] + ":" + (string)u["Email"]).OrderBy(u => u));
            Assert.Equal(new[] { "alice", "bob", "dave", "erin" }, ((JObject)_api.Get("api/Users/Lookup", _api.User).Body).Properties().Select(p => p.Name).OrderBy(n => n));
            // Two members share one helpdesk address, so the email lookup has three keys for four
            // users.
            Assert.Equal(new[] { "alice@jalredex.local", "bob@jalredex.local", "helpdesk@jalredex.local" },
                ((JObject)_api.Get("api/Users/GetUserEmailsLookup", _api.User).Body).Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("api/Users/GetUsers", null).Status);
        }
    }
}
