/*
 * Tests contact sync from the ERP database, pushing a contact into it, and reading its lookup and
 * sales order data. xUnit builds a new instance per test, so the constructor empties the ERP
 * tables and the sync log before every test. Sync results then depend only on rows the test adds.
 * Sync calls a sync action with the admin token and returns the plain string the API answers with.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    [Collection("Api")]
    public class ErpTests
    {
        private const string NothingToSync = "No new/modified customer contact found to sync with TTS";
        private const string Synced = "Customer Contacts Synced Successfully";
        private readonly ApiFixture _api;

        public ErpTests(ApiFixture api)
        {
            _api = api;
            // Erp<object> runs statements that return no value.
            _api.Erp<object>("DELETE FROM SalesOrderItem; DELETE FROM SalesOrder; DELETE FROM Contact; DELETE FROM Customer");
            _api.Sql("DELETE FROM CustomerContactSyncLog");
        }

        private string Sync(string action)
        {
            return (string)_api.Send(HttpMethod.Post, "api/ContactSync/" + action, _api.Admin, null).Body;
        }

        private int AddErpContact(string lastName)
        {
            var customer = _api.Erp<int>("INSERT INTO Customer (CustomerName, City) VALUES ('Globex', 'Springfield') RETURNING CustomerID");
            return _api.Erp<int>("INSERT INTO Contact (CustomerID, FirstName, LastName, Email) VALUES (@p0, 'Hank', @p1, @p1) RETURNING ContactID", customer, lastName + _api.Tag);
        }

        private string OurLastName(int erpContactId)
        {
            // Finds the local contact copied from the given ERP contact through its ERP contact id
            // column.
            return _api.Scalar<string>("SELECT ContactLastName FROM CustomerContact WHERE IntuitiveContactID = @p0", erpContactId);
        }

        [Fact]
        public void InitialSyncCopiesEveryErpContactAndLogsIt()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Send(HttpMethod.Post, "api/ContactSync/InitialCustomerContact", null, null).Status);
            // With an empty ERP nothing is synced and no log row is written, as the final log
            // check finds only two rows.
            Assert.Equal(NothingToSync, Sync("InitialCustomerContact"));
            var first = AddErpContact("first");
            Assert.Equal(Synced, Sync("InitialCustomerContact"));
            var second = AddErpContact("second");
            // The next run must both insert the second contact and update the renamed one in
            // place.
            _api.Erp<object>("UPDATE Contact SET LastName = 'renamed' WHERE ContactID = @p0", first);
            Assert.Equal(Synced, Sync("InitialCustomerContact"));
            Assert.Equal("renamed", OurLastName(first));
            Assert.Equal("second" + _api.Tag, OurLastName(second));
            Assert.Equal(1L, _api.Scalar<long>("SELECT count(*) FROM CustomerContact WHERE IntuitiveContactID = @p0", first));
            // One log row per successful sync, as new/updated: the first run added 1 and updated
            // 0, the second added 1 and updated 1.
            Assert.Equal("1/0,1/1", _api.Scalar<string>("SELECT string_agg(NewCount || '/' || UpdatedCount, ',' ORDER BY SyncLogID) FROM CustomerContactSyncLog"));
        }

        [Fact]
        public void SyncCopiesTheContactsModifiedSinceTheLastSync()
        {
            var old = AddErpContact("old");
            // With no sync log row, the incremental sync finds nothing even though the ERP holds a
            // contact.
            Assert.Equal(NothingToSync, Sync("CustomerContact"));
            // A log row one hour old places the contact added just now after the last sync.
            _api.Sql("INSERT INTO CustomerContactSyncLog (SyncDate, NewCount, UpdatedCount) VALUES (now() AT TIME ZONE 'UTC' - interval '1 hour', 0, 0)");
            Assert.Equal(Synced, Sync("CustomerContact"));
            Assert.Equal("old" + _api.Tag, OurLastName(old));
            // The successful sync logged itself, so nothing is newer than the last sync any more.
            Assert.Equal(NothingToSync, Sync("CustomerContact"));
        }

        [Fact]
        public void CustomerTypesAndPaymentTermsAreListed()
        {
            Assert.Contains("Dealer", _api.Get("api/PushtoIntutive/CustomerType", _api.User).Body.Select(t => (string)t["Description"]));
            Assert.Contains("Net 30", _api.Get("api/PushtoIntutive/PaymentDescription", _api.User).Body.Select(t => (string)t["Description"]));
        }

        [Fact]
        public void PushAddsTheCustomerToTheErpAndKeepsItsIds()
        {
            var contact = _api.Scalar<int>("INSERT INTO CustomerContact (CompanyName, IsActive) VALUES ('Pushed', true) RETURNING CustomerContactID");
            // CustomerInformationID names the local contact that the new ERP customer is linked
            // back to.
            var body = new { CustomerTypeID = 2, PaymentTermID = 1, CustomerInformation = new { CustomerInformationID = contact, CompanyName = "Pushed" + _api.Tag, ContactFirstName = "Pat" } };
            var response = _api.Send(HttpMethod.Post, "api/PushtoIntutive", _api.User, body);
            Assert.Equal(HttpStatusCode.OK, response.Status);
            Assert.Equal(contact, (int)response.Body["CustomerInformation"]["CustomerInformationID"]);
            // The ERP customer is found by its tagged name and the type sent. The local contact
            // must hold its id, and the ERP contact must carry the first name.
            var customer = _api.Erp<int>("SELECT CustomerID FROM Customer WHERE CustomerName = @p0 AND CustomerTypeID = 2", "Pushed" + _api.Tag);
            Assert.Equal(customer, _api.Scalar<int>("SELECT IntuitiveCustomerID FROM CustomerContact WHERE CustomerContactID = @p0", contact));
            Assert.Equal("Pat", _api.Erp<string>("SELECT FirstName FROM Contact WHERE CustomerID = @p0", customer));
            // A body without CustomerInformation is refused.
            Assert.Equal(HttpStatusCode.BadRequest, _api.Send(HttpMethod.Post, "api/PushtoIntutive", _api.User, new { CustomerTypeID = 2 }).Status);
        }

        [Fact]
        public void SalesOrdersAreFoundByIdAndBySerialNumber()
        {
            var customer = _api.Erp<int>("INSERT INTO Customer (CustomerName) VALUES ('Orders') RETURNING CustomerID");
            // SalesOrder takes positional values with the customer bound to @p0; the item links
            // serial SN-7 to order SO-7.
            _api.Erp<object>("INSERT INTO SalesOrder VALUES ('SO-7', @p0, '2026-12-01', 'Shipped', 12.5); INSERT INTO SalesOrderItem (SalesOrderID, SerialNo, ModelNo) VALUES ('SO-7', 'SN-7', 'M-7')", customer);
            var order = _api.Get("api/SalesOrder/SalesOrder?salesOrderId=SO-7", _api.User).Body;
            Assert.Equal("Orders", (string)order["CustomerName"]);
            Assert.Equal(12.5m, (decimal)order["TotalAmount"]);
            var item = _api.Get("api/SalesOrder/SalesOrderInfobySerialNo?serialNo=SN-7", _api.User).Body;
            Assert.Equal("SO-7/M-7", (string)item["SalesOrderID"] + "/" + (string)item["ModelNo"]);
            // An unknown id or serial answers with JSON null, which parses to a null-typed JToken
            // rather than a null Body.
            Assert.Equal(JTokenType.Null, _api.Get("api/SalesOrder/SalesOrder?salesOrderId=SO-0", _api.User).Body.Type);
            Assert.Equal(JTokenType.Null, _api.Get("api/SalesOrder/SalesOrderInfobySerialNo?serialNo=SN-0", _api.User).Body.Type);
        }
    }
}
