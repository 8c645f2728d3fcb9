/*
 * Issues JWTs at login. Authenticate lower-cases the e-mail, checks the credentials and group
 * membership through User, and on success asks JwtManager for a token carrying the admin flag and
 * the configured lifetime. After a successful login it calls the service configured under the
 * SignalR app setting with the user name and logs the reply. Any exception, including one from
 * that call, is logged and returned in ExceptionMessage instead of being thrown.
 */
using NLog;
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.API.Security;

namespace Jalredex.TicketingSystem.API.Controllers
{
    public class TokenController : ApiController
    {
        /// <summary>
        /// Static, so one logger is shared by every controller instance.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        [HttpPost]
        [AllowAnonymous]
        public LoginResult Authenticate([FromBody]UserDto userdto)
        {
            // Starts unauthenticated, so a failed check, or an exception before the checks, leaves
            // Authenticated false.
            LoginResult loginResult = new LoginResult { Authenticated = false };
            try
            {
                // A null body or a null email throws here, and the catch turns that into an
                // unauthenticated result carrying the message.
                User user = new User(userdto.email.ToLower(), userdto.password);
                // A missing setting converts to 0 minutes, while a non-numeric one throws and
                // lands in the catch.
                var tokenExpirationMinutes = Convert.ToInt32(ConfigurationManager.AppSettings["TokenExpirationMinutes"]);

                // The && short-circuits, so group membership is queried only after the credentials
                // validate.
                if (user.ValidateCredentials() && user.QueryGroup())
                {
                    loginResult.Authenticated = true;
                    loginResult.token = JwtManager.GenerateToken(userdto.email.ToLower(), user.IsInAdminGroup(), tokenExpirationMinutes);
                }
                if (loginResult.Authenticated)
                {
                    // The login result waits for NotifyOnGoingCall, whose exceptions are caught below.
                    NotifyOnGoingCall(userdto.email.ToLower());
                }
                return loginResult;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                // If the notification call throws, the result still has Authenticated true and the
                // token, now alongside this message.
                loginResult.ExceptionMessage = ex.Message;
                return loginResult;
            }
        }

        private void NotifyOnGoingCall(string userName)
        {
            using HttpClient client = new HttpClient();
            // A missing SignalR setting makes the Uri constructor throw, which surfaces in
            // Authenticate's catch.
            client.BaseAddress = new Uri(ConfigurationManager.AppSettings["SignalR"]);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // .Result blocks this thread until the notification service answers.
            using HttpResponseMessage Res = client.GetAsync("api/Phone/NotifyOnGoingCall?userName=" + Uri.EscapeDataString(userName)).Result;
            // A non-success status is only logged at Info level and does not throw, so the login
            // result is unaffected.
            if (Res.IsSuccessStatusCode)
            {
                // Parse the response body.
                string Users = Res.Content.ReadAsAsync<string>().Result;
                _logger.Info(string.Format("Notify user {0} for on going call -- response {1}", userName, Users));
            }
            else
            {
                //error logging
                _logger.Info(string.Format("Notify user {0} for on going call -- Error Occurred {1}", userName , Res.ReasonPhrase));
            }
        }

        /// <summary>
        /// Matches the input against fixed name and password pairs and reports through isAdmin
        /// whether the match is an admin pair. Any other input returns false with isAdmin false.
        /// </summary>
        private bool CheckUser(UserDto userDto, out bool isAdmin)
        {
            isAdmin = false;

            if (userDto.email == "tts1" && userDto.password == "<PASSWORD_PLACEHOLDER_1>")
            {
                isAdmin = true;
                return true;
            }
            if (userDto.email == "tts2" && userDto.password == "<PASSWORD_PLACEHOLDER_1>")
            {
                isAdmin = false;
                return true;
            }
            if (userDto.email == "testuser4" && userDto.password == "<PASSWORD_PLACEHOLDER_2>")
            {
                isAdmin = true;
                return true;
            }

            return false;
        }
    }
}
