/*
 * Contract for recording sent emails in a history and reading that history back.
 */
using System.Collections.Generic;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface INotificationRepository
    {
        void logEmailHistory(EmailHistory emailHistory);
        List<EmailHistory> GetAllHistory();
    }
}
