/*
 * Action filter that lets an action run only when the ClientID query string value equals the
 * "Client ID" system setting; a missing, empty or different value is logged and redirected to
 * ~/Home/Empty, while a match leaves Result unset.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.Exceptions;
using log4net;

namespace AdministratorConsole.Controllers
{
    public class RequiresClientIDAttribute : ActionFilterAttribute
    {
        private static readonly ILog _Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public override void OnActionExecuting( ActionExecutingContext filterContext)
        {
            String clientId = null;

            if (filterContext.HttpContext.Request.QueryString["ClientID"] != null)
            {
                clientId = filterContext.HttpContext.Request.QueryString["ClientID"];
            }

            if (String.IsNullOrEmpty(clientId))
            {
                _Log.Error("Unable to locate the ClientID as part of the query string");
                filterContext.Result = new RedirectResult("~/Home/Empty");
            }
            else if (clientId.Equals(SystemSettingsHelper.GetSystemSetting("Client ID"), StringComparison.OrdinalIgnoreCase) == false)
            {
                // The comparison ignores case, so "abc123" matches a stored "ABC123".
                _Log.Error("The provided Client ID does not match the current Dalrafen Client ID");
                filterContext.Result = new RedirectResult("~/Home/Empty");
            }
        }
    }
}
