/*
 * Checks the OData ticket, activity, comment and attachment feeds and the per-user ticket list
 * columns. Tests seed rows with raw SQL keyed by the fixture's TicketIds, then read them back
 * through the shared ApiFixture.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    [Collection("Api")]
    public class TicketTests
    {
        private readonly ApiFixture _api;

        public TicketTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public void TicketsAreListedWithQueryOptions()
        {
            var body = _api.Get("odata/Tickets?$filter=Status eq 'In Progress'&$orderby=TicketNumber desc&$top=2&$count=true", _api.User).Body;
            // The count covers every ticket matching the filter, five, while $top returns just two
            // of them.
            Assert.Equal(5, (int)body["@odata.count"]);
            Assert.Equal(new[] { "TK-6", "TK-5" }, body["value"].Select(t => (string)t["TicketNumber"]));
            var ticket = body["value"].First;
            Assert.Equal("High", (string)ticket["Priority"]);
            Assert.Equal("alice@jalredex.local", (string)ticket["Owner"]);
            Assert.Equal(2, (int)ticket["TicketTypeID"]);
            Assert.Equal(2, (int)ticket["ContactModeID"]);
            Assert.NotNull((string)ticket["DueDateOffset"]);
        }

        [Fact]
        public void ActivitiesAreThoseOfTheFilteredTicket()
        {
            // TicketIds[1] belongs to TK-1, so the row for TicketIds[2] must be left out by the
            // filter.
            _api.Sql("INSERT INTO ActivityLog (TicketHeaderId, Activity, FileName) VALUES (@p0, 'Created', NULL), (@p0, 'Attached', 'log.txt'), (@p1, 'Other', NULL)",
                _api.TicketIds[1], _api.TicketIds[2]);
            var activities = _api.Get("odata/Activities?$filter=TicketNumber eq 'TK-1'", _api.User).Body["value"];
            Assert.Equal(new[] { "Attached", "Created" }, activities.Select(a => (string)a["Activity"]).OrderBy(a => a));
            // The Url uses the numeric ticket id, not the ticket number, before the file name.
            Assert.Equal("http://127.0.0.1:8080/Uploads/Docs/" + _api.TicketIds[1] + "/log.txt", (string)activities.Single(a => (string)a["FileName"] == "log.txt")["Url"]);
        }

        [Fact]
        public void CommentsAreThoseOfTheFilteredTicket()
        {
            // Only the comment on TicketIds[2], which is TK-2, should come back.
            _api.Sql("INSERT INTO TicketComments (TicketHeaderId, Comment) VALUES (@p0, 'first'), (@p1, 'second')", _api.TicketIds[2], _api.TicketIds[3]);
            var comments = _api.Get("odata/Comments?$filter=TicketNumber eq 'TK-2'", _api.User).Body["value"];
            Assert.Equal("first", (string)comments.Single()["Comment"]);
        }

        [Fact]
        public void AttachmentsAreListedWhenTheTicketFolderHoldsFiles()
        {
            // Seeds rows with isDeleted unset, true and false, the last on another ticket.
            _api.Sql("INSERT INTO TicketAttachment (TicketID, FileName, isDeleted) VALUES (@p0, 'kept.txt', NULL), (@p0, 'gone.txt', true), (@p1, 'lost.txt', false)",
                _api.TicketIds[4], _api.TicketIds[5]);
            // Only kept.txt gets a file on disk, under the ticket's upload folder.
            var folder = Path.Combine(ApiFixture.Root, "src", "Uploads", "Docs", _api.TicketIds[4].ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "kept.txt"), "kept");
            // Only kept.txt, both undeleted and present on disk, is listed, and the endpoint
            // answers without a token.
            Assert.Equal("kept.txt", (string)_api.Get("odata/Attachments?ticketId=" + _api.TicketIds[4], null).Body["value"].Single()["FileName"]);
            // lost.txt is not deleted, but its ticket has no folder, so nothing is listed.
            Assert.Empty(_api.Get("odata/Attachments?ticketId=" + _api.TicketIds[5], null).Body["value"]);
        }

        [Fact]
        public void TicketListColumnsAreStoredPerUser()
        {
            _api.Send(HttpMethod.Post, "api/Users/UpdateUserEnabledTicketListColumns", _api.Admin, new[] { "Status", "Owner" });
            var columns = _api.Get("api/Users/GetUserEnabledTicketListColumns", _api.Admin).Body;
            // The enabled columns come back in the order they were posted.
            Assert.Equal(new[] { "Status", "Owner" }, columns.Where(c => (bool)c["IsEnabled"]).Select(c => (string)c["ColumnName"]));
            // The admin's choice leaves the other user's set alone, which still enables
            // TicketNumber.
            Assert.Contains("TicketNumber", _api.Get("api/Users/GetUserEnabledTicketListColumns", _api.User).Body.Where(c => (bool)c["IsEnabled"]).Select(c => (string)c["ColumnName"]));
        }
    }
}
