/*
 * Registers Swagger generation for a single v1 API document plus the Swagger UI, run before
 * application start through WebActivatorEx.
 */
using System.Web.Http;
using WebActivatorEx;
using Jalredex.TicketingSystem.API;
using Swashbuckle.Application;

[assembly: PreApplicationStartMethod(typeof(SwaggerConfig), "Register")]

namespace Jalredex.TicketingSystem.API
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            GlobalConfiguration.Configuration 
                .EnableSwagger(c => c.SingleApiVersion("v1", "Jalredex.TicketingSystem.API"))
                .EnableSwaggerUi(c => {
                });
        }
    }
}
