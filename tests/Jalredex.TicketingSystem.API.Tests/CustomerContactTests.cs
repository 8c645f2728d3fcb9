/*
 * Exercises the customer contact OData endpoint. Contacts are created through Create with the
 * admin token and read back by key with the user token, so the audit fields show which account
 * made each change. Email and phone embed Tag, keeping them unique across runs, so duplicate
 * checks only trip on values a test reuses on purpose.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    [Collection("Api")]
    public class CustomerContactTests
    {
        private readonly ApiFixture _api;

        public CustomerContactTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Posts a contact whose first name is the given word and returns the new key, which the
        /// response carries as its value property.
        /// </summary>
        private int Create(string name)
        {
            var response = _api.Send(HttpMethod.Post, "odata/CustomerContact", _api.Admin, new
            {
                CompanyName = "Acme",
                ContactFirstName = name,
                ContactLastName = "Doe",
                Email = name + _api.Tag + "@acme.test",
                PhoneNumber = name + _api.Tag,
                City = "Austin"
            });
            Assert.Equal(HttpStatusCode.OK, response.Status);
            return (int)response.Body["value"];
        }

        private JToken Contact(int id)
        {
            return _api.Get("odata/CustomerContact(" + id + ")", _api.User).Body;
        }

        [Fact]
        public void ActiveContactsAreListedFilteredAndFoundByKey()
        {
            var id = Create("list");
            Assert.Contains(id, _api.Get("odata/CustomerContact", _api.User).Body["value"].Select(c => (int)c["CustomerContactID"]));
            // The phone number is the name plus Tag, so Single proves the filter matched exactly
            // this contact.
            var filtered = _api.Get("odata/CustomerContact?$filter=PhoneNumber eq 'list" + _api.Tag + "'", _api.User).Body["value"];
            Assert.Equal(id, (int)filtered.Single()["CustomerContactID"]);
            Assert.Equal("Austin", (string)Contact(id)["City"]);
            // A key that no contact has yields 404.
            Assert.Equal(HttpStatusCode.NotFound, _api.Get("odata/CustomerContact(999999)", _api.User).Status);
        }

        [Fact]
        public void PostCreatesAnActiveContactOfTheSignedInUser()
        {
            var contact = Contact(Create("post"));
            // CreatedBy is the admin account because Create posts with the admin token.
            Assert.Equal("alice@jalredex.local", (string)contact["CreatedBy"]);
            Assert.True((bool)contact["IsActive"]);
        }

        [Fact]
        public void PostRefusesNamelessAndDuplicateContacts()
        {
            Create("dup");
            // Each case breaks one rule: no first or last name at all, the phone number of the dup
            // contact, or its email. The error text arrives under Messages.customerContact. The
            // three anonymous objects share property names and types, so they fit in one array.
            var cases = new[]
            {
                (new { ContactFirstName = (string)null, PhoneNumber = "nameless" + _api.Tag, Email = "nameless" + _api.Tag }, "Combination of Customer First Name and Customer Last Name cannot be empty."),
                (new { ContactFirstName = "x", PhoneNumber = "dup" + _api.Tag, Email = "other" + _api.Tag }, "Phone Number dup" + _api.Tag + " already exist"),
                (new { ContactFirstName = "x", PhoneNumber = "other" + _api.Tag, Email = "dup" + _api.Tag + "@acme.test" }, "Email ID dup" + _api.Tag + "@acme.test already exist"),
            };
            foreach (var (body, message) in cases)
            {
                var response = _api.Send(HttpMethod.Post, "odata/CustomerContact", _api.Admin, body);
                Assert.Equal(HttpStatusCode.BadRequest, response.Status);
                Assert.Equal(message, (string)response.Body["Messages"]["customerContact"].Single());
            }
        }

        [Fact]
        public void PatchChangesOnlyTheSentFields()
        {
            var id = Create("patch");
            // UpdatedDate stays a raw string, so any change in the stored timestamp makes the two
            // strings differ.
            var created = (string)Contact(id)["UpdatedDate"];
            // Only City is sent; the checks below show the first name is kept and UpdatedBy
            // switches to the user account that patched.
            var response = _api.Send(new HttpMethod("PATCH"), "odata/CustomerContact(" + id + ")", _api.User, new { City = "Dallas" });
            Assert.Equal(HttpStatusCode.OK, response.Status);
            var contact = Contact(id);
            Assert.Equal("Dallas", (string)contact["City"]);
            Assert.Equal("patch", (string)contact["ContactFirstName"]);
            Assert.Equal("bob@jalredex.local", (string)contact["UpdatedBy"]);
            Assert.NotEqual(created, (string)contact["UpdatedDate"]);
        }

        [Fact]
        public void PutReplacesTheContactAndReportsAFailedSave()
        {
            var id = Create("put");
            // A CompanyName of 201 characters is expected to make the save fail, which the API
            // reports as 400.
            var tooLong = new { CustomerContactID = id, CompanyName = new string('x', 201) };
            Assert.Equal(HttpStatusCode.BadRequest, _api.Send(HttpMethod.Put, "odata/CustomerContact(" + id + ")", _api.User, tooLong).Status);
            // PUT replaces the whole contact, so City, absent from this body, reads back as null.
            _api.Send(HttpMethod.Put, "odata/CustomerContact(" + id + ")", _api.User,
                new { CustomerContactID = id, CompanyName = "Initech", ContactFirstName = "Peter", IsActive = true });
            var contact = Contact(id);
            Assert.Equal("Initech", (string)contact["CompanyName"]);
            Assert.Equal("Peter", (string)contact["ContactFirstName"]);
            Assert.Null((string)contact["City"]);
            Assert.Equal("bob@jalredex.local", (string)contact["UpdatedBy"]);
        }

        [Fact]
        public void DeleteMarksTheContactInactive()
        {
            var id = Create("delete");
            // Deletion only deactivates: the contact leaves the list but stays readable by key
            // with IsActive false.
            Assert.Equal(HttpStatusCode.OK, _api.Send(HttpMethod.Delete, "odata/CustomerContact(" + id + ")", _api.Admin, null).Status);
            Assert.DoesNotContain(id, _api.Get("odata/CustomerContact", _api.User).Body["value"].Select(c => (int)c["CustomerContactID"]));
            Assert.False((bool)Contact(id)["IsActive"]);
        }
    }
}
