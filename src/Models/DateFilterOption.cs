/*
 * Grid date filter: the filter type, with from and to dates held as strings.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class DateFilterOption : IFilterOption
    {
        public string type { get; set; }
        public string dateFrom { get; set; }
        public string dateTo { get; set; }
    }
}
