using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AdministratorConsole.Controllers;
using Xunit;

namespace AdministratorConsole.Tests
{
    public class AuthenticationFilterTests
    {
        private sealed class PageController : Controller
        {
            public ActionResult Index() => new EmptyResult();
        }

        /// <summary>A page's own (AJAX) request from a browser that holds no sign-in cookie.</summary>
        private sealed class BrowserRequest : HttpRequestBase
        {
            /// <summary>
            /// An empty cookie collection, so no sign-in cookie reaches the filter.
            /// </summary>
            private readonly HttpCookieCollection _cookies = new HttpCookieCollection();
            private readonly NameValueCollection _headers = new NameValueCollection { { "X-Requested-With", "XMLHttpRequest" } };
            public override HttpCookieCollection Cookies => _cookies;
            public override NameValueCollection Headers => _headers;
            /// <summary>
            /// The indexer reads the same headers, so a lookup by key finds X-Requested-With just
            /// as a header lookup does.
            /// </summary>
            public override string this[string key] => _headers[key];
        }

        private sealed class BrowserContext : HttpContextBase
        {
            private readonly HttpRequestBase _request = new BrowserRequest();
            public override HttpRequestBase Request => _request;
        }

        // The licence manager refuses, so a page request is turned away before its action runs,
        // with the licence message for the next page.
        [Fact]
        public void APageRequestIsRefusedWithoutALicence()
        {
            var controller = new PageController();
            // The filter reads this context, and any TempData it sets lands on this controller,
            // which the last assertion reads.
            controller.ControllerContext = new ControllerContext(new BrowserContext(), new RouteData(), controller);
            var action = new ReflectedActionDescriptor(typeof(PageController).GetMethod("Index"), "Index", new ReflectedControllerDescriptor(typeof(PageController)));
            var filterContext = new ActionExecutingContext(controller.ControllerContext, action, new Dictionary<string, object>());

            // Only the filter is called and Index never runs, so the Result it sets is what keeps
            // the action from running.
            new RequiresAuthenticationAttribute().OnActionExecuting(filterContext);

            Assert.IsType<RedirectResult>(filterContext.Result);
            Assert.Equal("A valid Dalrafen license is unavailable", controller.TempData["AlertMessage"]);
        }
    }
}
