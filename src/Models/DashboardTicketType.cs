/*
 * Ticket count for one ticket type on the dashboard.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class DashboardTicketType
    {
        public int ID { get; set; }
        public string Header { get; set; }
        public int Count { get; set; }
    }
}
