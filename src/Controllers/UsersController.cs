/*
 * Serves user data to JWT-authenticated callers. It returns the full user list, plus two key-only
 * lookups built from User.GetAllUsers: distinct trimmed user names and distinct non-blank e-mails.
 * It also reads and writes the ticket-list columns enabled for the calling user through
 * TicketRepository. The column methods take the user from the request principal and fall back to
 * an empty string when no name is present.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Controllers
{
    public class UsersController : ApiController
    {
        /// <summary>
        /// Each controller instance creates its own repository.
        /// </summary>
        private readonly ITicketRepository _ticketRepo = new TicketRepository();
        /// <summary>
        /// Holds only the list fetched by the latest lookup action, and each of those actions
        /// reassigns it before use.
        /// </summary>
        List<User> userlist;
        /// <summary>
        /// Get All Users
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JwtAuthentication]
        public List<User> GetUsers()
        {
            var user = new User();
            return user.GetAllUsers();
        }
        /// <summary>
        /// Get a lookup of all user names
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JwtAuthentication]
        [ActionName("Lookup")]
        public Dictionary<string, object> GetUsersLookup()
        {
            var user = new User();
            // Every value is null and only the keys matter, so the dictionary works as a set of
            // names.
            var lookup = new Dictionary<string, object>();
            userlist = user.GetAllUsers();
            foreach (var item in userlist)
            {
                // Names are trimmed before the check, so "bob" and "bob " collapse into one key
                // "bob". A null UserName would throw here.
                if (!lookup.ContainsKey(item.UserName.Trim()))
                {
                    // if not exist add
                    lookup.Add(item.UserName.Trim(), null);
                }
            }
            return lookup;
        }

        [HttpGet]
        [JwtAuthentication]
        [ActionName("GetUserEmailsLookup")]
        public Dictionary<string, object> GetUserEmailsLookup()
        {
            var user = new User();
            var lookup = new Dictionary<string, object>();
            userlist = user.GetAllUsers();
            foreach (var item in userlist)
            {
                // As in the name lookup, a repeated e-mail is added once; e-mails are neither
                // trimmed nor lower-cased.
                if (!string.IsNullOrWhiteSpace(item.Email) && !lookup.ContainsKey(item.Email))
                {
                    // Null, empty and whitespace-only e-mails are filtered out above, so every key
                    // is non-blank.
                    lookup.Add(item.Email, null);
                }
            }
            return lookup;
        }

        [HttpGet]
        [JwtAuthentication]
        [ActionName("GetUserEnabledTicketListColumns")]
        public List<Jalredex.TicketingSystem.EntityModel.uspGetUserEnabledColumns_Result> GetUserEnabledTicketListColumns()
        {
            string activeUser = string.Empty;
            IIdentity identity = RequestContext.Principal.Identity;
            // If the identity is missing or its name is blank, activeUser stays empty and the
            // repository is queried for an empty user name.
            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                activeUser = identity.Name;
            }
            var enabledColumns = _ticketRepo.GetUserEnabledTicketListColumnList(activeUser);

            return enabledColumns;
        }

        [HttpPost]
        [JwtAuthentication]
        [ActionName("UpdateUserEnabledTicketListColumns")]
        public void UpdateUserEnabledTicketListColumns(List<string> enabledCols)
        {
            string activeUser = string.Empty;
            IIdentity identity = RequestContext.Principal.Identity;
            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                activeUser = identity.Name;
            }
            // enabledCols is forwarded exactly as bound, so a request without a body passes null
            // to the repository.
            _ticketRepo.UpdateUserEnabledTicketListColumnList(activeUser, enabledCols);
        }
    }
}
