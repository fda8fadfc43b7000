/*
 * Declares a Web API controller that defines no request-handling actions and keeps only a
 * class-wide log4net logger.
 */
using System.Net.Http;
using System.Web.Http;
using System.Reflection;
using System.Security.Permissions;
using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http.Description;
using CentralServerWebServices.Filters;
using CentralServerWebServices.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Globals;

namespace CentralServerWebServices.Controllers
{
    public class RevitWorkstationsController : ApiController
    {
        /// <summary>
        /// Evaluated in the type initializer, so the declaring type is this controller and the
        /// logger takes its full type name.
        /// </summary>
        private static ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
