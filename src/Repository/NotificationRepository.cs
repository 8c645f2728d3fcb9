/*
 * Writes one email history row per call and reads all rows back by ID, using Dapper over a
 * database context that each repository instance owns.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public class NotificationRepository : INotificationRepository
    {
        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();

        public void logEmailHistory(EmailHistory emailHistory)
        {
            // Dapper fills each @name from the emailHistory property of the same name; ID is not
            // in the column list.
            _db.Connection.Execute(
                @"INSERT INTO EmailHistory (TicketID, ToAddress, FromAddress, Subject, Body, Attachments, EmailType, UserName, CreatedOn)
                  VALUES (@TicketID, @ToAddress, @FromAddress, @Subject, @Body, @Attachments, @EmailType, @UserName, @CreatedOn)",
                emailHistory);
        }

        public List<EmailHistory> GetAllHistory()
        {
            return _db.Connection.Query<EmailHistory>("SELECT * FROM EmailHistory ORDER BY ID").ToList();
        }
    }
}
