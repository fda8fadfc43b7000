using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Routing;
using System.Web.Mvc;
using AdministratorConsole.Core.DataAccess.Tests;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Tests
{
    /// <summary>
    /// The console's controllers as the app makes them (its MEF catalog and controller factory,
    /// its services on the SQL Server stand-in), called from behind RequiresAuthentication.
    /// </summary>
    public abstract class ConsoleTest : SelvaTiaTest
    {
        private sealed class Factory : MefControllerFactory
        {
            public IController Create(Type controllerType)
            {
                var httpContext = new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null)));
                return GetControllerInstance(new RequestContext(httpContext, new RouteData()), controllerType);
            }
        }

        static ConsoleTest()
        {
            Bootstrapper.Compose(new[] { AppDomain.CurrentDomain.BaseDirectory });
        }

        protected ConsoleTest(SelvaTiaServer server) : base(server)
        {
        }

        /// <summary>
        /// The controller the factory gives MVC, with what RequiresAuthentication leaves for the
        /// action once the user and the licence pass.
        /// </summary>
        protected static T SignedIn<T>(RevitUser user) where T : Controller
        {
            var controller = (T)new Factory().Create(typeof(T));
            controller.ViewData["DalrafenUser"] = user;
            controller.ViewData["LicenseType"] = LicenseType.Host;
            controller.ViewData["ProjectPlugins"] = new List<ProjectPlugin>();
            return controller;
        }

        protected static RevitUser NewUserWithRole(string connectionString, string name, string role)
        {
            var user = NewUser(name);
            Submit(connectionString, context => context.RevitUserRoles.InsertOnSubmit(new RevitUserRole { RevitUser = user, UserRole = new UserRole { Type = role } }));
            return user;
        }
    }
}
