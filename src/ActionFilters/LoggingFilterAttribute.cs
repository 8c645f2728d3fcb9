/*
 * Logs each Web API action before it runs. The log holds the controller's full type name, the
 * action name and the bound action arguments, and is tagged with the caller's name when the
 * request is authenticated.
 */
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.Tracing;
using Jalredex.TicketingSystem.API.Helper;
using System.Web.Http;
using System;
using System.Web.SessionState;

namespace Jalredex.TicketingSystem.API.ActionFilters
{
    public class LoggingFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext filterContext)
        {
            // Stays null for anonymous requests, so NLogger is built without a user name.
            string username = null;
            if (filterContext.RequestContext.Principal.Identity.IsAuthenticated)
            {
                username = filterContext.RequestContext.Principal.Identity.Name;
            }
            // A new NLogger is created on every call because it carries this request's user name;
            // the "JSON" label and ActionArguments are passed through unchanged.
            new NLogger(username)
                            .Info(filterContext.Request, "Controller : " + filterContext.ControllerContext.ControllerDescriptor.ControllerType.FullName +
                                                                       Environment.NewLine + "Action : " + filterContext.ActionDescriptor.ActionName, "JSON", filterContext.ActionArguments);

        }
    }
}
