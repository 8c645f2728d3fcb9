/*
 * Declares an exception filter attribute that adds nothing to ExceptionFilterAttribute, so
 * applying it keeps the base class's handling of action exceptions.
 */
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Jalredex.TicketingSystem.API.ActionFilters
{
    /// <summary>
    /// Middleware for Api level exception
    /// </summary>
    public class GlobalExceptionAttribute : ExceptionFilterAttribute
    {       
        public GlobalExceptionAttribute()
        {
           
        }
    }
}
