using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using AdministratorConsole.Core.Helpers;

namespace CentralServerWebServices.Filters
{
    /// <summary>
    /// Lets a request through only with the service token of the Dalrafen servers in its "Token"
    /// header.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class ServiceAuthenticationFilterAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (!SecurityHelper.ServiceTokenValid(AuthenticationFilterAttribute.GetRequestToken(actionContext.Request)))
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Invalid service token.");
            }
        }
    }
}
