/*
 * Dashboard tile: a header, a count, and the grid query (filters, sort, row range) behind it.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class Dashboard
    {
        public int DashboardID { get; set; }
        public string Header { get; set; }
        public int Count { get; set; }
        public QuerystringParameter QuerystringUrl { get; set; }
    }
}
