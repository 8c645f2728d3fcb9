/*
 * Test endpoints under api/Value. Three anonymous ones return fixed text or join their query
 * values. Three behind JwtAuthentication show role checks: one declarative through Authorize(Roles
 * = "Admin"), one by testing User.IsInRole in code.
 */
using Jalredex.TicketingSystem.API.Filters;
using System.Web.Http;
namespace Jalredex.TicketingSystem.API.Controllers
{
    [RoutePrefix("api/Value")]
    public class ValueController : ApiController
    {
        [AllowAnonymous]
        [Route("Get")]
        public string Get()
        {
            return "value";
        }
        [AllowAnonymous]
        [Route("DND")]
        public string GetDND(string IP)
        {
            return "DND"+IP;
        }
        [AllowAnonymous]
        [Route("Phone")]
        public string GetPhone(string IP, string Active_User, string CallerId)
        {
            // Values are joined with no separator, and a null contributes nothing: IP=a,
            // Active_User=null, CallerId=c gives "ac".
            return IP + Active_User + CallerId;
        }

        [JwtAuthentication]
        [Route("GetByRole")]
        [Authorize(Roles = "Admin")]
        public string GetAuthorizeByRole()
        {
            return "Admin Role";
        }

        [JwtAuthentication]
        [Route("GetInRole")]
        public string GetAuthorizeInRole()
        {
            string resp = "value";
            // Unlike GetByRole, non-admins are not rejected here: they get "value", and admins get
            // "value Admin Role".
            if (User.IsInRole("Admin")) resp += " Admin Role";
            return resp;
        }

        [JwtAuthentication]
        [Route("GetAuthorize")]
        public string GetAuthorize()
        {
            return "value";
        }
    }
}
