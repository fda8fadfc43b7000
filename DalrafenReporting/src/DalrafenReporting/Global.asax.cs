/*
 * At start-up, registers the OData routes and then the conventional Web API routes on the global
 * HttpConfiguration, and afterwards copies three configured connection strings and the
 * password-append setting into static globals that request-time services read.
 */
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using log4net;
using System;
using System.Web;
using System.Web.Http;
using System.Configuration;

namespace DalrafenReporting
{
	public class WebApiApplication : System.Web.HttpApplication
	{
		protected void Application_Start()
		{
			System.Web.Mvc.AreaRegistration.RegisterAllAreas();
			GlobalConfiguration.Configure(config =>
			{
				ODataConfig.Register(config);
				WebApiConfig.Register(config);
			});

			DatabaseConnectionStrings.DatabaseConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SelvaTiaConnectionString"].ConnectionString;
			DatabaseConnectionStrings.ProjectConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["ProjectConnectionString"].ConnectionString;
			DatabaseConnectionStrings.DalrafenIndexingConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["DalrafenIndexConnectionString"].ConnectionString;
			// Every Environment.NewLine sequence is stripped from the setting before it is stored.
			AuthenticationStrings.AuthenticationPasswordAppend = DalrafenReporting.Properties.Settings.Default.PasswordAppend.Replace(Environment.NewLine, "");
		}
	}
}
