/*
 * Lookup row of a ticket type: its numeric id and display name.
 */
namespace Jalredex.TicketingSystem.EntityModel
{
    public class TicketType
    {
        public int TicketTypeID { get; set; }
        public string DisplayName { get; set; }
    }
}
