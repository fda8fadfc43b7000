using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess.Tests;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.HomeController.Partials;
using Xunit;

namespace AdministratorConsole.Tests
{
    public class SignInTests : ConsoleTest
    {
        /// <summary>
        /// A browser on the console: each request goes to the controller the console's factory gives
        /// and through MVC's action invoker (action selection, filters, TempData in the session);
        /// cookies and the session are kept between requests. The result is returned, not written.
        /// </summary>
        private sealed class Browser : MefControllerFactory
        {
            private sealed class Request : HttpRequestWrapper
            {
                private readonly string _method;
                public Request(HttpRequest request, string method) : base(request) { _method = method; }
                public override string HttpMethod => _method;
            }

            private sealed class Context : HttpContextWrapper
            {
                private readonly HttpRequestBase _request;
                public Context(HttpContext context, string method) : base(context) { _request = new Request(context.Request, method); }
                public override HttpRequestBase Request => _request;
            }

            private sealed class Invoker : ControllerActionInvoker
            {
                public ActionResult Result;
                public ViewDataDictionary ViewData;
                protected override void InvokeActionResult(ControllerContext controllerContext, ActionResult actionResult)
                {
                    Result = actionResult;
                    ViewData = controllerContext.Controller.ViewData;
                }
            }

            // With HttpContext.Current set (the filter reads it), Mono reads the web configuration,
            // which needs the application's virtual and physical paths that a web host would set.
            static Browser()
            {
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            }

            private readonly IHttpSessionState _session = new HttpSessionStateContainer("session", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
            /// <summary>What the filters and the action of the last request left for the view.</summary>
            public ViewDataDictionary ViewData;

            public ActionResult Send(string method, Type controllerType, string action, object values = null)
            {
                var request = new HttpRequest("", "http://127.0.0.1/" + controllerType.Name.Replace("Controller", "") + "/" + action, "");
                foreach (var cookie in Cookies)
                {
                    request.Cookies.Add(new HttpCookie(cookie.Key, cookie.Value));
                }
                var context = new HttpContext(request, new HttpResponse(TextWriter.Null));
                SessionStateUtility.AddHttpSessionStateToContext(context, _session);
                HttpContext.Current = context;
                var routeData = new RouteData();
                routeData.Values["action"] = action;
                foreach (var value in new RouteValueDictionary(values))
                {
                    routeData.Values[value.Key] = value.Value;
                }
                var requestContext = new RequestContext(new Context(context, method), routeData);
                var controller = (Controller)GetControllerInstance(requestContext, controllerType);
                var invoker = new Invoker();
                controller.ActionInvoker = invoker;

                ((IController)controller).Execute(requestContext);

                foreach (string name in context.Response.Cookies.AllKeys)
                {
                    var cookie = context.Response.Cookies[name];
                    if (cookie.Expires != DateTime.MinValue && cookie.Expires < DateTime.Now)
                        Cookies.Remove(name);
                    else
                        Cookies[name] = cookie.Value;
                }
                ViewData = invoker.ViewData;
                return invoker.Result;
            }
        }

        public SignInTests(SelvaTiaServer server) : base(server)
        {
        }

        private void NewUserWithPassword(string password)
        {
            var user = NewUser("ada");
            user.Password = SecurityHelper.GeneratePassword(password);
            Submit(_server.NewDatabase(), context => context.RevitUsers.InsertOnSubmit(user));
        }

        // A wrong password shows the sign-in form again with the check's message; no user is signed in.
        [Fact]
        public void AWrongPasswordShowsTheFormWithTheMessage()
        {
            NewUserWithPassword("s3cret");
            var browser = new Browser();

            var form = (ViewResult)browser.Send("POST", typeof(HomeController), "Index", new { userName = "ada@example.com", password = "wrong" });

            Assert.Equal("Index", form.ViewName);
            Assert.Equal("The user name or password is not valid", ((LoginViewModel)form.Model).Message);
            Assert.False(browser.Cookies.ContainsKey("DalrafenUserId"));
        }

        // The form at "/", then a right password: the user's cookie and token take the browser to the
        // first page, whose filter knows the user and, without a licence, sends to LogOut, which
        // signs out and shows the licence message on the sign-in form.
        [Fact]
        public void ARightPasswordEndsOnTheLicenceMessage()
        {
            NewUserWithPassword("s3cret");
            var browser = new Browser();
            Assert.False(((LoginViewModel)((ViewResult)browser.Send("GET", typeof(HomeController), "Index")).Model).ShowCustomMessage);

            var signedIn = (RedirectResult)browser.Send("POST", typeof(HomeController), "Index", new { userName = "ada", password = "s3cret" });
            Assert.Equal("~/DataViewer/Index", signedIn.Url);
            Assert.True(browser.Cookies.ContainsKey("DalrafenUserId"));

            var page = (RedirectResult)browser.Send("GET", typeof(DataViewerController), "Index");
            Assert.Equal("~/Home/LogOut", page.Url);
            Assert.Equal("ada@example.com", (browser.ViewData["DalrafenUser"] as RevitUser)?.Email);

            var form = (ViewResult)browser.Send("GET", typeof(HomeController), "LogOut");
            Assert.Equal("Index", form.ViewName);
            Assert.Equal("A valid Dalrafen license is unavailable", ((LoginViewModel)form.Model).Message);
            Assert.False(browser.Cookies.ContainsKey("DalrafenUserId"));
        }
    }
}
