using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace CentralServerWebServices.Filters
{
    /// <summary>
    /// Answers 400 with the model errors when a request's body or parameters did not bind to a
    /// valid model; the action does not run.
    /// </summary>
    public class ModelStateValidFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (!actionContext.ModelState.IsValid)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, actionContext.ModelState);
            }
        }
    }
}
