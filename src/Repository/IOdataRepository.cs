/*
 * Contract for reading, adding and updating customer contacts, saving pending changes, listing
 * tickets, and setting a contact's Intuitive customer and contact ids directly.
 */
using System.Collections.Generic;
using System.Linq;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface IOdataRepository
    {
        IQueryable<CustomerContact> CustomerContacts();
        CustomerContact CustomerContacts(int key);
        void Add(CustomerContact customerContact);
        bool Update(CustomerContact existingContact, CustomerContact updatedContact);
        bool CustomerContactExists(int key);
        int SaveChanges();
        void Dispose(bool disposing);
        List<uspGetTickets_Result> uspGetTickets();
        void UpdateCustomerContactIntuitiveID(int customerContactId, int? intuitiveCustomerId, int? intuitiveContactId);
    }
}
