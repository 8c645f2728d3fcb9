using System.Collections.Generic;

namespace Jalredex.TicketingSystem.Notification
{
    public class EmailModel
    {
        public string ToAddress { get; set; }
        public string FromAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Names of files in the ticket's upload folder.
        /// </summary>
        public List<string> Attachments { get; set; }
        public string TicketNum { get; set; }
        public string EmailType { get; set; }
    }
}
