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
        private readonly IOdataRepository _iodataRepo;

        public PushtoIntutiveController(IPushtoIntutiveRepository _IpushIntRepo, IOdataRepository _IodataRepo)
        {
            _pushIntuitiveRepo = _IpushIntRepo;
            _iodataRepo = _IodataRepo;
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
            var _result = new EntityModel.TTS_uspAddNewCustomer_Result();
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            try
            {
                _result = _pushIntuitiveRepo.Add(pushtoIntutive);

                _iodataRepo.UpdateCustomerContactIntuitiveID(pushtoIntutive.CustomerInformation.CustomerInformationID, _result.customerid, _result.contactid);
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error while saving", ex);
                return BadRequest(ModelState.Values.SingleOrDefault().Errors.SingleOrDefault().Exception.ToString() + " " + _result.contactid + "," + _result.customerid);
            }
            return Ok(pushtoIntutive);
        }

    }
}
