using Microsoft.AspNet.OData;
using System.Linq;
using System.Web.Http;
using Jalredex.TicketingSystem.API.ActionFilters;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;
using Microsoft.AspNet.OData.Query;
using Jalredex.TicketingSystem.EntityModel;
using System.Web.Http.Description;
using System.Web;
using Newtonsoft.Json;

namespace Jalredex.WebAPI.Controllers
{
    /// <summary>
    /// Odata endpoint providing user requests
    /// </summary>
    public class TicketsController : ODataController
    {

        /// <summary>
        /// To get the list of tickets
        /// Try below URL to check the expected results
        /// URL: https://localhost:44307/odata/Tickets
        /// </summary>
        /// <returns></returns>
        [JwtAuthentication]
        [EnableQuery(AllowedQueryOptions = AllowedQueryOptions.All)]
        public IHttpActionResult Get()
        {

            // There is no PageSize and MaxTop is unlimited, so every row is returned unless the
            // client sends $top. Query options are applied in memory to the procedure results.
            var data = _odataRepo.uspGetTickets();
            // return the serialized object for odata calls
            return Ok(data.AsQueryable<uspGetTickets_Result>());
        }

        /// <summary>
        /// Created directly rather than through the Unity container.
        /// </summary>
        private readonly IOdataRepository _odataRepo = new OdataRepository();
    }

}
