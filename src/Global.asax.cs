using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace Jalredex.TicketingSystem.API
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            UnityConfig.RegisterComponents();
        }

        /// <summary>
        /// Sets cors headers for the request.
        /// </summary>
        protected void Application_BeginRequest()
        {
            var origin = Request.Params["HTTP_ORIGIN"];
            // Only the origins of the CorsOrigins setting are echoed with credentials allowed.
            if (origin == null || !ConfigurationManager.AppSettings["CorsOrigins"].Split(',').Contains(origin))
            {
                // A missing or unlisted origin gets "*". The setting is split on commas without
                // trimming, so "a, b" yields " b" and never matches.
                origin = "*";
            }

            HttpContext.Current.Response.AddHeader("Access-Control-Allow-Origin", origin);
            HttpContext.Current.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS,PATCH, MERGE");
            HttpContext.Current.Response.AddHeader(
                "Access-Control-Allow-Headers",
                "Origin, X-Requested-With, Content-Type, Accept, dataType,authorization");
            HttpContext.Current.Response.AddHeader("Access-Control-Allow-Credentials", "true");
            // The CORS headers are added before Flush because headers can no longer change once
            // flushed. A preflight OPTIONS carrying an Origin header is flushed right after they
            // are set.
            if (Request.Headers.AllKeys.Any(x => x.ToLower() == "origin") && Request.HttpMethod.ToUpper() == "OPTIONS")
            {
                //processsing to be done to make Odata call works
                Response.Flush();
            }
        }

        /// <summary>
        /// bypassing the controller sealed method
        /// This updates the session state for each calls.
        /// This context is used to retrieve customer information from front-end.
        /// </summary>
        protected void Application_PostAuthorizeRequest()
        {
            // Makes session state required for every request, after authorization has run.
            HttpContext.Current.SetSessionStateBehavior(
                System.Web.SessionState.SessionStateBehavior
.Required);
        }  

    }

}
