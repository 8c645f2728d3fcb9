/*
 * Two OData controllers serve ticket data. The attachments action reads a ticket's attachment
 * records that are not marked deleted. It keeps only those whose file exists on disk in that
 * ticket's upload folder. It then hands that in-memory list back so the OData query options and
 * the 500-row page size run over it. The comments action takes a TicketNumber value out of the
 * request's OData filter and passes it to the ticket repository to fetch that ticket's comments.
 */
using System;
using System.Linq;
using System.Web.Http;
using Jalredex.TicketingSystem.EntityModel;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Models;
using System.IO;
using System.Collections.Generic;
using System.Web;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using System.Web.UI;
namespace Jalredex.TicketingSystem.API.Controllers
{
    public class AttachmentsController : ODataController
    {
        private readonly IOdataRepository _odataRepo = new OdataRepository();

        [AllowAnonymous]
        [EnableQuery(PageSize = 500)]
        public IQueryable<TicketAttachment> Get([FromODataUri] int ticketId)
        {
            // A null isDeleted counts as not deleted, so rows written before the flag was set are
            // still returned.
            IQueryable<TicketAttachment> dbquery = new Ralteto_DatabaseEntities().TicketAttachments.Where(x => x.TicketID == ticketId && (x.isDeleted == false || x.isDeleted == null));
            List<TicketAttachment> tktattachmentList = new List<TicketAttachment>();

            // Enumerating runs the database query; the file checks below then happen one record at
            // a time.
            foreach (var item in dbquery)
            {
                try
                {
                    // For ticketId 42 this maps "~/Uploads/Docs/42" to its physical folder on the
                    // server.
                    DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/Uploads/Docs/" + ticketId.ToString()));
                    // Records whose file is gone from disk are left out, so clients never receive
                    // a link to a missing file.
                    if (File.Exists(Path.Combine(di.FullName, item.FileName)))
                    {
                        tktattachmentList.Add(item);
                    }
                }
                catch (Exception)
                {
                    // A failure for one record, such as a bad file name, drops only that record
                    // rather than the whole response.
                    continue;
                }
            }

            return tktattachmentList.AsQueryable();
        }
    }

    public class CommentsController : ODataController
    {
        public CommentsController()
        { }

        private ITicketRepository _ticket = new TicketRepository();
        
        [EnableQuery(PageSize = 500)]
         [JwtAuthentication]
        public IQueryable<Models.CommentDto> Get(ODataQueryOptions options)
        {
            string ticketNumber = string.Empty;
            // The lowercase check matches "ticketnumber" in any case, but the dictionary lookup
            // below needs the exact key "TicketNumber".
            if (options.Filter != null && options.Filter.FilterClause != null && options.Filter.RawValue.ToLower().Contains("ticketnumber"))
            {
                var dictionary = new Dictionary<string, object>();
                // The helper walks the parsed filter expression and fills the dictionary with the
                // values it finds.
                Helper.ODataQueryOptionsBuilder.TryNodeValue(options.Filter.FilterClause.Expression, dictionary);
                if (dictionary != null && dictionary.Count() > 0 && dictionary.ContainsKey("TicketNumber"))
                {
                    ticketNumber = dictionary["TicketNumber"].ToString();
                }
            }
            // With no matching filter, the empty string is passed to the repository as the ticket
            // number.
            return _ticket.GetTicketComments(ticketNumber).AsQueryable();
        }
    }
}
