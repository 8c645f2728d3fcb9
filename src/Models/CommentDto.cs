/*
 * A comment on a ticket, with its id, text, author and creation time.
 */
using System;

namespace Jalredex.TicketingSystem.API.Models
{
    public class CommentDto
    {
        public int TicketCommentsID { get; set; }
        public string TicketNumber { get; set; }
        public string Comment { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
