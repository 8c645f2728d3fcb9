/*
 * Contract for reading customer types and payment terms as dynamic rows, and for adding a customer
 * and returning the procedure's result.
 */
using System.Collections.Generic;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface IPushtoIntutiveRepository
    {
        IEnumerable<dynamic> GetCustomerType();
        IEnumerable<dynamic> GetPaymentDescription();
        TTS_uspAddNewCustomer_Result Add(PushtoIntutive pushtoIntutive);
    }
}
