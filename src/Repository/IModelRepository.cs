/*
 * Contract for reading the list of product models as DTOs.
 */
using System.Collections.Generic;
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface IModelRepository
    {
        List<ModelDto> Models();
    }
}
