/*
 * Serves ticket activity history over OData. When the query's $filter names TicketNumber, that
 * value and the request's base URL go to the ticket repository, and the list is returned as
 * IQueryable so EnableQuery applies the remaining query options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Models;
using Microsoft.AspNet.OData;
using Jalredex.TicketingSystem.API.Repository;
using Microsoft.AspNet.OData.Query;
using Jalredex.TicketingSystem.API.Filters;

namespace Jalredex.TicketingSystem.API.Controllers
{
    public class ActivitiesController : ODataController
    {
        /// <summary>
        /// Server paging caps each response at 500 entries.
        /// </summary>
        [EnableQuery(PageSize = 500, AllowedQueryOptions = AllowedQueryOptions.All)]
        [JwtAuthentication]
        public IQueryable<ActivityHistory> Get(ODataQueryOptions options)
        {
            string filterValue = string.Empty;

            // The lower-cased raw text is a cheap, case-insensitive test before the filter tree is
            // parsed.
            if (options.Filter != null
                && options.Filter.FilterClause != null
                && options.Filter.RawValue.ToLower().Contains("ticketnumber"))
            {
                Dictionary<string, object> filterNode = new Dictionary<string, object>();
                Helper.ODataQueryOptionsBuilder.TryNodeValue(options.Filter.FilterClause.Expression, filterNode);

                // The dictionary lookup is case-sensitive, so only a node named exactly
                // TicketNumber counts; otherwise filterValue stays empty.
                if (filterNode != null
                   && filterNode.Count() > 0
                   && filterNode.ContainsKey("TicketNumber")
                    )
                {
                    filterValue = filterNode["TicketNumber"].ToString();
                }
            }

            string url = Request.RequestUri.AbsoluteUri;

            url = url.Split(new string[] { "odata" }, StringSplitOptions.RemoveEmptyEntries)[0];

            return _ticket.GetTicketActivityList(filterValue, url).AsQueryable();
        }


        #region private variables
        /// <summary>
        /// Instance for ticket repository
        /// </summary>
        private ITicketRepository _ticket = new TicketRepository();
        #endregion

    }
}
