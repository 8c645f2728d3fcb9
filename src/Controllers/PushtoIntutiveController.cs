/*
 * Serves lookup lists for customer type and payment description, and pushes a new customer through
 * the injected repository. It then writes the returned customer and contact IDs back onto the
 * customer information record. Both repositories come in through the constructor, which has no
 * default, so a dependency resolver must supply them. Failures become 400 responses that carry the
 * exception's message.
 */
using System;
using System.Linq;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.API.Repository;

namespace Jalredex.TicketingSystem.API.Controllers
{
    [JwtAuthentication]
    public class PushtoIntutiveController : ApiController
    {
        private readonly IPushtoIntutiveRepository _pushIntuitiveRepo;
        private readonly IOdataRepository _odataRepo;

        public PushtoIntutiveController(IPushtoIntutiveRepository pushIntuitiveRepo, IOdataRepository odataRepo)
        {
            _pushIntuitiveRepo = pushIntuitiveRepo;
            _odataRepo = odataRepo;
        }

        [HttpGet, ActionName("CustomerType")]
        public IHttpActionResult GetCustomerType()
        {
            try
            {
                return Ok(_pushIntuitiveRepo.GetCustomerType());
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error while saving", ex);
                // Reads back the error that was just added to ModelState and returns its exception
                // message as the body of the 400.
                return BadRequest(ModelState.Values.SingleOrDefault().Errors.SingleOrDefault().Exception.Message.ToString());
            }
        }

        [HttpGet, ActionName("PaymentDescription")]
        public IHttpActionResult GetPaymentDescription()
        {
            try
            {
                return Ok(_pushIntuitiveRepo.GetPaymentDescription());
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error while saving", ex);
                return BadRequest(ModelState.Values.SingleOrDefault().Errors.SingleOrDefault().Exception.Message.ToString());
            }
        }

        public IHttpActionResult Post(PushtoIntutive pushtoIntutive)
        {
            var result = new EntityModel.TTS_uspAddNewCustomer_Result();
            // Validation errors are returned before any repository call, so nothing is added or
            // updated.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            try
            {
                result = _pushIntuitiveRepo.Add(pushtoIntutive);

                // Links the local customer information record to the IDs that Add returned. If
                // this call throws, the customer has already been added.
                _odataRepo.UpdateCustomerContactIntuitiveID(pushtoIntutive.CustomerInformation.CustomerInformationID, result.customerid, result.contactid);
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error while saving", ex);
                // The IDs are appended to the full exception text. If Add itself threw, result is
                // still the empty object created at the start, so the IDs come from that object.
                return BadRequest(ModelState.Values.SingleOrDefault().Errors.SingleOrDefault().Exception.ToString() + " " + result.contactid + "," + result.customerid);
            }
            return Ok(pushtoIntutive);
        }

    }
}
