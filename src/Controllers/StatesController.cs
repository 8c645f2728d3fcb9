/*
 * Returns all states from the common data repository to JWT-authenticated callers. It awaits the
 * repository's task and returns that result as it is.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API.Controllers
{
    [JwtAuthentication]
    public class StatesController : ApiController
    {
        private ICommonDataRepository _repo = new CommonDataRepository();

        public async Task<IEnumerable<StateDto>> GetAllStates()
        {
            var results = await _repo.GetAllStates();

            return results;
        }
    }
}
