/*
 * Reads ticket data with Dapper over a per-instance context and replaces a user's column choices
 * in one transaction. Both listings take an empty ticket number to mean all tickets. The dashboard
 * methods fill gaps in memory: trends give every ticket type a count for each day of the window,
 * and open counts give a requested owner with no open tickets a zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public class TicketRepository : ITicketRepository
    {
        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();

        /// <summary>
        /// The activities of the ticket, all when no ticket number is given; an activity on an
        /// uploaded file points at it under the API's base url.
        /// </summary>
        public List<ActivityHistory> GetTicketActivityList(string ticketNumber, string url)
        {
            // Url is built only when FileName is not empty: base url "base/", header 12 and file
            // a.pdf give "base/Uploads/Docs/12/a.pdf"; otherwise CASE yields null. A null
            // ticketNumber matches no rows, since both comparisons are then null.
            return _db.Connection.Query<ActivityHistory>(
                @"SELECT a.ActivityLogID, t.TicketNumber, a.Activity, a.FileName, a.CreatedBy, a.CreatedDate,
                    CASE WHEN a.FileName <> '' THEN @url || 'Uploads/Docs/' || t.TicketHeaderId || '/' || a.FileName END AS Url
                  FROM ActivityLog a JOIN TicketHeader t ON t.TicketHeaderId = a.TicketHeaderId
                  WHERE @ticketNumber = '' OR t.TicketNumber = @ticketNumber ORDER BY a.CreatedDate DESC, a.ActivityLogID DESC",
                new { ticketNumber, url }).ToList();
        }

        /// <summary>
        /// The comments of the ticket, all when no ticket number is given.
        /// </summary>
        public List<CommentDto> GetTicketComments(string ticketNumber)
        {
            return _db.Connection.Query<CommentDto>(
                @"SELECT c.TicketCommentsID, t.TicketNumber, c.Comment, c.CreatedBy, c.CreatedDate
                  FROM TicketComments c JOIN TicketHeader t ON t.TicketHeaderId = c.TicketHeaderId
                  WHERE @ticketNumber = '' OR t.TicketNumber = @ticketNumber ORDER BY c.CreatedDate DESC, c.TicketCommentsID DESC",
                new { ticketNumber }).ToList();
        }

        public List<uspGetUserEnabledColumns_Result> GetUserEnabledTicketListColumnList(string user)
        {
            return _db.Connection.Query<uspGetUserEnabledColumns_Result>("SELECT * FROM uspGetUserEnabledColumns(@user)", new { user }).ToList();
        }

        /// <summary>
        /// Replaces the user's enabled columns by the named ones.
        /// </summary>
        public void UpdateUserEnabledTicketListColumnList(string user, List<string> enabledColumns)
        {
            // Delete and insert share one transaction, so a failure keeps the old choice; the
            // connection is opened for BeginTransaction and closed in finally.
            _db.Connection.Open();
            try
            {
                using (var transaction = _db.Connection.BeginTransaction())
                {
                    _db.Connection.Execute("DELETE FROM UserTicketListColumn WHERE UserName = @user", new { user }, transaction);
                    // Only names found in TicketListColumn are inserted, and each matching column
                    // appears once even if named twice; a null list becomes an empty array and so
                    // clears all of the user's columns.
                    _db.Connection.Execute(
                        "INSERT INTO UserTicketListColumn (UserName, ColumnID) SELECT @user, ColumnID FROM TicketListColumn WHERE ColumnName = ANY(@enabledColumns)",
                        new { user, enabledColumns = (enabledColumns ?? new List<string>()).ToArray() }, transaction);
                    transaction.Commit();
                }
            }
            finally
            {
                _db.Connection.Close();
            }
        }

        public List<TicketType> GetTicketTypes()
        {
            return _db.Connection.Query<TicketType>("SELECT * FROM TicketType ORDER BY TicketTypeID").ToList();
        }

        public List<ContactMode> GetContacts()
        {
            return _db.Connection.Query<ContactMode>("SELECT * FROM ContactMode ORDER BY ContactModeId").ToList();
        }

        /// <summary>
        /// For each ticket type, the tickets created per day over the last days up to localDateTime,
        /// of the given comma-separated status ids (all when none) and of the owner when one is given.
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> GetTicketTypeTrends(string user, string statusIds, int days, DateTime localDateTime)
        {
            // " 1, 3" parses to [1, 3]. A non-number throws FormatException before any query runs,
            // and a null or empty string gives an empty array, which the SQL treats as no status
            // filter.
            var statuses = (statusIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => int.Parse(id.Trim())).ToArray();
            var lastDay = localDateTime.Date;
            // The window is half-open: with lastDay D and days = 7 it runs from D-6 up to but not
            // including D+1, which is seven whole days. Days of 0 or less give no rows and empty
            // per-day maps.
            var rows = _db.Connection.Query<(int TicketTypeID, DateTime Day, int Count)>(
                @"SELECT TicketTypeID, CAST(CreatedDate AT TIME ZONE 'UTC' AS date) AS Day, CAST(count(*) AS int) AS Count FROM TicketHeader
                  WHERE CreatedDate AT TIME ZONE 'UTC' >= @firstDay AND CreatedDate AT TIME ZONE 'UTC' < @endDay
                    AND (cardinality(@statuses) = 0 OR StatusID = ANY(@statuses))
                    AND (@user = '' OR lower(Owner) = lower(@user))
                  GROUP BY 1, 2",
                new { firstDay = lastDay.AddDays(1 - days), endDay = lastDay.AddDays(1), statuses, user = user ?? string.Empty }).ToList();

            var trends = new Dictionary<string, Dictionary<string, int>>();
            // Ticket types come from a second query, so a type with no tickets still gets zeros;
            // Add throws if two types share a DisplayName.
            foreach (var type in GetTicketTypes())
            {
                var perDay = new Dictionary<string, int>();
                for (var day = lastDay.AddDays(1 - days); day <= lastDay; day = day.AddDays(1))
                {
                    // Sum gives 0 when no row matches; the keys are yyyy-MM-dd strings, one for
                    // each day of the window.
                    perDay.Add(day.ToString("yyyy-MM-dd"), rows.Where(r => r.TicketTypeID == type.TicketTypeID && r.Day == day).Sum(r => r.Count));
                }
                trends.Add(type.DisplayName, perDay);
            }
            return trends;
        }

        /// <summary>
        /// The open (In Progress) tickets per owner, of the given comma-separated owners or of all.
        /// </summary>
        public Dictionary<string, int> OpenTicketCountByUser(string users)
        {
            // Owners are trimmed and lowercased to match the query's lower(Owner) keys, so " A, b"
            // asks for "a" and "b".
            var owners = (users ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(u => u.Trim().ToLower()).ToArray();
            var rows = _db.Connection.Query<(string Owner, int Count)>(
                @"SELECT lower(t.Owner) AS Owner, CAST(count(*) AS int) AS Count FROM TicketHeader t JOIN TicketStatus s ON s.StatusID = t.StatusID
                  WHERE s.DisplayName = 'In Progress' AND t.Owner IS NOT NULL GROUP BY 1 ORDER BY 1").ToDictionary(r => r.Owner, r => r.Count);
            // With no owners given, every owner with open tickets is returned. Otherwise Distinct
            // prevents a duplicate-key exception in ToDictionary, and an owner missing from the
            // counts maps to 0.
            return owners.Length == 0 ? rows : owners.Distinct().ToDictionary(o => o, o => rows.ContainsKey(o) ? rows[o] : 0);
        }
    }
}
