/*
 * Serves the numbers behind a ticketing dashboard. Most actions take one cached list of all
 * tickets from GetTicketsList and count matching tickets in memory, with filters on status,
 * priority, owner, follower, ticket type, contact mode and due date. Several actions also return a
 * filter, sort and paging model next to each count, so the client can ask for the rows that make
 * up that count. The trend and per-user count actions pass their arguments to the ticket
 * repository instead. The ticket list is shared by all requests through the process-wide memory
 * cache, so counts can lag behind the data store until the cache entry expires.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Caching;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.API.Security;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Controllers
{
    /// <summary>
    /// Every action is under the api/Dashboard prefix and goes through the JwtAuthentication
    /// filter, so the role and identity checks below read the principal that the filter sets up.
    /// </summary>
    [RoutePrefix("api/Dashboard")]
    [JwtAuthentication]
    public class DashboardController : ApiController
    {
        /// <summary>
        /// Both repositories are created with the controller instance, and the controller does not
        /// dispose them; ticket data comes from the OData repository and lookup lists from the
        /// ticket repository.
        /// </summary>
        private readonly IOdataRepository _odataRepo = new OdataRepository();
        private readonly ITicketRepository _ticketRepo = new TicketRepository();

        [Route("FirstRowGraphs")]
        public IHttpActionResult GetFirstRowGraphs([FromUri]string user, DateTimeOffset localDateTime)
        {
            // A null or empty user becomes "", which sends the method into the unfiltered branch
            // at the string.IsNullOrEmpty check further down; any other value is lowercased once
            // here.
            user = string.IsNullOrEmpty(user) ? "" : user.ToLower();

            // Each filter model below describes the same selection as one of the counts, so the
            // client can fetch the matching rows; every model sorts by Date descending and pages
            // rows 0 to 100.
            Dictionary<string, IFilterOption> myObj = new Dictionary<string, IFilterOption>();
            myObj.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            myObj.Add("Owner", new FilterOption { type = "contains", filter = user.ToLower() });
            var mysort = new SortOption { colId = "Date", sort = "desc" };
            var queryParameter = new QuerystringParameter()
            {
                filterModel = myObj,
                sortModel = mysort,
                startRow = 0,
                endRow = 100
            };

            // Matches the High Priority count: priority High, owned by the user, still In
            // Progress.
            Dictionary<string, IFilterOption> prio = new Dictionary<string, IFilterOption>();
            prio.Add("Priority", new FilterOption { type = "contains", filter = "High" });
            prio.Add("Owner", new FilterOption { type = "contains", filter = user.ToLower() });
            prio.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            var prioSort = new SortOption { colId = "Date", sort = "desc" };
            var prioQueryParameter = new QuerystringParameter()
            {
                filterModel = prio,
                sortModel = prioSort,
                startRow = 0,
                endRow = 100
            };

            // Unlike the other models, this one filters on the Followings column and not on Owner.
            Dictionary<string, IFilterOption> followers = new Dictionary<string, IFilterOption>();
            followers.Add("Followings", new FilterOption { type = "contains", filter = user.ToLower() });
            followers.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            var followerSort = new SortOption { colId = "Date", sort = "desc" };
            var followerQueryParameter = new QuerystringParameter()
            {
                filterModel = followers,
                sortModel = followerSort,
                startRow = 0,
                endRow = 100
            };



            Dictionary<string, IFilterOption> overdue = new Dictionary<string, IFilterOption>();
            // The cutoff date here comes from the server's UTC clock as a yyyy-MM-dd string, while
            // the matching count uses the caller's localDateTime, so the two can fall on different
            // days near midnight.
            overdue.Add("DueDate", new DateFilterOption { type = "lessThan", dateFrom = DateTime.UtcNow.Date.ToString("yyyy-MM-dd") });
            overdue.Add("Owner", new FilterOption { type = "contains", filter = user.ToLower() });
            overdue.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            var overdueSort = new SortOption { colId = "Date", sort = "desc" };
            var overdueQueryParameter = new QuerystringParameter()
            {
                filterModel = overdue,
                sortModel = overdueSort,
                startRow = 0,
                endRow = 100
            };

            Dictionary<string, IFilterOption> Critical = new Dictionary<string, IFilterOption>();
            // Same as the overdue filter but ten days earlier, so a ticket is critical once it is
            // at least ten days past due.
            Critical.Add("DueDate", new DateFilterOption { type = "lessThan", dateFrom = DateTime.UtcNow.AddDays(-10).Date.ToString("yyyy-MM-dd") });
            Critical.Add("Owner", new FilterOption { type = "contains", filter = user.ToLower() });
            Critical.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            var CriticalSort = new SortOption { colId = "Date", sort = "desc" };
            var CriticalQueryParameter = new QuerystringParameter()
            {
                filterModel = Critical,
                sortModel = CriticalSort,
                startRow = 0,
                endRow = 100
            };


            // One cached list serves all five counts. The list is in memory, so these Where calls
            // run as ordinary LINQ to Objects, and string == here is a case-sensitive ordinal
            // match.
            var queryTickets = GetTicketsList().AsQueryable();

            List<Dashboard> dashboards = new List<Dashboard>();
            var OpenTickets = new Dashboard();
            var HighPriority = new Dashboard();
            var TicketsOverdue = new Dashboard();
            var CriticalTickets = new Dashboard();
            var FollowTickets = new Dashboard();
            // With no user the counts cover every ticket, but the filter models built above still
            // carry the empty user string as their Owner and Followings filter.
            if (string.IsNullOrEmpty(user))
            {
                // IDs 1 to 5 are fixed per card, and the client can tell the cards apart by them.
                OpenTickets = new Dashboard()
                {
                    DashboardID = 1,
                    Header = "Open Tickets",
                    Count = queryTickets.Where(i => i.Status == "In Progress").Count(),
                    QuerystringUrl = queryParameter
                };

                HighPriority = new Dashboard()
                {
                    DashboardID = 2,
                    Header = "High Priority",
                    Count = queryTickets.Where(i => i.Priority == "High" & i.Status == "In Progress").Count(),
                    QuerystringUrl = prioQueryParameter
                };



                // A ticket with no due date is neither overdue nor critical.
                TicketsOverdue = new Dashboard()
                {
                    DashboardID = 3,
                    Header = "Tickets Overdue",
                    Count = queryTickets.Where(i => i.DueDateOffset <= localDateTime & i.Status == "In Progress").Count(),
                    QuerystringUrl = overdueQueryParameter
                };

                // The cutoff is ten days before localDateTime: a ticket due 12 days earlier counts
                // as both overdue and critical, and one due 3 days earlier counts only as overdue.
                CriticalTickets = new Dashboard()
                {
                    DashboardID = 4,
                    Header = "Critical",
                    Count = queryTickets.Where(i => i.Status == "In Progress" && i.DueDateOffset <= localDateTime.AddDays(-10)).Count(),
                    QuerystringUrl = CriticalQueryParameter

                };

                // In this branch there is no user to follow, so Following gives the same count as
                // Open Tickets.
                FollowTickets = new Dashboard()
                {
                    DashboardID = 5,
                    Header = "Following",
                    Count = queryTickets.Where(i => i.Status == "In Progress").Count(),
                    QuerystringUrl = followerQueryParameter
                };
            }
            else
            {
                // Owner is matched as a lowercase substring, so user "ann" also counts tickets
                // owned by "Joanna".
                OpenTickets = new Dashboard()
                {
                    DashboardID = 1,
                    Header = "Open Tickets",
                    Count = queryTickets.Where(i => i.Status == "In Progress" && i.Owner.ToLower().Contains(user.ToLower())).Count(),
                    QuerystringUrl = queryParameter
                };

                HighPriority = new Dashboard()
                {
                    DashboardID = 2,
                    Header = "High Priority",
                    Count = queryTickets.Where(i => i.Priority == "High" && i.Owner.ToLower().Contains(user.ToLower()) && i.Status == "In Progress").Count(),
                    QuerystringUrl = prioQueryParameter
                };

                TicketsOverdue = new Dashboard()
                {
                    DashboardID = 3,
                    Header = "Tickets Overdue",
                    Count = queryTickets.Where(i => i.DueDateOffset <= localDateTime & i.Status == "In Progress" && i.Owner.ToLower().Contains(user.ToLower())).Count(),
                    QuerystringUrl = overdueQueryParameter
                };

                CriticalTickets = new Dashboard()
                {
                    DashboardID = 4,
                    Header = "Critical",
                    Count = queryTickets.Where(i => i.Owner.ToLower().Contains(user.ToLower()) && i.Status == "In Progress" && i.DueDateOffset <= localDateTime.AddDays(-10)).Count(),
                    QuerystringUrl = CriticalQueryParameter
                };

                // Followings is searched as one string for the user as a substring, in the same
                // way as Owner above.
                FollowTickets = new Dashboard()
                {
                    DashboardID = 5,
                    Header = "Following",
                    Count = queryTickets.Where(i => i.Followings.ToLower().Contains(user.ToLower()) && i.Status == "In Progress").Count(),
                    QuerystringUrl = followerQueryParameter
                };
            }

            // The cards are added in ID order, from 1 to 5.
            dashboards.Add(OpenTickets);
            dashboards.Add(HighPriority);
            dashboards.Add(TicketsOverdue);
            dashboards.Add(CriticalTickets);
            dashboards.Add(FollowTickets);

            // The response is always a list of five entries, even when every count is zero.
            return this.Ok(dashboards);
        }

        [Route("TicketType")]
        public IHttpActionResult GetDashboardTicketType()
        {
            // The identity name is used below as the owner name for users who are not admins.
            var currentUser = RequestContext.Principal.Identity;

            var queryTickets = GetTicketsList().AsQueryable();
            // One entry is returned for each ticket type the repository lists, including types
            // that no ticket uses, which get a count of 0.
            var types = _ticketRepo.GetTicketTypes();
            var dashboards = new List<DashboardTicketType>();
            foreach (var type in types)
            {
                // Admins get counts over all tickets. Other users get only tickets they own. The
                // role is checked again on each pass through the loop, but the result is the same
                // each time.
                if (User.IsInRole("Admin"))
                {
                    dashboards.Add(new DashboardTicketType()
                    {
                        ID = type.TicketTypeID,
                        Header = type.DisplayName,
                        Count = queryTickets.Where(i => i.TicketTypeID == type.TicketTypeID).Count(),
                    });
                }
                else
                {
                    // This is an exact owner match that ignores case, unlike the substring match
                    // in GetFirstRowGraphs.
                    dashboards.Add(new DashboardTicketType()
                    {
                        ID = type.TicketTypeID,
                        Header = type.DisplayName,
                        Count = queryTickets.Where(i => i.TicketTypeID == type.TicketTypeID & i.Owner.ToLower() == currentUser.Name.ToLower()).Count(),
                    });
                }
            }

            return Ok(dashboards);
        }

        [Route("OpenvsClosed")]
        public IHttpActionResult GetOpenvsClosed()
        {
            // Returns one entry with an empty Month, holding open and closed totals over all time.
            var currentUser = RequestContext.Principal.Identity;

            var queryTickets = GetTicketsList().AsQueryable();

            List<OpenvsClosed> listTick = new List<OpenvsClosed>();
            // Admins see totals for every owner; other users see totals only for tickets whose
            // owner equals their identity name, ignoring case.
            if (User.IsInRole("Admin"))
            {
                // Open status has its spaces removed before the compare, so "In Progress" becomes
                // "inprogress" and equals the lowercased enum name InProgress. The closed compare
                // removes no spaces, so only a status reading "completed" in any case matches.
                listTick.Add(new OpenvsClosed()
                {
                    ID = 1,
                    Month = String.Empty,
                    OpenTicketCount = queryTickets.Where(i => i.Status.ToLower().Replace(" ", "") == Status.InProgress.ToString().ToLower()).Count(),
                    ClosedTicketCount = queryTickets.Where(i => i.Status.ToLower() == Status.Completed.ToString().ToLower()).Count(),
                });
            }
            else
            {
                listTick.Add(new OpenvsClosed()
                {
                    ID = 1,
                    Month = String.Empty,
                    OpenTicketCount = queryTickets.Where(i => i.Status.ToLower().Replace(" ", "") == Status.InProgress.ToString().ToLower() & i.Owner.ToLower() == currentUser.Name.ToLower()).Count(),
                    ClosedTicketCount = queryTickets.Where(i => i.Status.ToLower() == Status.Completed.ToString().ToLower() & i.Owner.ToLower() == currentUser.Name.ToLower()).Count(),
                });
            }

            return Ok(listTick);
        }

        [Route("ContactModeTrend")]
        public IHttpActionResult GetContactMode()
        {
            // One entry is returned per contact mode the repository lists, in that order, with a
            // count of 0 for modes no ticket uses.
            var contacts = _ticketRepo.GetContacts();
            var currentUser = RequestContext.Principal.Identity;
            var queryTickets = GetTicketsList().AsQueryable();
            List<ContactModeTrend> conModel = new List<ContactModeTrend>();
            foreach (var contactMode in contacts)
            {
                if (User.IsInRole("Admin"))
                {
                    // The matches are turned into a list, and the entry count of that list becomes
                    // the value sent back.
                    var tickets = queryTickets.Where(i => i.ContactModeID == contactMode.ContactModeId).ToList();
                    conModel.Add(new ContactModeTrend()
                    {
                        ID = contactMode.ContactModeId,
                        ContactMode = contactMode.DisplayName,
                        Count = tickets == null ? 0 : tickets.Count,
                    });
                }
                else
                {
                    // Users who are not admins count only tickets whose owner equals their
                    // identity name, ignoring case.
                    var tickets = queryTickets.Where(i => i.ContactModeID == contactMode.ContactModeId & i.Owner.ToLower() == currentUser.Name.ToLower()).ToList();
                    conModel.Add(new ContactModeTrend()
                    {
                        ID = contactMode.ContactModeId,
                        ContactMode = contactMode.DisplayName,
                        Count = tickets == null ? 0 : tickets.Count,
                    });
                }
            }

            return Ok(conModel);
        }

        [Route("TicketTrendsAdmin")]
        public IHttpActionResult GetTicketTrends([FromUri]string user, [FromUri]string statusIds, int days, DateTime localDateTime)
        {
            // The user, status ids, day span and local time are passed to the repository
            // unchanged; all trend logic lives there.
            var data = _ticketRepo.GetTicketTypeTrends(user, statusIds, days, localDateTime);
            return Ok(data);
        }

        [Route("OpenTicketStatus")]
        public IHttpActionResult OpenTicketStatus(DateTimeOffset localDateTime, string users = "")
        {

            // Builds one row per priority, in the order High, Low, Medium and Normal, then a Total
            // row. Overdue means due at least one day before localDateTime, and only In Progress
            // tickets are counted.
            var statuses = new List<GetOpenTicketStatus_Result>();
            var queryTickets = GetTicketsList().AsQueryable();

            // Adds up the four priority totals to fill the Total row's Totalcount.
            int allCount = 0;

            // An empty users string counts every owner; otherwise only the listed owners are
            // counted.
            if (string.IsNullOrEmpty(users))
            {
                // A ticket due 30 hours before localDateTime counts as overdue here; one due 12
                // hours before does not.
                var High = new GetOpenTicketStatus_Result
                {
                    Name = "High",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Status == "In Progress" && i.Priority == "High").Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "High" && i.Status == "In Progress").Count()
                };
                statuses.Add(High);
                allCount = allCount + (int)High.Totalcount;

                var Low = new GetOpenTicketStatus_Result
                {
                    Name = "Low",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Status == "In Progress" && i.Priority == "Low").Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "Low" && i.Status == "In Progress").Count()
                };
                statuses.Add(Low);
                allCount = allCount + (int)Low.Totalcount;

                var Medium = new GetOpenTicketStatus_Result
                {
                    Name = "Medium",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Status == "In Progress" && i.Priority == "Medium").Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "Medium" && i.Status == "In Progress").Count()
                };
                statuses.Add(Medium);
                allCount = allCount + (int)Medium.Totalcount;

                var Normal = new GetOpenTicketStatus_Result
                {
                    Name = "Normal",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Status == "In Progress" && i.Priority == "Normal").Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "Normal" && i.Status == "In Progress").Count()
                };
                statuses.Add(Normal);
                allCount = allCount + (int)Normal.Totalcount;

                // Total's Overdue is counted without a priority filter, but its Totalcount is the
                // sum of the four priorities. A ticket with any other priority value therefore
                // adds to Overdue here but not to Totalcount.
                var Total = new GetOpenTicketStatus_Result
                {
                    Name = "Total",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Status == "In Progress").Count(),
                    Totalcount = allCount
                };
                statuses.Add(Total);
            }
            else
            {
                // users is a comma-separated list. "Ann, Bob" becomes ["ann", "bob"], and an owner
                // must equal one entry exactly after lowercasing. No substring match is used.
                var owners = users.ToLower().Split(',').Select(u => u.Trim()).ToList();
                // These rows repeat the unfiltered branch, with an owner-list check added to each
                // count.
                var High = new GetOpenTicketStatus_Result
                {
                    Name = "High",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Priority == "High" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "High" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count()
                };
                statuses.Add(High);
                allCount = allCount + (int)High.Totalcount;

                var Low = new GetOpenTicketStatus_Result
                {
                    Name = "Low",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Priority == "Low" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "Low" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count()
                };
                statuses.Add(Low);
                allCount = allCount + (int)Low.Totalcount;

                var Medium = new GetOpenTicketStatus_Result
                {
                    Name = "Medium",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Priority == "Medium" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "Medium" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count()
                };
                statuses.Add(Medium);
                allCount = allCount + (int)Medium.Totalcount;

                var Normal = new GetOpenTicketStatus_Result
                {
                    Name = "Normal",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Priority == "Normal" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count(),
                    Totalcount = queryTickets.Where(i => i.Priority == "Normal" && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count()
                };
                statuses.Add(Normal);
                allCount = allCount + (int)Normal.Totalcount;

                // As in the unfiltered branch, Totalcount is the sum of the four priority totals
                // and not a separate count.
                var Total = new GetOpenTicketStatus_Result
                {
                    Name = "Total",
                    Overdue = queryTickets.Where(i => i.DueDateOffset <= localDateTime.AddDays(-1) && i.Status == "In Progress" && owners.Contains(i.Owner.ToLower())).Count(),
                    Totalcount = allCount
                };
                statuses.Add(Total);
            }

            return Ok(statuses);
        }

        [Route("OpenTicketCountByUsers")]
        public IHttpActionResult OpenTicketCountByUsers(string users = "")
        {

            // The comma-separated users string goes to the repository as given, including the
            // empty default.
            var data = _ticketRepo.OpenTicketCountByUser(users);
            return Ok(data);
        }

        [Route("10DayOutlook")]
        public IHttpActionResult TicketsDueOutlook(DateTimeOffset localDateTime)
        {
            var currentUser = RequestContext.Principal.Identity;

            var queryTickets = GetTicketsList().AsQueryable();

            // The three windows do not overlap: from localDateTime to +1 day inclusive, then more
            // than 1 and up to 4 days, then more than 4 and up to 10 days. A ticket due 36 hours
            // ahead lands in the second window. Owner is matched as a substring of the identity
            // name.
            var TodayCounts = queryTickets.Where(x => x.Owner.ToLower().Contains(currentUser.Name.ToLower()) && x.DueDateOffset >= localDateTime
           && x.DueDateOffset <= localDateTime.AddDays(1) && x.Status == "In Progress").Count();

            var ThreeDaysCounts = queryTickets.Where(x => x.Owner.ToLower().Contains(currentUser.Name.ToLower()) && x.DueDateOffset > localDateTime.AddDays(1)
            && x.DueDateOffset <= localDateTime.AddDays(4) && x.Status == "In Progress").Count();

            var TenDaysCounts = queryTickets.Where(x => x.Owner.ToLower().Contains(currentUser.Name.ToLower()) && x.DueDateOffset > localDateTime.AddDays(4)
          && x.DueDateOffset <= localDateTime.AddDays(10) && x.Status == "In Progress").Count();

            Dictionary<string, IFilterOption> mytoday = new Dictionary<string, IFilterOption>();
            // The filter models use server UTC calendar days: today, then days 1 to 3, then days 4
            // to 10. The counts use the caller's instants, so a row list and its count can differ
            // at the edges.
            mytoday.Add("DueDate", new DateFilterOption { type = "equals", dateFrom = DateTime.UtcNow.Date.ToString("yyyy-MM-dd") });
            mytoday.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            mytoday.Add("Owner", new FilterOption { type = "contains", filter = currentUser.Name.ToLower() });
            var mysortToday = new SortOption { colId = "DueDate", sort = "desc" };
            var queryParameterToday = new QuerystringParameter()
            {
                filterModel = mytoday,
                sortModel = mysortToday,
                startRow = 0,
                endRow = 100
            };

            Dictionary<string, IFilterOption> mydays = new Dictionary<string, IFilterOption>();
            // inRange takes both a dateFrom and a dateTo, while the equals filter for today sets
            // only dateFrom.
            mydays.Add("DueDate", new DateFilterOption { type = "inRange", dateFrom = DateTime.UtcNow.Date.AddDays(1).ToString("yyyy-MM-dd"), dateTo = DateTime.UtcNow.Date.AddDays(3).ToString("yyyy-MM-dd") });
            mydays.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            mydays.Add("Owner", new FilterOption { type = "contains", filter = currentUser.Name.ToLower() });
            var mysortdays = new SortOption { colId = "DueDate", sort = "desc" };
            var queryParameterDays = new QuerystringParameter()
            {
                filterModel = mydays,
                sortModel = mysortdays,
                startRow = 0,
                endRow = 100
            };

            Dictionary<string, IFilterOption> mydays10 = new Dictionary<string, IFilterOption>();
            // This range starts at day 4, the same day the previous count window ends, so the
            // boundary day appears in both filters but in only one count.
            mydays10.Add("DueDate", new DateFilterOption { type = "inRange", dateFrom = DateTime.UtcNow.Date.AddDays(4).ToString("yyyy-MM-dd"), dateTo = DateTime.UtcNow.Date.AddDays(10).ToString("yyyy-MM-dd") });
            mydays10.Add("Status", new FilterOption { type = "contains", filter = "In Progress" });
            mydays10.Add("Owner", new FilterOption { type = "contains", filter = currentUser.Name.ToLower() });
            var mysortdays10 = new SortOption { colId = "DueDate", sort = "desc" };
            var queryParameter10Days = new QuerystringParameter()
            {
                filterModel = mydays10,
                sortModel = mysortdays10,
                startRow = 0,
                endRow = 100
            };

            // The ExpandoObject is used as a dictionary so that keys with spaces and leading
            // digits, such as "3 Days", can be added.
            dynamic active = new ExpandoObject();
            IDictionary<string, object> activeItems = (IDictionary<string, object>)active;
            activeItems.Add("today", TodayCounts);
            activeItems.Add("todayQuery", queryParameterToday);
            activeItems.Add("3 Days", ThreeDaysCounts);
            activeItems.Add("3daysQuery", queryParameterDays);
            activeItems.Add("4-10 Days", TenDaysCounts);
            activeItems.Add("10daysQuery", queryParameter10Days);

            // The dictionary itself is returned and becomes one object with six properties, each
            // count next to its filter model.
            return Ok(activeItems);
        }

        /// <summary>
        /// The key is static, and MemoryCache.Default is process-wide, so every controller instance
        /// and every user shares one cached ticket list.
        /// </summary>
        static string ticketsListKey = "ticketsListKey";
        /// <summary>
        /// The same cached list instance is given to every caller, so callers must only read it and
        /// never change it.
        /// </summary>
        public List<uspGetTickets_Result> GetTicketsList()
        {
            ObjectCache cache = MemoryCache.Default;
            CacheItemPolicy policy = new CacheItemPolicy();
            // The expiry is sliding, so steady traffic keeps the entry alive. Ticket changes
            // appear only after two minutes pass with no request for the list.
            policy.SlidingExpiration = TimeSpan.FromMinutes(2);

            List<uspGetTickets_Result> tickets = new List<uspGetTickets_Result>();
            // The entry is read twice, so it can expire between the check and the second read; the
            // list is then read anew.
            if (cache.Get(ticketsListKey) == null)
            {
                // On a miss the full ticket list is loaded from the OData repository.
                tickets = _odataRepo.uspGetTickets();
                // If another request stored the key first, Add leaves that entry in place, and
                // this request still returns the list it just loaded.
                cache.Add(ticketsListKey, tickets, policy);
            }
            else
            {
                tickets = cache.Get(ticketsListKey) as List<uspGetTickets_Result> ?? _odataRepo.uspGetTickets();
            }
            return tickets;
        }
    }
}
