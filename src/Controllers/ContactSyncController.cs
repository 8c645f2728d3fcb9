/*
 * These are JWT-protected POST actions that copy customer contacts from an external source into
 * the ticketing store through the sync repository. The incremental action fetches contacts changed
 * since the last recorded sync date. The initial action fetches all contacts. In both, a non-empty
 * result is written with the authenticated user's name and the new-record count from the fetch.
 * The result is reported as a status string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;

using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.EntityModel;
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API.Controllers
{
    [JwtAuthentication]
    public class ContactSyncController : ApiController
    {
        private readonly ICustomerSyncRepository _repo = new CustomerSyncRepository();
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        [HttpPost]
        [ActionName("CustomerContact")]
        public IHttpActionResult SyncCustomerContact() 
        {
            // This text is sent back if an exception occurs, or if the write step returns false.
            string resp = "Error Occurred";
            // This is the start date used when no sync log exists yet.
            DateTime syncDate = DateTime.UtcNow;
            try
            { 
                CustomerContactSyncLog lastSyncLog = _repo.GetLastRunCustomerSyncLog();
                if (lastSyncLog != null)
                {
                    // A log with no SyncDate also falls back to the current UTC time.
                    syncDate = lastSyncLog.SyncDate.HasValue ? lastSyncLog.SyncDate.Value : DateTime.UtcNow;
                }

                int newDataCount = 0;
                // The repository sets newDataCount, and that value is then passed on to the
                // insert/update call.
                List<CustomerContactDto> custContacts = _repo.GetCustomerContactsFromIntutiveByDay(syncDate, GetCurrentUser(), out newDataCount);

                if (custContacts.Count() == 0)
                {
                    resp = "No new/modified customer contact found to sync with TTS";
                }

                // The write runs only when there is something to sync; if it returns false, the
                // reply is still 200 with the default text.
                if (custContacts.Count() > 0 && _repo.InsertOrUpdateTTSCustomerContact(custContacts, GetCurrentUser(), newDataCount))
                {                    
                    resp = "Customer Contacts Synced Successfully";
                }
            }
            catch(Exception e)
            {
                _logger.Error(e);                
                // The exception is logged, and the client gets the generic message with status
                // 500.
                return Content(HttpStatusCode.InternalServerError, resp);
            }                      
            return Ok(resp);
        }

        [HttpPost]
        [ActionName("InitialCustomerContact")]
        public IHttpActionResult SyncInitialCustomerContact()
        {
            string resp = "Error Occurred";
            int newDataCount = 0;
            // This action has no try/catch, so exceptions here go up to the Web API pipeline.
            List<CustomerContactDto> custContacts = _repo.GetAllCustomerContactsFromIntutive(GetCurrentUser(), out newDataCount);

            if (custContacts.Count() == 0)
            {
                resp = "No new/modified customer contact found to sync with TTS";
            }

            if (custContacts.Count() > 0 && _repo.InsertOrUpdateTTSCustomerContact(custContacts, GetCurrentUser(), newDataCount))
            {                
                resp = "Customer Contacts Synced Successfully";
            }
            
            return Ok(resp);
        }

        private string GetCurrentUser()
        {
            string user = string.Empty;
            // If the identity is null or its name is blank, the method returns an empty string,
            // and the repository receives that as the user.
            var identity = this.RequestContext.Principal.Identity;
            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                user = identity.Name;
            }
            return user;
        }
    }
}
