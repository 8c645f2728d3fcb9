/*
 * One entry of a ticket's activity log: the activity text, an optional file name and URL, and who
 * recorded it and when.
 */
using System;

namespace Jalredex.TicketingSystem.API.Models
{
    public class ActivityHistory
    {
        public int ActivityLogID { get; set; }
        public string TicketNumber { get; set; }
        public string Activity { get; set; }
        public string FileName { get; set; }
        public string Url { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
