/*
 * Configures the Web API for CORS, attribute routes and REST/{controller}/{id} routes, JSON output
 * with string enums, global license and model-state filters, and the Swagger docs.
 */
using System;
using System.Reflection;
using System.Web.Http;

using CentralServerWebServices.Filters;

using log4net;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace CentralServerWebServices
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.EnableCors();

            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "REST/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });

            config.EnsureInitialized();

            // Types marked [Serializable] are serialized by their public members rather than by
            // their private fields.
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new DefaultContractResolver
            {
                IgnoreSerializableAttribute = true
            };
            config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());

            // Add filters
            config.Filters.Add(new LicenseFilterAttribute());
            config.Filters.Add(new ModelStateValidFilter());

            // A Swagger setup failure is only logged, so the API itself still starts.
            try
            {
                SwaggerConfig.Register();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType)
                    .Error("Error when loading swashbuckle.", ex);
            }
        }
    }
}
