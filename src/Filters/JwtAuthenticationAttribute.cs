/*
 * Web API authentication filter that turns a Bearer token into the request principal. A request
 * with no Authorization header, or with another scheme, passes through untouched, so any decision
 * is left to authorization. A Bearer header whose token is empty, or for which
 * JwtManager.GetPrincipal returns null, gets a 401 result.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using Jalredex.TicketingSystem.API.Security;

namespace Jalredex.TicketingSystem.API.Filters
{
    /// <summary>
    /// Authenticates the request by its Bearer token.
    /// </summary>
    public class JwtAuthenticationAttribute : FilterAttribute, IAuthenticationFilter
    {
        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            var authorization = context.Request.Headers.Authorization;
            // The scheme comparison is case-sensitive, so "bearer" counts as another scheme and
            // the request is skipped.
            if (authorization == null || authorization.Scheme != "Bearer")
            {
                return Task.FromResult(0);
            }

            // An empty token is refused without calling JwtManager.
            var principal = string.IsNullOrEmpty(authorization.Parameter) ? null : JwtManager.GetPrincipal(authorization.Parameter);
            if (principal == null)
            {
                context.ErrorResult = new System.Web.Http.Results.StatusCodeResult(HttpStatusCode.Unauthorized, context.Request);
            }
            else
            {
                context.Principal = principal;
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// No challenge is added, so this filter puts no WWW-Authenticate header on 401 responses.
        /// </summary>
        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
