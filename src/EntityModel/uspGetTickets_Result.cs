/*
 * One row of the ticket list: number, subject, company, contact, dates, status, priority, owner
 * and Followings. Ticket type and contact mode each come as both an id and a display name.
 */
using System;

namespace Jalredex.TicketingSystem.EntityModel
{
    public class uspGetTickets_Result
    {
        public int TicketHeaderId { get; set; }
        public string TicketNumber { get; set; }
        public string Subject { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// The due date with its UTC offset, held alongside the plain DueDate.
        /// </summary>
        public DateTimeOffset? DueDateOffset { get; set; }
        public string Status { get; set; }
        public string Priority { get; set; }
        public string Owner { get; set; }
        public string Followings { get; set; }
        public int? TicketTypeID { get; set; }
        public string TicketType { get; set; }
        public int? ContactModeID { get; set; }
        public string ContactMode { get; set; }
    }
}
