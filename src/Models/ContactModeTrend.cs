/*
 * Ticket count for one contact mode, used for a trend chart.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class ContactModeTrend
    {
        public int ID { get; set; }
        public string ContactMode { get; set; }
        public int Count { get; set; }
    }
}
