/*
 * Action filter that requires an AccessKey query string value naming a key stored in the database;
 * the matching key object is put in ViewData["AccessKey"] for the action and its view, and a
 * missing, empty or unknown key is logged and redirected to ~/Home/Empty.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Core.Services;
using log4net;

namespace AdministratorConsole.Controllers
{
    public class RequiresExternalKeyAttribute : ActionFilterAttribute
    {
        private static readonly ILog _Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public override void OnActionExecuting( ActionExecutingContext filterContext)
        {
            String accessKey = null;

            if (filterContext.HttpContext.Request.QueryString["AccessKey"] != null)
            {
                accessKey = filterContext.HttpContext.Request.QueryString["AccessKey"];
            }

            if (String.IsNullOrEmpty(accessKey))
            {
                _Log.Error("Unable to locate the AccessKey as part of the query string");
                filterContext.Result = new RedirectResult("~/Home/Empty");
                // Returning here skips the database lookup, since there is no key to look up.
                return;
            }

            // A new service is built against the configured connection string on every guarded
            // request, so each one runs its own lookup.
            var service = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
            var key = service.GetExternalAccessKey(accessKey);

            if (key == null)
            {
                _Log.Error("The provided access key does not match any defined in the database: " + accessKey);
                filterContext.Result = new RedirectResult("~/Home/Empty");
                return;
            }

            filterContext.Controller.ViewData["AccessKey"] = key;
        }
    }
}
