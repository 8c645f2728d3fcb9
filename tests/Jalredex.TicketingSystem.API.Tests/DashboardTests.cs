/*
 * Checks each dashboard endpoint against the six fixture tickets. Calls with the admin token or an
 * empty user return totals, while calls with the user token or a named user return one owner's
 * share. Counts flattens a row array into text such as "Phone=2,Email=1", so one assertion
 * compares a whole result. Example: the user account owns TK-1, TK-2, TK-4 and TK-5, and TK-4 is
 * the only closed ticket, giving it 3 open and 1 closed.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    /// <summary>
    /// Counts over the tickets of the fixture: TK-1..TK-6, where TK-4 alone is completed and has no due date.
    /// </summary>
    [Collection("Api")]
    public class DashboardTests
    {
        private readonly ApiFixture _api;
        /// <summary>
        /// Now in round-trip "o" format, escaped for the query string, so the server measures
        /// overdue and due windows from the instant the tickets were dated by.
        /// </summary>
        private readonly string _now;

        public DashboardTests(ApiFixture api)
        {
            _api = api;
            _now = Uri.EscapeDataString(api.Now.ToString("o"));
        }

        private JToken Get(string path, string token)
        {
            return _api.Get("api/Dashboard/" + path, token).Body;
        }

        private JToken Post(string path)
        {
            return _api.Send(HttpMethod.Post, "api/Dashboard/" + path, _api.User, null).Body;
        }

        /// <summary>
        /// Each row becomes name=count, with several count fields joined by '/'. For example, the
        /// row {ID:1, OpenTicketCount:5, ClosedTicketCount:1} gives "1=5/1". Rows are joined by
        /// commas in response order.
        /// </summary>
        private static string Counts(JToken rows, string name, params string[] counts)
        {
            return string.Join(",", rows.Select(r => r[name] + "=" + string.Join("/", counts.Select(c => (string)r[c]))));
        }

        [Fact]
        public void FirstRowTilesCountForAllAndForAnOwnerOrFollower()
        {
            var all = Get("FirstRowGraphs?user=&localDateTime=" + _now, _api.User);
            Assert.Equal("1=5,2=2,3=2,4=1,5=5", Counts(all, "DashboardID", "Count"));
            // The user is given with a capital letter, yet the tile's filter link carries the
            // address in lower case.
            var bob = Get("FirstRowGraphs?user=Bob@jalredex.local&localDateTime=" + _now, _api.User);
            Assert.Equal("Open Tickets=3,High Priority=1,Tickets Overdue=1,Critical=0,Following=1", Counts(bob, "Header", "Count"));
            Assert.Equal("bob@jalredex.local", (string)bob[0]["QuerystringUrl"]["filterModel"]["Owner"]["filter"]);
            // The fourth tile's link filters due dates from ten days before today, in UTC.
            Assert.Equal(DateTime.UtcNow.Date.AddDays(-10).ToString("yyyy-MM-dd"), (string)bob[3]["QuerystringUrl"]["filterModel"]["DueDate"]["dateFrom"]);
        }

        [Fact]
        public void TicketTypesCountAllForAnAdminAndTheCallersOwnOtherwise()
        {
            Assert.Equal("Technical Support=2,Service Request=2,Complaint=1,Sales Inquiry=1", Counts(Get("TicketType", _api.Admin), "Header", "Count"));
            // Only owned tickets count here. Both Service Request tickets, TK-3 and TK-6, belong
            // to the admin account, so the user account's following of TK-3 adds nothing.
            Assert.Equal("Technical Support=2,Service Request=0,Complaint=1,Sales Inquiry=1", Counts(Get("TicketType", _api.User), "Header", "Count"));
        }

        [Fact]
        public void OpenAndClosedCountAllForAnAdminAndTheCallersOwnOtherwise()
        {
            Assert.Equal("1=5/1", Counts(Get("OpenvsClosed", _api.Admin), "ID", "OpenTicketCount", "ClosedTicketCount"));
            Assert.Equal("1=3/1", Counts(Get("OpenvsClosed", _api.User), "ID", "OpenTicketCount", "ClosedTicketCount"));
        }

        [Fact]
        public void ContactModesCountAllForAnAdminAndTheCallersOwnOtherwise()
        {
            Assert.Equal("Phone=2,Email=2,Web=1,Walk-in=1", Counts(Get("ContactModeTrend", _api.Admin), "ContactMode", "Count"));
            // For the user account Web is 0, since TK-3, the only Web ticket, is the admin
            // account's, and Email keeps only TK-2.
            Assert.Equal("Phone=2,Email=1,Web=0,Walk-in=1", Counts(Get("ContactModeTrend", _api.User), "ContactMode", "Count"));
        }

        [Fact]
        public void TrendCountsTicketsOfTheStatusesPerTypeAndDay()
        {
            // Today-2, today-1 and today as yyyy-MM-dd keys, matching the per-type date maps the
            // endpoint returns.
            var days = Enumerable.Range(-2, 3).Select(d => _api.Now.Date.AddDays(d).ToString("yyyy-MM-dd")).ToArray();
            // With status 2 and three days, the counts come out as follows. Technical Support has
            // TK-2 two days ago and TK-1 yesterday. Service Request has TK-6 yesterday, while TK-3
            // is twenty days old. The closed TK-4 drops out of Complaint, and TK-5 of today is the
            // Sales Inquiry.
            var all = Get("TicketTrendsAdmin?user=&statusIds=2&days=3&localDateTime=" + _now, _api.Admin);
            Assert.Equal(new[] { 1, 1, 0 }, days.Select(d => (int)all["Technical Support"][d]));
            Assert.Equal(new[] { 0, 1, 0 }, days.Select(d => (int)all["Service Request"][d]));
            Assert.Equal(new[] { 0, 0, 0 }, days.Select(d => (int)all["Complaint"][d]));
            Assert.Equal(new[] { 0, 0, 1 }, days.Select(d => (int)all["Sales Inquiry"][d]));
            // For the user account, statuses 2 and 4 over two days cover yesterday and today. The
            // closed TK-4 now counts under Complaint, and the day before yesterday is absent from
            // the map.
            var bob = Get("TicketTrendsAdmin?user=bob@jalredex.local&statusIds=2,4&days=2&localDateTime=" + _now, _api.Admin);
            Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { bob["Technical Support"][days[1]], bob["Complaint"][days[1]], bob["Service Request"][days[1]], bob["Sales Inquiry"][days[2]] }.Select(c => (int)c));
            Assert.Null(bob["Technical Support"][days[0]]);
        }

        [Fact]
        public void OpenTicketStatusCountsOverdueAndTotalPerPriority()
        {
            // Five open tickets per priority, with TK-2 and TK-3 overdue; TK-1, due in half a day,
            // is not. For the user account TK-3 and TK-6 drop out, leaving one overdue of three.
            Assert.Equal("High=0/2,Low=1/1,Medium=0/1,Normal=1/1,Total=2/5", Counts(Post("OpenTicketStatus?localDateTime=" + _now + "&users="), "Name", "Overdue", "Totalcount"));
            Assert.Equal("High=0/1,Low=1/1,Medium=0/1,Normal=0/0,Total=1/3", Counts(Post("OpenTicketStatus?localDateTime=" + _now + "&users=bob@jalredex.local"), "Name", "Overdue", "Totalcount"));
        }

        [Fact]
        public void OpenTicketsAreCountedPerOwner()
        {
            // Only open tickets count per owner: 2 for the admin account (TK-3, TK-6) and 3 for
            // the user account. A listed user with no tickets appears with 0.
            Assert.Equal("{\"alice@jalredex.local\":2,\"bob@jalredex.local\":3}", Post("OpenTicketCountByUsers?users=").ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal("{\"bob@jalredex.local\":3,\"carol@jalredex.local\":0}", Post("OpenTicketCountByUsers?users=bob@jalredex.local,carol@jalredex.local").ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public void OutlookCountsTheCallersTicketsDueInEachWindow()
        {
            // For the user account, TK-1 is due today and TK-5, due in two days, falls within
            // three days. For the admin account, TK-6, due in six days, falls in the 4-10 day
            // window, and the overdue TK-3 is in none.
            var bob = _api.Send(HttpMethod.Post, "api/Dashboard/10DayOutlook?localDateTime=" + _now, _api.User, null).Body;
            Assert.Equal(new[] { 1, 1, 0 }, new[] { (int)bob["today"], (int)bob["3 Days"], (int)bob["4-10 Days"] });
            Assert.Equal("inRange", (string)bob["10daysQuery"]["filterModel"]["DueDate"]["type"]);
            var alice = _api.Send(HttpMethod.Post, "api/Dashboard/10DayOutlook?localDateTime=" + _now, _api.Admin, null).Body;
            Assert.Equal(new[] { 0, 0, 1 }, new[] { (int)alice["today"], (int)alice["3 Days"], (int)alice["4-10 Days"] });
        }
    }
}
