using System.Linq;
using System.Reflection;
using System.Web.Http;
using log4net;

namespace CentralServerWebServices.Helpers
{
    public static class RESTHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Logs each model binding error of a controller's request, under the caller's name.</summary>
        public static void LogModelStateIssues(ApiController controller, string caller)
        {
            foreach (var entry in controller.ModelState.Where(m => m.Value.Errors.Count > 0))
            {
                foreach (var error in entry.Value.Errors)
                {
                    _Log.Warn(caller + ": " + entry.Key + ": " + (string.IsNullOrEmpty(error.ErrorMessage) ? error.Exception?.Message : error.ErrorMessage));
                }
            }
        }
    }
}
