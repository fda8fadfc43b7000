using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using AdministratorConsole.Core.Helpers;

namespace CentralServerWebServices.Filters
{
    /// <summary>
    /// Refuses every Web API request while no valid Dalrafen licence is available.
    /// </summary>
    public class LicenseFilterAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, "A valid Dalrafen license is unavailable");
            }
        }
    }
}
