/*
 * Common shape of the grid filters: every option carries a type string.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public interface IFilterOption
    {
        string type { get; set; }
    }
}
