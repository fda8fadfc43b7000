/*
 * Expires browser cookies by sending response cookies whose expiry has already passed.
 * ClearCookies scans the incoming request cookies and, for every one whose name matches the given
 * name ignoring case, adds a same-named, valueless replacement dated one year back; the
 * authentication filter calls it when it throws away a mismatched sign-in. ClearDevExpressCookies
 * checks a fixed list of eight view cookie names and expires each one the request carries with a
 * non-empty value, leaving absent or empty ones alone.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace AdministratorConsole.Controllers
{
    public class CookieHelper
    {
        public static void ClearCookies(ActionExecutingContext filterContext, String cookieName)
        {
            // The count is read once before the loop, so the bound stays fixed while replacement
            // cookies are added to the response.
            int limit = filterContext.HttpContext.Request.Cookies.Count;
            for (int i = 0; i < limit; i++ )
            {
                HttpCookie cookie = filterContext.HttpContext.Request.Cookies[i];
                // Names match ignoring case, so "dalrafenuserid" matches "DalrafenUserId"; if the
                // request carries several matching cookies, each gets its own expiring
                // replacement.
                if (cookie != null && cookie.Name.Equals(cookieName, StringComparison.OrdinalIgnoreCase))
                {
                    // The replacement carries only the name, an expiry one year before now and the
                    // request cookie's domain, so the browser discards the stored cookie instead
                    // of keeping a new value.
                    HttpCookie httpCookie = new HttpCookie(cookie.Name)
                    {
                        Expires = DateTime.Now.AddYears(-1),
                        Domain = cookie.Domain
                    };
                    filterContext.HttpContext.Response.Cookies.Add(httpCookie);
                }
            }
        }

        public static void ClearDevExpressCookies(HttpRequestBase request, HttpResponseBase response)
        {
            // Each block applies the same rule to one cookie name: it is expired only when the
            // request sent it with a non-empty value.
            if (request.Cookies["DalrafenChangeRequestsView"] != null 
                && request.Cookies["DalrafenChangeRequestsView"].Value != null
                && request.Cookies["DalrafenChangeRequestsView"].Value.Length > 0)
            {
                // Setting the expiry of the same-named response cookie to the current time tells
                // the browser the cookie is already out of date.
                response.Cookies["DalrafenChangeRequestsView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenCompletedProjectTasksView"] != null
                && request.Cookies["DalrafenCompletedProjectTasksView"].Value != null
                && request.Cookies["DalrafenCompletedProjectTasksView"].Value.Length > 0)
            {
                response.Cookies["DalrafenCompletedProjectTasksView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenCompletedTasksView"] != null
                && request.Cookies["DalrafenCompletedTasksView"].Value != null
                && request.Cookies["DalrafenCompletedTasksView"].Value.Length > 0)
            {
                response.Cookies["DalrafenCompletedTasksView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenCurrentProjectTasksView"] != null
                && request.Cookies["DalrafenCurrentProjectTasksView"].Value != null
                && request.Cookies["DalrafenCurrentProjectTasksView"].Value.Length > 0)
            {
                response.Cookies["DalrafenCurrentProjectTasksView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenCurrentTasksView"] != null
                && request.Cookies["DalrafenCurrentTasksView"].Value != null
                && request.Cookies["DalrafenCurrentTasksView"].Value.Length > 0)
            {
                response.Cookies["DalrafenCurrentTasksView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenScheduledProjectTasksView"] != null
                && request.Cookies["DalrafenScheduledProjectTasksView"].Value != null
                && request.Cookies["DalrafenScheduledProjectTasksView"].Value.Length > 0)
            {
                response.Cookies["DalrafenScheduledProjectTasksView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenScheduledTasksView"] != null
                && request.Cookies["DalrafenScheduledTasksView"].Value != null
                && request.Cookies["DalrafenScheduledTasksView"].Value.Length > 0)
            {
                response.Cookies["DalrafenScheduledTasksView"].Expires = DateTime.Now;
            }
            if (request.Cookies["DalrafenUsersView"] != null
                && request.Cookies["DalrafenUsersView"].Value != null
                && request.Cookies["DalrafenUsersView"].Value.Length > 0)
            {
                response.Cookies["DalrafenUsersView"].Expires = DateTime.Now;
            }
        }
    }
}
