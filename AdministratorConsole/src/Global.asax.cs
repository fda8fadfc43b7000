/*
 * Starts the web app: it sets up logging, registers the single default route and copies connection
 * strings and settings into static holders. It then composes the MEF catalog from bin and each
 * plug-in folder, installs the MEF controller factory and upgrades the SpacePlanning tables.
 * Application_Error logs the innermost exception of any uncaught error.
 */
extern alias SpacePlanning;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Properties;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;

namespace AdministratorConsole
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// The logger is named after MvcApplication, the type that declares this field.
        /// </summary>
        private static ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected void Application_Start(object sender, EventArgs e)
        {
            // Configured first, so the start message and everything after it go through the
            // configured appenders.
            log4net.Config.XmlConfigurator.Configure();
            _Log.Info("======= Dalrafen Administrator Console started. ==============");
            RegisterRoutes(RouteTable.Routes);

            // All connection strings must be set before any controller, service or repository
            // reads DatabaseConnectionStrings.
            DatabaseConnectionStrings.DatabaseConnectionString = ConfigurationManager.ConnectionStrings["SelvaTiaConnectionString"].ConnectionString;
            // Each name must exist in web.config. The indexer returns null for a missing name, and
            // reading ConnectionString then throws, which stops start-up.
            DatabaseConnectionStrings.ProjectConnectionString = ConfigurationManager.ConnectionStrings["ProjectConnectionString"].ConnectionString;
            DatabaseConnectionStrings.MasterConnectionString = ConfigurationManager.ConnectionStrings["MasterConnectionString"].ConnectionString;
            DatabaseConnectionStrings.DalrafenIndexingConnectionString = ConfigurationManager.ConnectionStrings["DalrafenIndexConnectionString"].ConnectionString;
            // True only when the setting is present and equals "true" ignoring case: "TRUE" gives
            // true, while "yes" or a missing setting gives false.
            DatabaseConnectionStrings.IsAzureDatabase = (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["IsAzureDatabase"]) && ConfigurationManager.AppSettings["IsAzureDatabase"].Equals("true", StringComparison.OrdinalIgnoreCase));

            // Each Environment.NewLine sequence is removed, so a value wrapped over several lines
            // in web.config is joined into one string.
            AuthenticationStrings.AuthenticationPasswordAppend = Settings.Default.PasswordAppend.Replace(Environment.NewLine, "");
            LicensingHelper.LicenseTypeSetting = Settings.Default.LicenseType;

            // The app's own bin and every folder under Plugins (one per project-type plug-in)
            // make the MEF catalog the controllers are taken from.
            var pluginFolders = new List<string> { HttpRuntime.BinDirectory };
            var pluginDirectory = HostingEnvironment.MapPath("~/Plugins");
            if (Directory.Exists(pluginDirectory))
            {
                // Only the immediate subfolders of Plugins are added. Folders nested deeper are
                // not scanned.
                foreach (var folder in Directory.GetDirectories(pluginDirectory))
                {
                    _Log.Info("Loading additional plugin: " + folder);
                    pluginFolders.Add(folder);
                }
            }
            // The catalog is composed before the factory is installed, because
            // MefControllerFactory resolves controllers through Bootstrapper.GetInstance.
            Bootstrapper.Compose(pluginFolders);
            ControllerBuilder.Current.SetControllerFactory(new MefControllerFactory());

            // The SpacePlanning plug-in's tables in the main database (DbUp runs only new scripts).
            SpacePlanning::AdministratorConsole.ProjectType.SpacePlanning.DataAccess.DBUpgrade.Upgrade();
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handlers bypass MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // A bare "/" goes to Home/Index, and the id segment may be left out.
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // GetBaseException walks InnerException to the innermost exception, so the wrapper
            // exception ASP.NET adds is not what gets logged.
            _Log.Error("An uncaught error occured", Server.GetLastError().GetBaseException());
        }
    }
}
