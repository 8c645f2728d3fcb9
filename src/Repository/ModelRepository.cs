/*
 * Reads every product model into a list, sorted by model name, using Dapper over a database
 * context that each repository instance creates for itself.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public class ModelRepository : IModelRepository
    {
        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();

        public List<ModelDto> Models()
        {
            return _db.Connection.Query<ModelDto>("SELECT ModelID, ModelName, Description FROM ProductModel ORDER BY ModelName").ToList();
        }
    }
}
