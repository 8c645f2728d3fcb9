using System.Web;
using Unity;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Repository;
using Unity.WebApi;

namespace Jalredex.TicketingSystem.API
{
    /// <summary>
    /// Specifies the Unity configuration for the main container.
    /// </summary>
    public static class UnityConfig
    {
        /// <summary>
        /// Registers the components.
        /// </summary>
        public static void RegisterComponents()
        {
            var container = new UnityContainer();

            // With no lifetime manager, each resolve builds a new repository.
            container.RegisterType<IOdataRepository, OdataRepository>();
            container.RegisterType<IPushtoIntutiveRepository, PushtoIntutiveRepository>();
            // Only types resolved by Web API go through this container, and it is set only after
            // WebApiConfig.Register has run.
            GlobalConfiguration.Configuration.DependencyResolver = new UnityDependencyResolver(container);
        }
    }
}
