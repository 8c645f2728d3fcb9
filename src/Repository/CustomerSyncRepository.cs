/*
 * Copies customer contacts from the Intuitive ERP database into the ticketing database with
 * Dapper. A caller reads the last sync log to pick a start date. It then fetches either the
 * contacts changed since that date or all contacts, which also yields the count of new ones. Both
 * go to InsertOrUpdateTTSCustomerContact, which updates or inserts every contact and writes one
 * log row in a single transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    /// <summary>
    /// Copies the customer contacts of the Intuitive ERP into the ticketing database.
    /// </summary>
    public class CustomerSyncRepository : ICustomerSyncRepository
    {
        /// <summary>
        /// Yields one row per contact joined to its customer, so customers without contacts are
        /// left out. ModifiedDate is the later of the two records' dates; PostgreSQL's GREATEST
        /// ignores a null one.
        /// </summary>
        private const string IntuitiveContacts =
            @"SELECT c.CustomerID AS IntuitiveCustomerID, ct.ContactID AS IntuitiveContactID, c.CustomerName AS CompanyName,
                ct.FirstName AS ContactFirstName, ct.LastName AS ContactLastName, ct.Email, ct.Phone AS PhoneNumber, ct.PhoneExt,
                ct.Phone2, ct.PhoneExt2, c.City, c.State, c.Country, c.Zip, GREATEST(c.ModifiedDate, ct.ModifiedDate) AS ModifiedDate
              FROM Contact ct JOIN Customer c ON c.CustomerID = ct.CustomerID";

        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();
        private readonly IntuitiveEntities _intuitive = new IntuitiveEntities();

        public CustomerContactSyncLog GetLastRunCustomerSyncLog()
        {
            // Takes the latest run by SyncDate, with ties broken by the higher SyncLogID. Returns
            // null when no run is logged.
            return _db.Connection.QueryFirstOrDefault<CustomerContactSyncLog>("SELECT * FROM CustomerContactSyncLog ORDER BY SyncDate DESC, SyncLogID DESC LIMIT 1");
        }

        public List<CustomerContactDto> GetCustomerContactsFromIntutiveByDay(DateTime syncDate, string user, out int newDataCount)
        {
            // The >= keeps contacts changed exactly at syncDate, so they may come back on the next
            // run; the upsert then updates them instead of adding duplicates.
            var contacts = _intuitive.Connection.Query<CustomerContactDto>(
                IntuitiveContacts + " WHERE GREATEST(c.ModifiedDate, ct.ModifiedDate) >= @syncDate ORDER BY ct.ContactID", new { syncDate }).ToList();
            // Counted against the ticketing database before anything is written.
            newDataCount = CountNew(contacts);
            return contacts;
        }

        public List<CustomerContactDto> GetAllCustomerContactsFromIntutive(string user, out int newDataCount)
        {
            var contacts = _intuitive.Connection.Query<CustomerContactDto>(IntuitiveContacts + " ORDER BY ct.ContactID").ToList();
            newDataCount = CountNew(contacts);
            return contacts;
        }

        /// <summary>
        /// Adds the contacts that are new, updates those known by their ERP contact id, and logs the sync.
        /// </summary>
        public bool InsertOrUpdateTTSCustomerContact(List<CustomerContactDto> customerContacts, string user, int newDataCount)
        {
            // One UTC timestamp stamps every row and the log entry of this run.
            var now = DateTime.UtcNow;
            // Opened explicitly because BeginTransaction needs an open connection. Dapper leaves
            // an open connection open, and the finally closes it on any outcome.
            _db.Connection.Open();
            try
            {
                // If anything throws before Commit, disposing the transaction rolls it back, so no
                // contact change and no log row remain.
                using (var transaction = _db.Connection.BeginTransaction())
                {
                    foreach (var contact in customerContacts)
                    {
                        // Every DTO property becomes a parameter, plus @user and @now;
                        // ModifiedDate is passed but not used by the SQL.
                        var parameters = new DynamicParameters(contact);
                        parameters.AddDynamicParams(new { user, now });
                        // Every ticketing row with this ERP contact id is updated. IsActive and
                        // the creation stamps keep their values.
                        var updated = _db.Connection.Execute(
                            @"UPDATE CustomerContact SET IntuitiveCustomerID = @IntuitiveCustomerID, CompanyName = @CompanyName,
                                ContactFirstName = @ContactFirstName, ContactLastName = @ContactLastName, Email = @Email, PhoneNumber = @PhoneNumber,
                                PhoneExt = @PhoneExt, Phone2 = @Phone2, PhoneExt2 = @PhoneExt2, City = @City, State = @State, Country = @Country,
                                Zip = @Zip, UpdatedBy = @user, UpdatedDate = @now
                              WHERE IntuitiveContactID = @IntuitiveContactID", parameters, transaction);
                        // No match means a new contact: it is inserted as active, with CreatedDate
                        // and UpdatedDate set to now and UpdatedBy not set. A contact listed twice
                        // is inserted once, then updated by its second entry.
                        if (updated == 0)
                        {
                            _db.Connection.Execute(
                                @"INSERT INTO CustomerContact (CompanyName, ContactFirstName, ContactLastName, Email, PhoneNumber, PhoneExt, Phone2,
                                    PhoneExt2, City, State, Country, Zip, IsActive, CreatedBy, CreatedDate, UpdatedDate, IntuitiveCustomerID, IntuitiveContactID)
                                  VALUES (@CompanyName, @ContactFirstName, @ContactLastName, @Email, @PhoneNumber, @PhoneExt, @Phone2,
                                    @PhoneExt2, @City, @State, @Country, @Zip, true, @user, @now, @now, @IntuitiveCustomerID, @IntuitiveContactID)",
                                parameters, transaction);
                        }
                    }
                    // UpdatedCount is derived, not counted: 120 contacts with newDataCount 15 log
                    // NewCount 15 and UpdatedCount 105. An empty list still logs a run with zero
                    // counts.
                    _db.Connection.Execute(
                        "INSERT INTO CustomerContactSyncLog (SyncDate, NewCount, UpdatedCount, SyncedBy) VALUES (@now, @newDataCount, @updatedCount, @user)",
                        new { now, newDataCount, updatedCount = customerContacts.Count - newDataCount, user }, transaction);
                    transaction.Commit();
                }
            }
            finally
            {
                _db.Connection.Close();
            }
            // Returns true whenever it completes; failures surface as exceptions.
            return true;
        }

        /// <summary>
        /// Loads every known ERP contact id, then counts the contacts whose id is not among them.
        /// Known ids 1 and 2 with contacts 1, 3 and 4 give 2. A new contact listed twice counts
        /// twice.
        /// </summary>
        private int CountNew(List<CustomerContactDto> contacts)
        {
            var known = _db.Connection.Query<int>("SELECT IntuitiveContactID FROM CustomerContact WHERE IntuitiveContactID IS NOT NULL").ToList();
            return contacts.Count(c => !known.Contains(c.IntuitiveContactID));
        }
    }
}
