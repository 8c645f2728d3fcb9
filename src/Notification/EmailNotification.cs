/*
 * Sends one HTML e-mail per call, built from an EmailModel. SmtpClient is created without
 * arguments, so host, port and default sender come from the mailSettings configuration. Attachment
 * names resolve to files in the ticket's upload folder.
 */
using System.IO;
using System.Net.Mail;
using System.Web;

namespace Jalredex.TicketingSystem.Notification
{
    /// <summary>
    /// Sends e-mails through the SMTP server of the mailSettings.
    /// </summary>
    public class EmailNotification
    {
        public void SendEmail(EmailModel email)
        {
            using (var message = new MailMessage())
            using (var client = new SmtpClient())
            {
                // A blank FromAddress leaves From unset, so the configured default sender is used.
                if (!string.IsNullOrWhiteSpace(email.FromAddress))
                {
                    message.From = new MailAddress(email.FromAddress);
                }
                message.To.Add(email.ToAddress.Replace(';', ','));
                message.Subject = email.Subject;
                message.Body = email.Body;
                message.IsBodyHtml = true;

                if (email.Attachments != null)
                {
                    // For TicketNum T-1 the folder is <app root>/Uploads/Docs/T-1.
                    var folder = Path.Combine(HttpRuntime.AppDomainAppPath, "Uploads", "Docs", email.TicketNum);
                    foreach (var name in email.Attachments)
                    {
                        var path = Path.Combine(folder, name);
                        // Names with no matching file are skipped without error.
                        if (File.Exists(path))
                        {
                            message.Attachments.Add(new Attachment(path));
                        }
                    }
                }

                // Sending is synchronous, and SMTP failures propagate to the caller.
                client.Send(message);
            }
        }
    }
}
