/*
 * Checks that the console's MEF controller factory, after composing over the test output folder,
 * resolves the "SpacePlanning" controller name to SpacePlanningController. The request and the
 * empty route data are bare because only the controller lookup is exercised.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AdministratorConsole;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    [Collection("SpacePlanning site")]
    public class PluginTests
    {
        [Fact]
        public void TheConsolesControllerFactoryFindsTheSpacePlanningExport()
        {
            Bootstrapper.Compose(new[] { AppDomain.CurrentDomain.BaseDirectory });
            var context = new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://127.0.0.1/SpacePlanning", ""), new HttpResponse(System.IO.TextWriter.Null)));

            var controller = new MefControllerFactory().CreateController(new RequestContext(context, new RouteData()), "SpacePlanning");

            Assert.IsType<SpacePlanningController>(controller);
        }
    }
}
