/*
 * Country and state lookups on the ticketing database, run asynchronously with Dapper on the
 * repository's own connection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public class CommonDataRepository : ICommonDataRepository
    {
        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();

        public Task<IEnumerable<CountryDto>> GetAllCountries()
        {
            return _db.Connection.QueryAsync<CountryDto>("SELECT CountryID, CountryName, CountryCode FROM Country ORDER BY CountryName");
        }

        public Task<IEnumerable<StateDto>> GetAllStates()
        {
            // The left join keeps states whose country is missing, with CountryName null. Rows are
            // sorted by state name.
            return _db.Connection.QueryAsync<StateDto>(
                "SELECT s.StateID, s.StateName, s.StateCode, s.CountryID, c.CountryName FROM State s LEFT JOIN Country c ON c.CountryID = s.CountryID ORDER BY s.StateName");
        }
    }
}
