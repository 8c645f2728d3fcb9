using System.Collections.Generic;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;

namespace Jalredex.TicketingSystem.API.Controllers
{
    /// <summary>
    /// Model controller.
    /// </summary>
    public class ModelController : ApiController
    {
        /// <summary>
        /// The model repo
        /// </summary>
        private readonly IModelRepository _modelRepo = new ModelRepository();
        /// <summary>
        /// Gets all models.
        /// </summary>
        /// <returns>List&lt;ModelDto&gt;.</returns>
        [HttpGet, JwtAuthentication]
        public List<ModelDto> GetAllModels()
        {
            // The class carries no authentication attribute, so the JwtAuthentication on this
            // action is the only guard for the endpoint.
            return _modelRepo.Models();
        }
    }
}
