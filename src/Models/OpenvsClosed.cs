/*
 * Per month, how many tickets were opened and how many were closed.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class OpenvsClosed
    {
        public int ID { get; set; }
        public string Month { get; set; }
        public int OpenTicketCount { get; set; }
        public int ClosedTicketCount { get; set; }
    }
}
