using System;
using System.Configuration;
using System.Linq;
using Dapper;
using Npgsql;

namespace Jalredex.TicketingSystem.EntityModel
{
    /// <summary>
    /// The ticketing database: one connection, used by the repositories with Dapper.
    /// </summary>
    public class Ralteto_DatabaseEntities : IDisposable
    {
        public Ralteto_DatabaseEntities()
        {
            Connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Ralteto_DatabaseEntities"].ConnectionString);
        }

        /// <summary>
        /// The connection; Dapper opens and closes it around each command.
        /// </summary>
        public NpgsqlConnection Connection { get; }

        public IQueryable<TicketAttachment> TicketAttachments => Connection.Query<TicketAttachment>("SELECT * FROM TicketAttachment").AsQueryable();

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
