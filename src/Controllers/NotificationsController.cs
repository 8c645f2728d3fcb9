/*
 * Sends an email for an authenticated caller and then records it in the email history under the
 * caller's name. The send and the log run on a task that the request thread blocks on, so the
 * response covers both steps. An exception from either step comes back as a 500 carrying its
 * message, and a caller with no name gets a 400.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.EntityModel;
using Jalredex.TicketingSystem.Notification;

namespace Jalredex.TicketingSystem.API.Controllers
{
    /// <summary>
    /// Notifications controller.
    /// </summary>
    /// <seealso cref="System.Web.Http.ApiController" />
    [JwtAuthentication]
    public class NotificationsController : ApiController
    {
        /// <summary>
        /// Sends the email.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <returns>IHttpActionResult.</returns>
        [HttpPost]
        public IHttpActionResult SendEmail(EmailModel email)
        {
            // The caller's identity comes from the JWT-authenticated principal, and its Name is
            // what the history row is logged under.
            var currentUser = RequestContext.Principal.Identity;
            try
            {
                if (currentUser != null && !string.IsNullOrWhiteSpace(currentUser.Name))
                {
                    try
                    {
                        // GetAwaiter().GetResult() waits for the task and rethrows its exception,
                        // so the inner catch sees a failed send or a failed log.
                        Task.Factory.StartNew(() =>
                        {
                            var emailNotification = new EmailNotification();
                            emailNotification.SendEmail(email);
                            if (!string.IsNullOrEmpty(email.EmailType))
                            {
                                // Only TroubleshootingAlert, compared case-insensitively, is kept
                                // for the history row. Any other non-empty type is blanked, so
                                // "Survey" is logged as an empty string, while a null or empty
                                // type passes through unchanged.
                                if(email.EmailType.ToLower() != "TroubleshootingAlert".ToLower())
                                {
                                    email.EmailType = "";
                                }
                            }

                            // Logging runs only after SendEmail returns, so a send that throws
                            // writes no history row.
                            var notification = new NotificationRepository();
                            // Attachments are stored as one comma-joined string, or as an empty
                            // string when the list is null or empty.
                            notification.logEmailHistory(new EmailHistory
                            {
                                Attachments = email.Attachments != null && email.Attachments.Count > 0
                                    ? string.Join<string>(",", email.Attachments)
                                    : string.Empty,
                                Body = email.Body,
                                CreatedOn = DateTime.Now,
                                FromAddress = email.FromAddress,
                                Subject = email.Subject,
                                TicketID = email.TicketNum,
                                ToAddress = email.ToAddress,
                                UserName = currentUser.Name,
                                EmailType = email.EmailType
                            });
                        }).GetAwaiter().GetResult();
                        return Ok("Message sent");
                    }
                    catch (Exception ex)
                    {
                        return Content(HttpStatusCode.InternalServerError, ex.Message);
                    }
                }
                else
                    return Content(HttpStatusCode.BadRequest, "Cannot authenticate user");

            }
            catch (Exception ex)
            {
                return Content(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
    }
}
