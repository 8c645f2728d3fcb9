/*
 * Grid sort: a column id and a sort direction string.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class SortOption
    {
        public string colId { get; set; }
        public string sort { get; set; }
    }
}
