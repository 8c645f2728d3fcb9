/*
 * Contract for the country and state lookups, each returned by an asynchronous query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface ICommonDataRepository
    {
        Task<IEnumerable<CountryDto>> GetAllCountries();
        Task<IEnumerable<StateDto>> GetAllStates();
    }
}
