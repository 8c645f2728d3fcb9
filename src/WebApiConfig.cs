using System;
using System.Linq;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Web.Http.ModelBinding.Binders;
using System.Net.Http.Headers;
using System.Net.Http;
using Microsoft.OData.Edm;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Formatter;
using Jalredex.TicketingSystem.EntityModel;
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Global filters run in this order for every action. AuthorizeAttribute requires an
            // authenticated principal unless an action opts out.
            config.Filters.Add(new TicketingSystem.API.ActionFilters.LoggingFilterAttribute());
            config.Filters.Add(new TicketingSystem.API.ActionFilters.GlobalExceptionAttribute());
            config.Filters.Add(new AuthorizeAttribute());
            config.Filters.Add(new TicketingSystem.API.Filters.ValidateModelAttribute());
            // An empty query value such as "user=" reaches the action instead of failing ValidateModelAttribute.
            config.Services.Insert(typeof(ModelBinderProvider), 0, new SimpleModelBinderProvider(typeof(string), new TicketingSystem.API.Helper.EmptyStringModelBinder()));

            // Web API routes
            

            config.MapHttpAttributeRoutes();

            // A URL like "api/X/5" also fits ActionApi, with "5" as the action name. ActionApi is
            // tried first because it is registered before DefaultApi.
            config.Routes.MapHttpRoute(
                name: "ActionApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Enables $select, $expand, $filter, $orderby and $count for all OData routes.
            // MaxTop(null) removes any limit on $top.
            config.Select().Expand().Filter().OrderBy().MaxTop(null).Count();

            // With the OData formatters in the global list, OData controllers keep the JSON formatter
            // too, so that the InvalidRequestRepresentation of ValidateModelAttribute can be written.
            config.Formatters.InsertRange(0, ODataMediaTypeFormatters.Create());

            //for OData request
            config.MapODataServiceRoute("odata", "odata", GetModel());
        }

        /// <summary>
        /// OData Edm Model for entitysets
        /// </summary>
        /// <returns></returns>
        private static IEdmModel GetModel()
        {
            var builder = new ODataConventionModelBuilder();
            // Entity set names must match controller names without the "Controller" suffix, as
            // with "Activities", "CustomerContact" and "Tickets".
            builder.EntitySet<CommentDto>("Comments");
            
            builder.EntitySet<Jalredex.TicketingSystem.API.Models.ActivityHistory>("Activities");
            builder.EntitySet<Jalredex.TicketingSystem.EntityModel.CustomerContact>("CustomerContact");
            builder.EntitySet<uspGetTickets_Result>("Tickets");
            builder.EntitySet<EmailHistory>("EmailHistory");

            /*below are standard assignments which should be available for the retrieved data for proper odata calls.*/
            builder.EntityType<uspGetTickets_Result>().HasKey(x => x.TicketHeaderId);
            // Keys are declared explicitly so that they do not depend on key naming conventions.
            builder.EntityType<CommentDto>().HasKey(x => x.TicketCommentsID);
            builder.EntityType<Jalredex.TicketingSystem.API.Models.ActivityHistory>().HasKey(x => x.ActivityLogID);
            builder.EntityType<EmailHistory>().HasKey(x => x.ID);

            // EmailHistory is exposed under two entity set names, and each one routes to a
            // controller of that name.
            builder.EntitySet<EmailHistory>("EmailHistories");
            builder.EntitySet<TicketAttachment>("Attachments");

            return builder.GetEdmModel();
        }
    }
}
