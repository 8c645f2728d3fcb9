/*
 * Product model row: its id, name and description.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class ModelDto
    {
        public int ModelID { get; set; }
        public string ModelName { get; set; }
        public string Description { get; set; }
    }
}
