using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Jalredex.TicketingSystem.API.Filters
{
    /// <summary>
    /// Filter to validate all requests to API
    /// </summary>
    public class ValidateModelAttribute : ActionFilterAttribute
    {

        /// <summary>
        /// Validates the model data on request.
        /// </summary>
        /// <param name="actionContext">The action context.</param>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            
               // Setting Response short-circuits the pipeline, so the action never runs and the
               // client gets 400.
               if (!actionContext.ModelState.IsValid)
                {
                    // Only the first action argument is echoed back. It is null when the action
                    // has no arguments.
                    var argument = actionContext.ActionArguments
                              .Select(x => x.Value)
                              .FirstOrDefault();

                    var representation = new InvalidRequestRepresentation(
                        actionContext.ModelState,
                        argument);

                    actionContext.Response = actionContext.Request.CreateResponse(
                        HttpStatusCode.BadRequest,
                        representation);
                }
        }

    }

    /// <summary>
    /// Class to return the resonse for invalid requests.
    /// </summary>
    public class InvalidRequestRepresentation
    {
        public InvalidRequestRepresentation(
            System.Web.Http.ModelBinding.ModelStateDictionary modelState,
            object request)
        {
            Request = request;
            Messages = new System.Collections.Generic.Dictionary<string,
                           System.Collections.Generic.IEnumerable<string>>();

            // There is one entry per ModelState key, including keys with no errors, which get an
            // empty sequence. Select is lazy, so the messages are read when the response is
            // serialized.
            foreach (var pair in modelState)
            {
                Messages.Add(pair.Key,
                             pair.Value.Errors.Select(x => x.ErrorMessage));
            }
        }

        /// <summary>
        /// Gets or sets the request.
        /// </summary>
        public object Request { get; set; }
        /// <summary>
        /// Gets or sets the messages.
        /// </summary>
        public System.Collections.Generic.Dictionary<string,
                           System.Collections.Generic.IEnumerable<string>> Messages { get; set; }
    }

}
