/*
 * Action filter that, just before a result executes, marks the response as uncacheable (expiry a
 * day in the past, revalidation for all caches, no-cache and no-store), so browsers and proxies
 * fetch the page again each time.
 */
using System.Web;
using System.Web.Mvc;

namespace AdministratorConsole.Controllers
{
    public class NoCache : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            filterContext.HttpContext.Response.Cache.SetExpires(System.DateTime.UtcNow.AddDays(-1));
            filterContext.HttpContext.Response.Cache.SetValidUntilExpires(false);
            filterContext.HttpContext.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            filterContext.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            filterContext.HttpContext.Response.Cache.SetNoStore();

            base.OnResultExecuting(filterContext);
        }
    }
}
