using System;

namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// Survey sent for a ticket: its link, whether it was completed, and when.
    /// </summary>
    public class SurveyDto
    {
        public int SurveyID { get; set; }
        public string TicketNumber { get; set; }
        public string SurveyLink { get; set; }
        public bool IsCompleted { get; set; }
        public DateTime? CompletedDate { get; set; }
    }
}
