/*
 * Adds MVC's HandleErrorAttribute as a global filter, so unhandled action exceptions render the
 * error view.
 */
using System.Web;
using System.Web.Mvc;

namespace CentralServerWebServices
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
