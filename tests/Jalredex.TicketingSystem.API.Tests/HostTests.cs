/*
 * Checks behaviour that spans the whole host: CORS headers, per-action logging, the Swagger
 * document and help page, and the token and role checks. The Value actions serve as simple probes.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    [Collection("Api")]
    public class HostTests
    {
        private readonly ApiFixture _api;

        public HostTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public void EveryResponseCarriesTheCorsHeadersWithOnlyAConfiguredOriginEchoed()
        {
            // A configured origin is echoed back, for a GET and an OPTIONS preflight alike, while
            // any other origin gets "*". Methods, headers and the credentials flag come with each
            // of these responses.
            foreach (var (method, origin, allowed) in new[] { (HttpMethod.Get, "http://localhost:4200", "http://localhost:4200"), (new HttpMethod("OPTIONS"), "http://localhost:4200", "http://localhost:4200"), (HttpMethod.Get, "http://other.example", "*") })
            {
                var request = new HttpRequestMessage(method, "odata/Tickets");
                request.Headers.Add("Origin", origin);
                var response = _api.Raw(request);
                Assert.Equal(allowed, response.Headers.GetValues("Access-Control-Allow-Origin").Single());
                Assert.Contains("PATCH", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
                Assert.Contains("authorization", response.Headers.GetValues("Access-Control-Allow-Headers").Single());
                Assert.Equal("true", response.Headers.GetValues("Access-Control-Allow-Credentials").Single());
            }
        }

        [Fact]
        public void EachActionCallIsLoggedWithControllerActionAndUser()
        {
            // The route GetInRole reaches the action GetAuthorizeInRole, which is the name the log
            // records; the entry's lines are separated by \n.
            _api.Get("api/Value/GetInRole", _api.User);
            Assert.Contains("User : bob@jalredex.local\nController : Jalredex.TicketingSystem.API.Controllers.ValueController\nAction : GetAuthorizeInRole",
                ApiFixture.ReadLog("api.log"));
        }

        [Fact]
        public void SwaggerDescribesTheApi()
        {
            var document = _api.Get("swagger/docs/v1", null).Body;
            Assert.Equal("2.0", (string)document["swagger"]);
            Assert.Equal("Jalredex.TicketingSystem.API", (string)document["info"]["title"]);
            Assert.NotNull(document["paths"]["/api/Value/GetByRole"]["get"]);
            Assert.NotNull(document["paths"]["/api/Token/Authenticate"]["post"]);
            // The help page is HTML, so it is read through Raw.
            var page = _api.Raw(new HttpRequestMessage(HttpMethod.Get, "swagger")).Content.ReadAsStringAsync().Result;
            Assert.Contains("GET api/Dashboard/TicketType", page);
        }

        [Fact]
        public void ValueActionsAnswerWithoutToken()
        {
            // These answers echo the query values: DND prefixes the IP, and Phone concatenates IP,
            // user and caller id.
            Assert.Equal("value", (string)_api.Get("api/Value/Get", null).Body);
            Assert.Equal("DND10.0.0.7", (string)_api.Get("api/Value/DND?IP=10.0.0.7", null).Body);
            Assert.Equal("10.0.0.7bob555", (string)_api.Get("api/Value/Phone?IP=10.0.0.7&Active_User=bob&CallerId=555", null).Body);
        }

        [Fact]
        public void AuthorizedActionsNeedAValidTokenAndRoleActionsAnAdmin()
        {
            Assert.Equal("value", (string)_api.Get("api/Value/GetAuthorize", _api.User).Body);
            Assert.Equal("value", (string)_api.Get("api/Value/GetInRole", _api.User).Body);
            // The same action answers with more for a token whose account has the admin role.
            Assert.Equal("value Admin Role", (string)_api.Get("api/Value/GetInRole", _api.Admin).Body);
            Assert.Equal("Admin Role", (string)_api.Get("api/Value/GetByRole", _api.Admin).Body);
            // A valid token without the role is answered with 401, not 403.
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("api/Value/GetByRole", _api.User).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("api/Value/GetAuthorize", null).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("api/Value/GetInRole", null).Status);
            // Keeps the user token up to and including its last dot and puts a different final
            // segment after it, so the token differs only in its signature part.
            var forged = _api.User.Substring(0, _api.User.LastIndexOf('.') + 1) + "c2lnbmF0dXJl";
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("api/Value/GetAuthorize", forged).Status);
        }
    }
}
