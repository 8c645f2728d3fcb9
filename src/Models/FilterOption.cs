/*
 * Grid filter holding one text value plus its filter type.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class FilterOption : IFilterOption
    {
        public string type { get; set; }
        public string filter { get; set; }
    }
}
