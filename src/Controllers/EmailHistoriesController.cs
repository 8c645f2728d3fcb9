using System.Linq;
using System.Web.Http;
using System.Web.OData;
using System.Web.OData.Query;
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
            var results = new NotificationRepository().GetAllHistory().AsQueryable();

            return Ok(results);
        }
    }
}
