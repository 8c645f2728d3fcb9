/*
 * A file attached to a ticket, with a nullable deleted flag and creation stamps.
 * Ralteto_DatabaseEntities.TicketAttachments maps rows of the TicketAttachment table onto it.
 */
using System;

namespace Jalredex.TicketingSystem.EntityModel
{
    public class TicketAttachment
    {
        public int TicketAttachmentID { get; set; }
        public int TicketID { get; set; }
        public string FileName { get; set; }
        public bool? isDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
