/*
 * Adds three conventional Web API routes whose prefixes match the OData routes,
 * {accessKey}/project, /metrics and /admin, each followed by a controller name and an optional id.
 * For example, /abc/admin/Tasks/5 yields accessKey abc, controller Tasks and id 5. These routes
 * are registered after the ODataConfig routes, so they sit later in the route table.
 */
using log4net;
using System.Reflection;
using System.Web.Http;

namespace DalrafenReporting
{
	public static class WebApiConfig
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public static void Register(HttpConfiguration config)
		{
			_Log.Info("========================");
			_Log.Info("Starting up Dalrafen Reporting: " + Assembly.GetExecutingAssembly().FullName);

			config.Routes.MapHttpRoute(
				name: "ProjectApi",
				routeTemplate: "{accessKey}/project/{controller}/{id}",
				defaults: new { id = RouteParameter.Optional }
			);
			config.Routes.MapHttpRoute(
				name: "MetricsApi",
				routeTemplate: "{accessKey}/metrics/{controller}/{id}",
				defaults: new { id = RouteParameter.Optional }
			);
			config.Routes.MapHttpRoute(
				name: "AdminApi",
				routeTemplate: "{accessKey}/admin/{controller}/{id}",
				defaults: new { id = RouteParameter.Optional }
			);
		}
	}
}
