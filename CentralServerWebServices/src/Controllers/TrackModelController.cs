/*
 * Declares a Web API controller hidden from the generated API description, gated by class-level
 * authentication and role filters, holding only a shared logger.
 */
using System.Reflection;
using System.Net.Http;
using System.Web.Http.Description;
using CentralServerWebServices.Filters;
using log4net;
using Swashbuckle.Swagger.Annotations;

namespace CentralServerWebServices.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)] // hide from Swagger
    [ServiceAuthenticationFilter]
    [RoleAuthorizationFilter]
    public class TrackModelController : System.Web.Http.ApiController
    {
        /// <summary>
        /// Static, so every instance of this controller shares one logger named after its type.
        /// </summary>
        private static ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
