/*
 * Sets up Swashbuckle for the Web API: a single v1 Swagger document under
 * api/specification/v1/docs, and the Swagger UI under api/docs with an embedded custom index page.
 * Both declare an API key sent in a header named Token, so operations can be tried from the UI.
 */
using System.IO;
using System.Reflection;
using System.Web.Hosting;
using System.Web.Http;
using CentralServerWebServices.Filters;
using log4net;
using Swashbuckle.Application;

namespace CentralServerWebServices
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            var thisAssembly = typeof (SwaggerConfig).Assembly;

            GlobalConfiguration.Configuration
                .EnableSwagger("api/specification/{apiVersion}/docs", c =>
                {
                    c.SingleApiVersion("v1", "Dalrafen API Reference");
                    c.PrettyPrint();

                    c.ApiKey("Token")
                        .Description("API Key Authentication")
                        .Name("Token")
                        .In("header");

                    // The XML documentation file must sit in ~/bin and be named after the
                    // assembly, for example CentralServerWebServices.xml.
                    var xmlFile = Assembly.GetExecutingAssembly().GetName().Name + ".xml";
                    var commentsFileName = Path.Combine(HostingEnvironment.MapPath("~/bin"), xmlFile);
                    c.IncludeXmlComments(commentsFileName);
                    
                    c.IgnoreObsoleteProperties();
                    // Passing false keeps enum names in their declared casing rather than
                    // camelCase.
                    c.DescribeAllEnumsAsStrings(false);
                    
                    c.OperationFilter<RoleAuthorizationSwaggerOperationFilter>();
                    c.OperationFilter<ServiceAuthenticationSwaggerOperationFilter>();
                    c.DocumentFilter<SpacePlanningFilter>();

                }).EnableSwaggerUi("api/docs/{*assetPath}", c =>               
                {
                    c.DocumentTitle("Dalrafen API Reference");
                    c.DisableValidator();

                    // The resource name must match the embedded HTML file's manifest name exactly.
                    c.CustomAsset(
                        "index", 
                        thisAssembly,
                        "CentralServerWebServices.swaggerCustomIndex.html");

                    c.EnableApiKeySupport("Token", "header");
                });
        }
    }
}
