using System;
using System.Configuration;
using Npgsql;

namespace Jalredex.TicketingSystem.EntityModel
{
    /// <summary>
    /// The Intuitive ERP database: one connection, used by the repositories with Dapper.
    /// </summary>
    public class IntuitiveEntities : IDisposable
    {
        public IntuitiveEntities()
        {
            Connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["IntuitiveEntities"].ConnectionString);
        }

        /// <summary>
        /// The connection; Dapper opens and closes it around each command.
        /// </summary>
        public NpgsqlConnection Connection { get; }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
