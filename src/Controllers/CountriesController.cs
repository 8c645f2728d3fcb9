/*
 * A JWT-protected endpoint returns the full country list, delegating to the common data
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

using Jalredex.TicketingSystem.API.Models;
using NLog;
using Jalredex.TicketingSystem.API.Helper;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.API.Filters;

namespace Jalredex.TicketingSystem.API.Controllers
{
    [JwtAuthentication]
    public class CountriesController : ApiController
    {
        private ICommonDataRepository _repo = new CommonDataRepository();

        public async Task<IEnumerable<CountryDto>> GetAllCountries()
        {
            // The repository lookup is awaited, so the request thread is not blocked.
            var countries = await _repo.GetAllCountries();
            return countries;
        }
    }
}
