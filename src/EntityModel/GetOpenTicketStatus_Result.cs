/*
 * Per status name, the count of open tickets that are overdue and the total count; either may be
 * null.
 */
namespace Jalredex.TicketingSystem.EntityModel
{
    public class GetOpenTicketStatus_Result
    {
        public string Name { get; set; }
        public int? Overdue { get; set; }
        public int? Totalcount { get; set; }
    }
}
