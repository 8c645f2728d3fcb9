/*
 * Contract for the ERP contact sync: read the last log, fetch contacts with their new-contact
 * count through the out parameter, then write them back together with that count.
 */
using System;
using System.Collections.Generic;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface ICustomerSyncRepository
    {
        CustomerContactSyncLog GetLastRunCustomerSyncLog();
        List<CustomerContactDto> GetCustomerContactsFromIntutiveByDay(DateTime syncDate, string user, out int newDataCount);
        List<CustomerContactDto> GetAllCustomerContactsFromIntutive(string user, out int newDataCount);
        bool InsertOrUpdateTTSCustomerContact(List<CustomerContactDto> customerContacts, string user, int newDataCount);
    }
}
