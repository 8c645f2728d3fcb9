// Stand-in for the Swashbuckle package (not served here): EnableSwagger, SingleApiVersion and
// EnableSwaggerUi only. A Swagger 2.0 document built from the API explorer is served at
// swagger/docs/{apiVersion}, and a plain HTML page listing the operations at swagger.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json;

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal string Version { get; private set; } = "v1";

        internal string Title { get; private set; } = "API";

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }
    }

    /// <summary>
    /// It has no settings, so the configure callback of EnableSwaggerUi changes nothing here;
    /// Swashbuckle's SwaggerUiConfig offers UI options such as injected stylesheets and scripts.
    /// </summary>
    public class SwaggerUiConfig
    {
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, SwaggerDocsConfig docsConfig)
        {
            _config = config;
            _docsConfig = docsConfig;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            configure?.Invoke(new SwaggerUiConfig());
            // The page is served at swagger itself, whereas Swashbuckle serves its swagger-ui
            // files under swagger/ui and redirects swagger to swagger/ui/index.
            _config.Routes.MapHttpRoute("swagger_ui", "swagger", null, null, new SwaggerHandler(_config, _docsConfig, true));
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, Action<SwaggerDocsConfig> configure)
        {
            var docsConfig = new SwaggerDocsConfig();
            configure?.Invoke(docsConfig);
            config.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerHandler(config, docsConfig, false));
            return new SwaggerEnabledConfiguration(config, docsConfig);
        }
    }

    internal class SwaggerHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docsConfig;
        private readonly bool _ui;

        public SwaggerHandler(HttpConfiguration config, SwaggerDocsConfig docsConfig, bool ui)
        {
            _config = config;
            _docsConfig = docsConfig;
            _ui = ui;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var operations = _config.Services.GetApiExplorer().ApiDescriptions
                .GroupBy(d => "/" + d.RelativePath.Split('?')[0])
                .OrderBy(g => g.Key)
                .ToList();
            string content;
            string mediaType;
            if (_ui)
            {
                var html = new StringBuilder("<html><head><title>" + WebUtility.HtmlEncode(_docsConfig.Title) + "</title></head><body><h1>" + WebUtility.HtmlEncode(_docsConfig.Title) + "</h1>");
                html.Append("<p><a href=\"swagger/docs/" + _docsConfig.Version + "\">swagger/docs/" + _docsConfig.Version + "</a></p><ul>");
                foreach (var description in operations.SelectMany(g => g))
                {
                    html.Append("<li>" + description.HttpMethod.Method + " " + WebUtility.HtmlEncode(description.RelativePath) + "</li>");
                }
                content = html.Append("</ul></body></html>").ToString();
                mediaType = "text/html";
            }
            else
            {
                var paths = new SortedDictionary<string, Dictionary<string, object>>();
                foreach (var path in operations)
                {
                    var methods = new Dictionary<string, object>();
                    foreach (var description in path)
                    {
                        methods[description.HttpMethod.Method.ToLowerInvariant()] = new Dictionary<string, object>
                        {
                            ["tags"] = new[] { description.ActionDescriptor.ControllerDescriptor.ControllerName },
                            ["operationId"] = description.ActionDescriptor.ControllerDescriptor.ControllerName + "_" + description.ActionDescriptor.ActionName,
                            ["parameters"] = description.ParameterDescriptions.Select(p => Parameter(p, path.Key)).ToList(),
                            ["responses"] = new Dictionary<string, object> { ["200"] = new Dictionary<string, string> { ["description"] = "OK" } }
                        };
                    }
                    paths[path.Key] = methods;
                }
                var document = new Dictionary<string, object>
                {
                    ["swagger"] = "2.0",
                    ["info"] = new Dictionary<string, string> { ["version"] = _docsConfig.Version, ["title"] = _docsConfig.Title },
                    ["host"] = request.RequestUri.Authority,
                    ["schemes"] = new[] { request.RequestUri.Scheme },
                    ["paths"] = paths
                };
                content = JsonConvert.SerializeObject(document, Formatting.Indented);
                mediaType = "application/json";
            }
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(content, Encoding.UTF8, mediaType) });
        }

        private static Dictionary<string, object> Parameter(ApiParameterDescription parameter, string path)
        {
            // Every non-body parameter gets type string and every body parameter a bare object
            // schema, whereas Swashbuckle derives types and schemas from the parameters' .NET
            // types.
            var location = parameter.Source != ApiParameterSource.FromUri ? "body" : path.Contains("{" + parameter.Name + "}") ? "path" : "query";
            var result = new Dictionary<string, object>
            {
                ["name"] = parameter.Name,
                ["in"] = location,
                ["required"] = location == "path" || !parameter.ParameterDescriptor.IsOptional
            };
            if (location == "body")
            {
                result["schema"] = new Dictionary<string, string> { ["type"] = "object" };
            }
            else
            {
                result["type"] = "string";
            }
            return result;
        }
    }
}
