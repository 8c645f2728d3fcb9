/*
 * Works on a different database context from the ticketing repositories. Two lookups return rows
 * as dynamic objects. Add passes a customer's company, contact and address fields, with the chosen
 * type and payment term, to a database function and returns its single result row.
 */
using System.Collections.Generic;
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    /// <summary>
    /// Adds customers to the Intuitive ERP and reads its lists.
    /// </summary>
    public class PushtoIntutiveRepository : IPushtoIntutiveRepository
    {
        private readonly IntuitiveEntities _db = new IntuitiveEntities();

        public IEnumerable<dynamic> GetCustomerType()
        {
            // The quoted aliases keep the case of the column names, so the dynamic rows expose
            // CustomerTypeID and Description exactly; PostgreSQL folds unquoted names to lower
            // case.
            return _db.Connection.Query(@"SELECT CustomerTypeID AS ""CustomerTypeID"", Description AS ""Description"" FROM CustomerType ORDER BY CustomerTypeID");
        }

        public IEnumerable<dynamic> GetPaymentDescription()
        {
            return _db.Connection.Query(@"SELECT PaymentTermID AS ""PaymentTermID"", Description AS ""Description"" FROM PaymentTerm ORDER BY PaymentTermID");
        }

        public TTS_uspAddNewCustomer_Result Add(PushtoIntutive pushtoIntutive)
        {
            var customer = pushtoIntutive.CustomerInformation;
            // QuerySingle throws unless the function returns exactly one row; the member names of
            // the anonymous object become the @ parameters.
            return _db.Connection.QuerySingle<TTS_uspAddNewCustomer_Result>(
                @"SELECT * FROM TTS_uspAddNewCustomer(@CompanyName, @CustomerTypeID, @PaymentTermID, @Address, @City, @State, @Country, @Zip,
                    @ContactFirstName, @ContactLastName, @Email, @PhoneNumber, @PhoneExt)",
                new
                {
                    customer.CompanyName,
                    pushtoIntutive.CustomerTypeID,
                    pushtoIntutive.PaymentTermID,
                    customer.Address,
                    customer.City,
                    customer.State,
                    customer.Country,
                    customer.Zip,
                    customer.ContactFirstName,
                    customer.ContactLastName,
                    customer.Email,
                    customer.PhoneNumber,
                    customer.PhoneExt
                });
        }
    }
}
