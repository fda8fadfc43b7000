/*
 * Guards controller actions by tying a user id cookie to a per-session token and then checking the
 * loaded user against the license, the account state and a required role level. On the first
 * request that carries the DalrafenUserId cookie while TempData has no user id, a fresh GUID token
 * is written to both a response cookie and the session; later requests must present a cookie token
 * equal to the session copy. Child actions only load the user and plugin list into ViewData, while
 * top-level actions run the full checks and set filterContext.Result to a redirect when one fails.
 * The plugin list and a true license result are cached in static fields shared by all requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Properties;
using log4net;

namespace AdministratorConsole.Controllers
{
    public class RequiresAuthenticationAttribute : ActionFilterAttribute
    {
        private static readonly ILog _Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Loaded from the database on the first request that needs it and then reused by every
        /// later request for the life of the process; nothing here reloads it.
        /// </summary>
        private static IList<ProjectPlugin> _projectPlugins = null;
        private static bool _licenseAvailable = false;

        /// <summary>
        /// Indicates whether the controller has a valid license and can be utilized
        /// </summary>
        public static bool LicenseAvailable
        {
            get
            {
                // Only a true result is remembered; while the check keeps failing, every access
                // repeats the license lookup.
                if (_licenseAvailable == false)
                {
                    _licenseAvailable = LicensingHelper.UserLicenseAvailable(Settings.Default.LicenseType);
                }

                return _licenseAvailable;
            }
        }

        /// <summary>
        /// Name of a DalrafenAuthenticationLevel member set on the attribute; null or empty means
        /// Standard, and a name Enum.Parse rejects (the parse is case-sensitive, so "administrator"
        /// fails) is logged and also falls back to Standard.
        /// </summary>
        public string AuthenticationLevel { get; set; }
        
        public override void OnActionExecuting( ActionExecutingContext filterContext)
        {
            // True only on the request that issues a new token; it is passed to GetRevitUser and
            // decides whether a login entry is written.
            bool cleanAuthCode = false;
            string dalrafenAuthToken = null;
            var cookie = filterContext.HttpContext.Request.Cookies["DalrafenUserId"];

            // A cookie whose value is empty or only whitespace is treated as absent.
            if (cookie != null && cookie.Value != null && cookie.Value.ToString().Trim().Length > 0)
            {
                // No user id in TempData marks the first pass after sign-in, so a new token is
                // issued; otherwise the token the browser already holds is reused.
                if (filterContext.Controller.TempData["DalrafenUserId"] == null)
                {
                    cleanAuthCode = true;
                    // The same GUID goes into the response cookie and the session, and those two
                    // copies are what the later equality check compares.
                    dalrafenAuthToken = Guid.NewGuid().ToString();
                    filterContext.HttpContext.Response.Cookies["DalrafenAuthToken"].Value =
                        dalrafenAuthToken;
                    if (filterContext.HttpContext.Request.IsSecureConnection)
                    {
                        filterContext.HttpContext.Response.Cookies["DalrafenAuthToken"].Secure = true;
                    }
                    filterContext.HttpContext.Session["DalrafenAuthToken"] = dalrafenAuthToken;
                }
                else if (filterContext.HttpContext.Request.Cookies["DalrafenAuthToken"] != null)
                {
                    dalrafenAuthToken = filterContext.HttpContext.Request.Cookies["DalrafenAuthToken"].Value;
                }

                // Copying the cookie value into TempData is what the checks below read the user id
                // from.
                filterContext.Controller.TempData["DalrafenUserId"] = cookie.Value;
            }
            else if (filterContext.HttpContext.Request.Cookies["DalrafenAuthToken"] != null)
            {
                // Without a user id cookie only the token is read, so a top-level request passes
                // only if TempData still holds a user id from an earlier request.
                dalrafenAuthToken = filterContext.HttpContext.Request.Cookies["DalrafenAuthToken"].Value;
            }

            RevitUser ru = null;

            /*
             * If a user triggers an ActionResult that is restricted for their access level, then
             * they are redirected to their User Default View.
             */
            if (filterContext.IsChildAction)
            {
                // Child actions skip the license, token and role checks and only expose the user
                // and plugin list to the partial view, and only when a user id is already in
                // TempData.
                if (filterContext.Controller.TempData["DalrafenUserId"] != null)
                {
                    var user = UserAtheticationHelper.GetRevitUser(cleanAuthCode, filterContext.Controller.TempData["DalrafenUserId"].ToString(),
                        DatabaseConnectionStrings.DatabaseConnectionString);
                    // Assigning the TempData entry to itself marks it to be kept, so it is still
                    // there on the next request after being read here.
                    filterContext.Controller.TempData["DalrafenUserId"] = filterContext.Controller.TempData["DalrafenUserId"];
                    filterContext.Controller.ViewData["DalrafenUser"] = user;

                    if (_projectPlugins == null)
                    {
                        var service = new ProjectPluginService(DatabaseConnectionStrings.DatabaseConnectionString);
                        _projectPlugins = service.GetAllProjectPlugins();
                    }

                    filterContext.Controller.ViewData["ProjectPlugins"] = _projectPlugins;
                }
            }
            else
            {
                DalrafenAuthenticationLevel level = DalrafenAuthenticationLevel.Standard;

                if (!String.IsNullOrEmpty(AuthenticationLevel))
                {
                    try
                    {
                        level = (DalrafenAuthenticationLevel) Enum.Parse(typeof (DalrafenAuthenticationLevel), AuthenticationLevel);
                    }
                    catch (Exception e)
                    {
                        _Log.Error("Error parsing authentication attribute " + AuthenticationLevel, e);
                    }
                }

                // An unlicensed install gets an alert message and a redirect to log out.
                if (!LicenseAvailable)
                {
                    filterContext.Controller.TempData["AlertMessage"] = "A valid Dalrafen license is unavailable";
                    filterContext.Result = new RedirectResult("~/Home/LogOut");
                }

                /*
                 * Do not cache the current URL for AJAX requests. 
                 */
                if (!filterContext.HttpContext.Request.IsAjaxRequest())
                {
                    String baseUrl = String.Empty;
                    foreach (String urlBit in HttpUtility.UrlDecode(HttpContext.Current.Request.Url.AbsoluteUri).Split('/'))
                    {
                        if (urlBit != HttpUtility.UrlDecode(HttpContext.Current.Request.Url.AbsoluteUri).Split('/').Last())
                        {
                            baseUrl = baseUrl + urlBit + "/";
                        }
                    }
                    filterContext.Controller.TempData["DalrafenRequestedUrl"] = baseUrl.Replace("/CreateTask/", "/Main/") + HttpContext.Current.Request.Url.AbsoluteUri.Split('/').Last();
                }
                else
                {
                    // AJAX requests record the home index instead of their own URL, so a
                    // partial-page call is not remembered as the page to return to.
                    filterContext.Controller.TempData["DalrafenRequestedUrl"] = "~/Home/Index";
                }

                /*
                 * When a user requests a top level filterContext requiring authentication.  Determine if
                 * they are Administrator, Coordinator, or Standard player and redirect thier request unless
                 * they are allowed access to the filterContext
                 */
                try
                {
                    // The setting is text: null enables analytics, "true" or "false" is parsed,
                    // and any other text is logged and also enables analytics.
                    if (Settings.Default.EnableWebAnalytics != null)
                    {
                        filterContext.Controller.ViewData["EnableWebAnalytics"] = bool.Parse(Settings.Default.EnableWebAnalytics);
                    }
                    else
                    {
                        filterContext.Controller.ViewData["EnableWebAnalytics"] = true;
                    }
                }
                catch (Exception e)
                {
                    _Log.Error("OnActionExecuting: Unable to parse EnableWebAnalytics variable", e);
                    filterContext.Controller.ViewData["EnableWebAnalytics"] = true;
                }
                // Line breaks are stripped from the configured company name before it is handed
                // on.
                filterContext.Controller.TempData["CurrentCompany"] = Settings.Default.CompanyName.Replace(Environment.NewLine, "");
                filterContext.Controller.ViewData["LicenseType"] = LicensingHelper.GetLicenseType(Settings.Default.LicenseType);
                
                // A missing or blank user id in TempData sends the request to the home page
                // without loading any user.
                if (filterContext.Controller.TempData["DalrafenUserId"] == null || filterContext.Controller.TempData["DalrafenUserId"].ToString().Trim().Length == 0 )
                {
                    _Log.Debug("DalrafenUserId: null");
                    filterContext.Result = new RedirectResult("~/Home/Index");
                }
                else
                {
                    _Log.Debug("dalrafenAuthToken cookie variable: " + (dalrafenAuthToken != null));
                    _Log.Debug("DalrafenAuthToken session variable: " + (filterContext.HttpContext.Session["DalrafenAuthToken"] != null));
                    _Log.Debug("DalrafenAuthToken session variable == cookie variable: " + (dalrafenAuthToken == filterContext.HttpContext.Session["DalrafenAuthToken"]?.ToString()));

                    /*
                     * The first time through after authentication, there is a switch to the user id cookie
                     * from the DalrafenUserId property which allows Development / Production to operate in a safe manner.  
                     * Subsequently, we only rely on session/cookie information in the event that the user has left the
                     * site open for an extended time or the session has expired.
                     */
                    if (dalrafenAuthToken != null && filterContext.HttpContext.Session["DalrafenAuthToken"] != null 
                        && dalrafenAuthToken == filterContext.HttpContext.Session["DalrafenAuthToken"].ToString())
                    {
                        // The user is loaded only when the cookie token and the session token are
                        // both present and equal; any other combination falls to the mismatch
                        // branch, which signs the browser out.
                        ru = UserAtheticationHelper.GetRevitUser(cleanAuthCode, filterContext.Controller.TempData["DalrafenUserId"].ToString(),
                            DatabaseConnectionStrings.DatabaseConnectionString);

                        // No user found for the id ends in log out.
                        if (ru == null)
                        {
                            filterContext.Result = new RedirectResult("~/Home/LogOut");
                        }
                        else if (ru.Disabled == false)
                        {
                            // An account with no expiry date, or one still in the future, passes;
                            // an expiry equal to or before now counts as expired.
                            if (ru.Expires.HasValue == false || (ru.Expires.HasValue && ru.Expires.Value > DateTime.Now))
                            
                            {
                                // The login is recorded with the requested URL and client address
                                // only on the request that issued the token, not on every page
                                // view.
                                if (cleanAuthCode)
                                {
                                    LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, ru.Id, ru.Email, LogType.UserLogin,
                                        filterContext.Controller.TempData["DalrafenRequestedUrl"].ToString(), HttpContext.Current.Request.UserHostAddress);
                                }

                                filterContext.Controller.TempData["DalrafenUserId"] = filterContext.Controller.TempData["DalrafenUserId"];
                                filterContext.Controller.ViewData["DalrafenUser"] = ru;
                                if (_projectPlugins == null)
                                {
                                    var service = new ProjectPluginService(DatabaseConnectionStrings.DatabaseConnectionString);
                                    _projectPlugins = service.GetAllProjectPlugins();
                                }
                                filterContext.Controller.ViewData["ProjectPlugins"] = _projectPlugins;
                      
                                // Role checks by level: Administrator needs IsAdministrator;
                                // Coordinator accepts an administrator or a project coordinator;
                                // WebEditor needs IsWebEditor alone; Standard accepts any enabled,
                                // unexpired user. A user who fails is redirected to their default
                                // view under ~/Project/.
                                if (level == DalrafenAuthenticationLevel.Administrator && ru.IsAdministrator == false)
                                {
                                    filterContext.Result = new RedirectResult("~/Project/" + UserSettingHelper.GetUserDefaultView(ru));
                                }
                                else if (level == DalrafenAuthenticationLevel.Coordinator &&
                                         (ru.IsAdministrator == false && ru.IsProjectCoordinator == false))
                                {
                                    filterContext.Result = new RedirectResult("~/Project/" + UserSettingHelper.GetUserDefaultView(ru));
                                }
                                else if (level == DalrafenAuthenticationLevel.WebEditor && ru.IsWebEditor == false)
                                {
                                    filterContext.Result = new RedirectResult("~/Project/" + UserSettingHelper.GetUserDefaultView(ru));
                                }
                            }
                            else
                            {
                                // An expired account goes to the home page with an alert, while a
                                // disabled account goes to log out.
                                _Log.Info("User: " + ru.Email + " attempted to access a resource, but user account was expired: " + (ru.Expires.HasValue ? ru.Expires.ToString() : "(null)"));
                                filterContext.Controller.TempData["AlertMessage"] = "Your user account has expired.";
                                filterContext.Result = new RedirectResult("~/Home/Index");
                            }
                        }
                        else
                        {
                            _Log.Info("User: " + ru.Email + " attempted to access a resource, but user account was disabled.");
                            filterContext.Controller.TempData["AlertMessage"] = "Your user account has been disabled.";
                            filterContext.Result = new RedirectResult("~/Home/LogOut");
                        }
                    }
                    else
                    {
                        // A token mismatch wipes all sign-in state (the TempData entries, the user
                        // id, token and session-id cookies, and the session itself) and then
                        // redirects to the home page, so the user must sign in again.
                        _Log.Error("Session Mismatch Error: Client and session auth codes do not match");
                        filterContext.Controller.TempData["DalrafenRequestedUrl"] = null;
                        filterContext.Controller.TempData["DalrafenUserId"] = null;
                        CookieHelper.ClearCookies(filterContext, "DalrafenUserId");
                        CookieHelper.ClearCookies(filterContext, "DalrafenAuthToken");
                        CookieHelper.ClearCookies(filterContext, "ASP.NET_SessionId");
                        filterContext.HttpContext.Session.Clear();
                        filterContext.HttpContext.Session.Abandon();
                        filterContext.HttpContext.Session.RemoveAll();
                        filterContext.Result = new RedirectResult("~/Home/Index");
                    }
                }
            }
        }
    }
}
