/*
 * Exposes the whole email history from the notification repository as an OData GET, for
 * JWT-authenticated callers only; EnableQuery applies the client's filter, sort and paging options
 * and caps each page at 500 rows.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;

namespace Jalredex.TicketingSystem.API.Controllers
{
    /// <summary>
    /// Controller for EmailHistory
    /// </summary>
    [JwtAuthentication]
    public class EmailHistoriesController : ODataController
    {
        // GET api/<controller>
        [HttpGet]
        [EnableQuery(PageSize = 500, AllowedQueryOptions = AllowedQueryOptions.All)]
        public IHttpActionResult Get()
        {
            // AsQueryable lets EnableQuery build the client's query options onto the returned
            // history.
            var results = new NotificationRepository().GetAllHistory().AsQueryable();

            return Ok(results);
        }
    }
}
