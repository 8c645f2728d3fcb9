/*
 * Stages customer contact writes per repository instance: the single-contact lookup and Add record
 * contact objects in a map, and SaveChanges writes every recorded object, inserting new ones and
 * updating the rest by the id they were read with. The list query, the existence check, the ticket
 * listing and the Intuitive id update go straight to the database and record nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    /// <summary>
    /// Customer contacts and tickets; the contacts handed out or added are written by SaveChanges.
    /// </summary>
    public class OdataRepository : IOdataRepository
    {
        private const string ContactColumns = "CompanyName, ContactFirstName, ContactLastName, Email, PhoneNumber, PhoneExt, Phone2, PhoneExt2, City, State, Country, Zip, IsActive, CreatedBy, CreatedDate, UpdatedBy, UpdatedDate, IntuitiveCustomerID, IntuitiveContactID";

        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();
        private readonly Dictionary<CustomerContact, int> _trackedContacts = new Dictionary<CustomerContact, int>();

        public IQueryable<CustomerContact> CustomerContacts()
        {
            return _db.Connection.Query<CustomerContact>("SELECT * FROM CustomerContact ORDER BY CustomerContactID").AsQueryable();
        }

        public CustomerContact CustomerContacts(int key)
        {
            var customerContact = _db.Connection.QuerySingleOrDefault<CustomerContact>("SELECT * FROM CustomerContact WHERE CustomerContactID = @key", new { key });
            if (customerContact != null)
            {
                // Recording the id here lets SaveChanges update this row even if the caller
                // changes CustomerContactID on the object.
                _trackedContacts[customerContact] = key;
            }
            return customerContact;
        }

        public void Add(CustomerContact customerContact)
        {
            _trackedContacts[customerContact] = 0;
        }

        public bool Update(CustomerContact existingContact, CustomerContact updatedContact)
        {
            return CustomerContactExists(existingContact.CustomerContactID);
        }

        public bool CustomerContactExists(int key)
        {
            return _db.Connection.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM CustomerContact WHERE CustomerContactID = @key)", new { key });
        }

        public int SaveChanges()
        {
            // ToList copies the entries first, because the loop writes back into the dictionary
            // after an insert, and changing a dictionary while enumerating it throws.
            foreach (var tracked in _trackedContacts.ToList())
            {
                var parameters = new DynamicParameters(tracked.Key);
                if (tracked.Value == 0)
                {
                    var id = _db.Connection.ExecuteScalar<int>("INSERT INTO CustomerContact (" + ContactColumns + ") VALUES (@" + ContactColumns.Replace(", ", ", @") + ") RETURNING CustomerContactID", parameters);
                    // The new id goes onto the object and into the map, so later SaveChanges calls
                    // update this row instead of inserting it again.
                    tracked.Key.CustomerContactID = id;
                    _trackedContacts[tracked.Key] = id;
                }
                else
                {
                    parameters.Add("TrackedID", tracked.Value);
                    _db.Connection.Execute("UPDATE CustomerContact SET (" + ContactColumns + ") = (@" + ContactColumns.Replace(", ", ", @") + ") WHERE CustomerContactID = @TrackedID", parameters);
                }
            }
            // This is the number of recorded contacts, not the number of rows changed; every
            // recorded contact is written again on each call.
            return _trackedContacts.Count;
        }

        public List<uspGetTickets_Result> uspGetTickets()
        {
            return _db.Connection.Query<uspGetTickets_Result>("SELECT * FROM uspGetTickets()").ToList();
        }

        public void UpdateCustomerContactIntuitiveID(int customerContactId, int? intuitiveCustomerId, int? intuitiveContactId)
        {
            _db.Connection.Execute(
                "UPDATE CustomerContact SET IntuitiveCustomerID = @intuitiveCustomerId, IntuitiveContactID = @intuitiveContactId WHERE CustomerContactID = @customerContactId",
                new { customerContactId, intuitiveCustomerId, intuitiveContactId });
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                _db.Dispose();
            }
        }
    }
}
