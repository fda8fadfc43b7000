using System;
using System.ComponentModel.Composition;
using System.Web;
using System.Web.Mvc;

using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Models.HomeController.Partials;

namespace AdministratorConsole.Controllers
{
    /// <summary>
    /// The sign-in form that the request filters send to (Index), sign-out (LogOut) and the empty
    /// page of a refused query-string request (Empty).
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return SignInForm(TempData["AlertMessage"] as string);
        }

        /// <summary>
        /// Signs the user in by the user name and password check of the web services, then hands
        /// RequiresAuthentication the user's cookie and auth token, and goes on to the page asked for.
        /// </summary>
        [HttpPost]
        public ActionResult Index(string userName, string password)
        {
            RevitUser user;
            try
            {
                user = AuthenticatedUserFactory.GetAuthenticatedUser(userName, password, true);
            }
            catch (AuthenticationException e)
            {
                return SignInForm(e.Message);
            }

            var authToken = Guid.NewGuid().ToString();
            Response.Cookies.Add(new HttpCookie("DalrafenUserId", user.InternalId));
            Response.Cookies.Add(new HttpCookie("DalrafenAuthToken", authToken) { Secure = Request.IsSecureConnection });
            Session["DalrafenAuthToken"] = authToken;

            // The project list the console would open first is not in it: the Data Viewer is.
            return Redirect(TempData["DalrafenRequestedUrl"] as string ?? "~/DataViewer/Index");
        }

        public ActionResult LogOut()
        {
            var message = TempData["AlertMessage"] as string;
            TempData.Clear();
            Response.Cookies.Add(new HttpCookie("DalrafenUserId") { Expires = DateTime.Now.AddYears(-1) });
            Response.Cookies.Add(new HttpCookie("DalrafenAuthToken") { Expires = DateTime.Now.AddYears(-1) });
            Session.Clear();
            Session.Abandon();
            return SignInForm(message);
        }

        public ActionResult Empty()
        {
            return View();
        }

        /// <summary>The sign-in form, with the message (the form shows it, not the layout).</summary>
        private ViewResult SignInForm(string message)
        {
            TempData.Remove("AlertMessage");
            return View("Index", new LoginViewModel { Message = message });
        }
    }
}
