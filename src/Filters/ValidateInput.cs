/*
 * Two Web API action filters read contact data from an action's arguments before the action runs.
 * ValidateCustomerName takes the key and the Delta of an update-style action and loads the stored
 * contact. ValidateExistingContact compares a new contact with stored ones and records each clash
 * in ModelState instead of ending the request itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.ComponentModel.DataAnnotations;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Filters
{
    /// <summary>
    /// Validate the customerContact existence in the system
    /// </summary>
    public class ValidateCustomerName : ActionFilterAttribute
    {
        /// <summary>
        /// Validate the name against the repo
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(HttpActionContext filterContext)
        {
            try
            {
                TicketingSystem.EntityModel.CustomerContact entity;

                // Arguments are read by position: the last must be a Delta<CustomerContact> and
                // the first an int key. Another parameter order throws InvalidCastException, and
                // with no arguments the delta is null, so GetInstance throws.
                Microsoft.AspNet.OData.Delta<TicketingSystem.EntityModel.CustomerContact> delta = (Microsoft.AspNet.OData.Delta<TicketingSystem.EntityModel.CustomerContact>)filterContext.ActionArguments.LastOrDefault().Value;
                entity = delta.GetInstance();
                int key = (int)filterContext.ActionArguments.FirstOrDefault().Value;
                CustomerContact customerContact = _odataRepo.CustomerContacts(key);

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each filter instance creates its own repository.
        /// </summary>
        private readonly IOdataRepository _odataRepo = new OdataRepository();
    }

    /// <summary>
    /// Validate the existence of a customerContact in the system.
    /// </summary>
    public class ValidateExistingContact : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext filterContext)
        {
            try
            {
                // The contact must be the first action argument.
                var customerContact = (TicketingSystem.EntityModel.CustomerContact)filterContext.ActionArguments.FirstOrDefault().Value;
                IQueryable<CustomerContact> query = _odataRepo.CustomerContacts().AsQueryable();

                //Check all the combinations to see if there is a match.
                if (query.Any(i => i.CompanyName == customerContact.CompanyName && (i.ContactFirstName == customerContact.ContactFirstName || i.ContactLastName == customerContact.ContactLastName) && i.PhoneNumber == customerContact.PhoneNumber))
                {
                    // All three checks run independently, so one request can collect up to three
                    // errors under different keys.
                    filterContext.ModelState.AddModelError("Customer Contact Exists", "Customer " + customerContact.ContactFirstName + customerContact.ContactLastName + " with company " + customerContact.CompanyName + "and phone number " + customerContact.PhoneNumber + " already exist.");

                }

                // Matches on phone alone, without the empty-value guard that
                // ExistingContactsAttribute applies.
                if (query.Any(i => i.PhoneNumber == customerContact.PhoneNumber))
                {
                    filterContext.ModelState.AddModelError("Phone Number Exist", "Phone Number " + customerContact.PhoneNumber + " already exist.");

                }

                if (query.Any(i => i.Email == customerContact.Email))
                {
                    // These errors set no response; a later ModelState.IsValid check decides
                    // whether the action proceeds.
                    filterContext.ModelState.AddModelError("Email Exist", "Email ID " + customerContact.Email + " already exist.");
                    
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private readonly IOdataRepository _odataRepo = new OdataRepository();
    }


}
