/*
 * Lookup row of a contact mode: its numeric id and display name.
 */
namespace Jalredex.TicketingSystem.EntityModel
{
    public class ContactMode
    {
        public int ContactModeId { get; set; }
        public string DisplayName { get; set; }
    }
}
