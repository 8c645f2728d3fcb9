/*
 * Result row of adding a customer: the new customer id and contact id, each nullable.
 */
namespace Jalredex.TicketingSystem.EntityModel
{
    public class TTS_uspAddNewCustomer_Result
    {
        public int? customerid { get; set; }
        public int? contactid { get; set; }
    }
}
