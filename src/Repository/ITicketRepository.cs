/*
 * Contract for ticket data: activity and comment lists by ticket number, a user's enabled ticket
 * list columns, ticket type and contact mode lookups, daily trends per ticket type, and open
 * ticket counts per user.
 */
using System;
using System.Collections.Generic;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface ITicketRepository
    {
        List<ActivityHistory> GetTicketActivityList(string ticketNumber, string url);
        List<CommentDto> GetTicketComments(string ticketNumber);
        List<uspGetUserEnabledColumns_Result> GetUserEnabledTicketListColumnList(string user);
        void UpdateUserEnabledTicketListColumnList(string user, List<string> enabledColumns);
        List<TicketType> GetTicketTypes();
        List<ContactMode> GetContacts();
        /// <summary>
        /// Keyed by ticket type display name, then by day.
        /// </summary>
        Dictionary<string, Dictionary<string, int>> GetTicketTypeTrends(string user, string statusIds, int days, DateTime localDateTime);
        Dictionary<string, int> OpenTicketCountByUser(string users);
    }
}
