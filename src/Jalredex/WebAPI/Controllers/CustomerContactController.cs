using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.EntityModel;
using System.Security.Principal;
using Jalredex.TicketingSystem.API.ActionFilters;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Helper;
using System.Web.Http;

namespace Jalredex.WebAPI.Controllers
{
    /// <summary>
    /// Customer Controller which implements the GEt,PUT,POST and DELETE functionalities of odata.
    /// </summary>
    [JwtAuthentication]
    [EnableQuery(PageSize = 500, AllowedQueryOptions = AllowedQueryOptions.All, MaxAnyAllExpressionDepth = 1, MaxExpansionDepth = 1)]
    public class CustomerContactController : ODataController
    {

        /// <summary>
        /// Supplied by the Unity resolver set in UnityConfig. JwtAuthentication and EnableQuery on
        /// the class apply to every action, with $expand and any/all nesting limited to one level.
        /// </summary>
        private readonly IOdataRepository _odataRepo;

        /// <summary>
        /// A main entry point to this controller.
        /// </summary>
        /// <param name="odataRepo"></param>
        public CustomerContactController(IOdataRepository odataRepo)
        {
            this._odataRepo = odataRepo;
        }

        #region GET
        /// <summary>
        /// Public API available to fetch Customer Contacts. Should returns all activeCustomerContacts
        /// Sample call : https://localhost:44351/odata/CustomerContact or api/CustomerContact
        /// <returns> Customer Contact Entity with all its properties</returns>
        /// </summary>
        public IHttpActionResult Get()
        {
            // ToList loads all active contacts first, so EnableQuery applies $filter, $orderby and
            // paging of 500 in memory over that list.
            var customerContacts = _odataRepo.CustomerContacts().Where(i => i.IsActive == true).ToList().AsQueryable();
            return Ok(customerContacts);
        }

        /// <summary>
        /// When odata call is made with key, odata service routes the call to this get method
        /// Sample call : https://localhost:44351/odata/CustomerContact(10) or api/CustomerContact(10)
        /// /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public IHttpActionResult Get([FromODataUri] int key)
        {
            //Add the DI of repo and get the object
            var customerContact = _odataRepo.CustomerContacts(key);
            //Validtate it if the object is not null.
            if (customerContact == null)
            {
                return NotFound();
            }

            //Return 
            return Ok(customerContact);
        }

        #endregion GET

        #region POST
        /// <summary>
        /// To create a new customer contact the request should go throgh these filters.
        /// 1. Verify the model is valid.
        /// 2. ExsitingContacts attributes are been added to the CustomerContact Model
        /// 3. Verify the null fields are not passed.
        /// </summary>
        /// <param name="customerContact"></param>
        /// <returns></returns>
        // POST: odata/CustomerContact
        public IHttpActionResult Post(CustomerContact customerContact)
        {
            // Returns before any audit fields are stamped or anything is added.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            IIdentity identity = this.RequestContext.Principal.Identity;

            // If the identity has no name, CreatedBy keeps whatever value the client sent.
            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                customerContact.CreatedBy = identity.Name;
            }

            // CreatedDate and UpdatedDate come from two separate UtcNow reads and can differ by a
            // few ticks.
            customerContact.CreatedDate = DateTime.UtcNow;
            customerContact.IsActive = true;
            customerContact.UpdatedDate = DateTime.UtcNow;

            _odataRepo.Add(customerContact);

            try
            {
                _odataRepo.SaveChanges();
                // Only the key is returned, which is available once SaveChanges has run.
                return Ok(customerContact.CustomerContactID);
            }
            catch (Exception ex)
            {
                // The exception itself goes into ModelState and is returned in the 400 body.
                ModelState.AddModelError("Error while saving", ex);
                return BadRequest(ModelState);
            }


        }
        #endregion

        #region PUT PATCH
        // PUT: odata/CustomerContact(5)
        public IHttpActionResult Put([FromODataUri] int key, Delta<CustomerContact> patch)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            CustomerContact customerContact = _odataRepo.CustomerContacts(key);
            if (customerContact == null)
            {
                return NotFound();
            }


            IIdentity identity = this.RequestContext.Principal.Identity;

            if (patch != null)
            {
                // Delta.Put resets properties the client did not send to their defaults. UpdatedBy
                // and UpdatedDate are stamped after it so the reset cannot clear them.
                patch.Put(customerContact);
            }

            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                customerContact.UpdatedBy = identity.Name;
            }

            customerContact.UpdatedDate = DateTime.UtcNow;

            try
            {
                _odataRepo.SaveChanges();
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error while saving", ex);
                return BadRequest(ModelState);
            }

            return Ok(customerContact);
        }


        /// <summary>
        /// MERGE is accepted alongside PATCH for clients that send the older verb.
        /// </summary>
        [AcceptVerbs("PATCH", "MERGE")]
        public IHttpActionResult Patch([FromODataUri] int key, Delta<CustomerContact> patch)
        {
            CustomerContact customerContact = _odataRepo.CustomerContacts(key);
            if (customerContact == null)
            {
                return NotFound();
            }

            // Properties the client did not send keep the defaults of a new CustomerContact.
            CustomerContact updatedEntity = patch.GetInstance();

            var updatedCustomerContact = MapforSearchFilter(customerContact, updatedEntity);

            // Here errors are joined with commas into a plain string, whereas Post and Put return
            // the ModelState object.
            if (!ModelState.IsValid)
            {

                var errors = new List<string>();
                foreach (var modelState in ModelState)
                    errors.AddRange(modelState.Value.Errors.Select(x => x.ErrorMessage));

                return BadRequest(String.Join(",", errors));

            }

            IIdentity identity = this.RequestContext.Principal.Identity;

            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                customerContact.UpdatedBy = identity.Name;
            }

            // Stamped before patch.Patch, which copies only the sent properties. A client that
            // sends UpdatedBy or UpdatedDate overrides these values.
            customerContact.UpdatedDate = DateTime.UtcNow;


            // When Update returns false, nothing is patched or saved, yet the stamped entity is
            // still returned with 200.
            if (_odataRepo.Update(customerContact, updatedEntity))
            {
                patch.Patch(customerContact);
                try
                {
                    _odataRepo.SaveChanges();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure on a row that no longer exists becomes 404; any other
                    // concurrency failure is rethrown.
                    if (!_odataRepo.CustomerContactExists(key))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return Ok(customerContact);
        }

        #endregion

        #region DELETE

        // DELETE: odata/CustomerContact(5)
        /// <summary>
        /// Deletion is a soft deletion, just needs to mark the isActive property to False.
        /// This operations keeps track of the user who deleted teh customer, for now assuming we have one admin role
        /// has the privilge to delete. Also we track the date while updating.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IHttpActionResult Delete([FromODataUri] int key)
        {
            // Delete is soft: the row stays and only IsActive becomes false. SaveChanges is not
            // wrapped here, so failures reach the global filters.
            CustomerContact customerContact = _odataRepo.CustomerContacts(key);
            if (customerContact == null)
            {
                return NotFound();
            }

            IIdentity identity = this.RequestContext.Principal.Identity;

            if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
            {
                customerContact.UpdatedBy = identity.Name;
            }

            customerContact.UpdatedDate = DateTime.UtcNow;
            customerContact.IsActive = false;
            _odataRepo.SaveChanges();

            return Ok(customerContact);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The repository is disposed with the controller. Each controller gets its own repository
        /// instance from the container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _odataRepo.Dispose(disposing);
            base.Dispose(disposing);
        }

        /// <summary>
        /// This is to take only the relevant properties that is differ from what is stored in the db rather than sending entire entity properties, so as to make effective search.
        /// Sending a whole object with default values or empty values may result in a serach query with lot of redundant filters which may results in searches not returning the desired results.
        /// </summary>
        /// <param name="existingcontactinstance"></param>
        /// <param name="newcontactinstance"></param>
        /// <returns></returns>
        private CustomerContact MapforSearchFilter(CustomerContact existingcontactinstance, CustomerContact newcontactinstance)
        {
            // Fields equal to the stored value, ignoring case, stay null. For example, stored City
            // "Paris" with new "PARIS" is not copied, while "Lyon" is. A field whose stored value
            // is null is never copied.
            var modifiedCustomerContact = new CustomerContact();

            if (existingcontactinstance.CompanyName != null && !existingcontactinstance.CompanyName.Equals(newcontactinstance.CompanyName, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.CompanyName = newcontactinstance.CompanyName;

            if (existingcontactinstance.ContactFirstName != null && !existingcontactinstance.ContactFirstName.Equals(newcontactinstance.ContactFirstName, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.ContactFirstName = newcontactinstance.ContactFirstName;

            if (existingcontactinstance.ContactLastName != null && !existingcontactinstance.ContactLastName.Equals(newcontactinstance.ContactLastName, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.ContactLastName = newcontactinstance.ContactLastName;

            if (existingcontactinstance.Email != null && !existingcontactinstance.Email.Equals(newcontactinstance.Email, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.Email = newcontactinstance.Email;

            if (existingcontactinstance.PhoneNumber != null && !existingcontactinstance.PhoneNumber.Equals(newcontactinstance.PhoneNumber, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.PhoneNumber = newcontactinstance.PhoneNumber;

            if (existingcontactinstance.PhoneExt != null && !existingcontactinstance.PhoneExt.Equals(newcontactinstance.PhoneExt, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.PhoneExt = newcontactinstance.PhoneExt;

            if (existingcontactinstance.Phone2 != null && !existingcontactinstance.Phone2.Equals(newcontactinstance.Phone2, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.Phone2 = newcontactinstance.Phone2;

            if (existingcontactinstance.PhoneExt2 != null && !existingcontactinstance.PhoneExt2.Equals(newcontactinstance.PhoneExt2, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.PhoneExt2 = newcontactinstance.PhoneExt2;

            if (existingcontactinstance.City != null && !existingcontactinstance.City.Equals(newcontactinstance.City, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.City = newcontactinstance.City;

            if (existingcontactinstance.State != null && !existingcontactinstance.State.Equals(newcontactinstance.State, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.State = newcontactinstance.State;

            if (existingcontactinstance.Country != null && !existingcontactinstance.Country.Equals(newcontactinstance.Country, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.Country = newcontactinstance.Country;

            if (existingcontactinstance.Zip != null && !existingcontactinstance.Zip.Equals(newcontactinstance.Zip, StringComparison.InvariantCultureIgnoreCase))
                modifiedCustomerContact.Zip = newcontactinstance.Zip;



            return modifiedCustomerContact;

        }
        #endregion

    }
}
