/*
 * One row per customer sync run: when it ran, who ran it, and how many contacts were added and how
 * many updated.
 */
using System;

namespace Jalredex.TicketingSystem.EntityModel
{
    public class CustomerContactSyncLog
    {
        public int SyncLogID { get; set; }
        public DateTime? SyncDate { get; set; }
        public int NewCount { get; set; }
        public int UpdatedCount { get; set; }
        public string SyncedBy { get; set; }
    }
}
