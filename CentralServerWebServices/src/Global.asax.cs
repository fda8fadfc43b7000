/*
 * Starts the web services application. On start it registers Web API routes and MVC filters, sets
 * the TLS versions used for outgoing connections, and copies connection strings and settings into
 * static holders that the service classes read on later requests. It then hooks logging for
 * unhandled exceptions, composes plugins found under the install location, and records a license
 * flag for each additional project type. When enabled in configuration, a timer logs memory use
 * every half hour. Errors that escape a request are logged through Application_Error.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using CentralServerWebServices.Properties;
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.Caching;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Linq;
using System.Timers;
using System.Reflection;

namespace CentralServerWebServices
{
    public class Global : HttpApplication
    {
        private static ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Held in a static field so the timer stays referenced for as long as the application
        /// runs.
        /// </summary>
        static Timer _logSummaryTimer = null;

        protected void Application_Start(object sender, EventArgs e)
        {
            RegisterRoutes();
            // This setting is process-wide and allows TLS 1.0, 1.1 and 1.2 for outgoing
            // connections made through ServicePointManager.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            _Log.Info("======= Dalrafen WebServices Application started.==============");
            _Log.Info($"Version: {Assembly.GetExecutingAssembly().GetName().Version}");
            _Log.Debug("Setting database connection strings in global");
            // These must be set before any service request runs, since the services build
            // repositories from them; a missing connection-string entry gives null here and the
            // .ConnectionString access throws, stopping startup.
            DatabaseConnectionStrings.DatabaseConnectionString = ConfigurationManager.ConnectionStrings["SelvaTiaConnectionString"].ConnectionString;
            DatabaseConnectionStrings.ProjectConnectionString = ConfigurationManager.ConnectionStrings["ProjectConnectionString"].ConnectionString;
            DatabaseConnectionStrings.MasterConnectionString = ConfigurationManager.ConnectionStrings["MasterConnectionString"].ConnectionString;
            DatabaseConnectionStrings.DalrafenIndexingConnectionString = ConfigurationManager.ConnectionStrings["DalrafenIndexConnectionString"].ConnectionString;
            // Only the value "true", in any case, turns this on; a missing, empty or other value
            // leaves it false.
            DatabaseConnectionStrings.IsAzureDatabase = (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["IsAzureDatabase"]) && ConfigurationManager.AppSettings["IsAzureDatabase"].Equals("true", StringComparison.OrdinalIgnoreCase)) ? true : false;

            // Every line break in the setting is removed, so a value saved across several lines
            // becomes one string.
            AuthenticationStrings.AuthenticationPasswordAppend = Settings.Default.PasswordAppend.Replace(Environment.NewLine, "");
            LicensingHelper.LicenseTypeSetting = Settings.Default.LicenseType;

            ProjectService.CommandWorkingDirectory = Settings.Default.CommandWorkingDirectory;
            ProjectService.ProjectImagesRootDirectory = Settings.Default.ProjectImagesRootDirectory;

            // Exceptions on threads outside a request, such as timer callbacks, are logged here;
            // the handler only logs.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

            _Log.Info("Loading plugin controllers");
            // initialize any plugins salient for the services here
            ProjectTypeHelper.ProjectAdditionalTypesPath = System.IO.Path.Combine(RegistryHelper.GetInstallLocation(), "ProjectTypesAdditional\\ProjectTypes.xml");

            var pluginFolders = new List<string>();
            var pluginDirectory = System.IO.Path.Combine(RegistryHelper.GetInstallLocation(), "ProjectTypesAdditional\\Webservices");

            // Each immediate subfolder of Webservices is taken as one plugin folder; deeper
            // folders are not searched. When the folder is absent the list stays empty but Compose
            // is still called.
            if (System.IO.Directory.Exists(pluginDirectory))
            {
                System.IO.Directory.GetDirectories(pluginDirectory).ToList().ForEach(s =>
                {
                    _Log.Info("Loading additional plugin: " + new DirectoryInfo(s).FullName);
                    pluginFolders.Add(new DirectoryInfo(s).FullName);
                });
            }
            else
            {
                _Log.Info("Plugin controller not available");
            }
            _Log.Debug("Loading plugin licenses");
            // Composition has to come before the GetInstance lookups below, which depend on it.
            AdministratorConsole.Core.Helpers.Bootstrapper.Compose(pluginFolders);

            foreach (var projectType in ProjectTypeHelper.GetAdditionalProjectTypes())
            {
                _Log.Debug("Loading plugin license: " + projectType.Value);
                // The service is found by name, e.g. project type "Lab" looks up
                // "LabProjectService"; its license flag is stored under the lower-cased key "lab".
                var proj = AdministratorConsole.Core.Helpers.Bootstrapper.GetInstance<IProjectPluginService>(projectType.Value + "ProjectService");

                if (proj != null)
                {
                    AdministratorConsole.Core.Helpers.Bootstrapper.ProjectTypeLicensed.Add(projectType.Value.ToLower(), proj.LicenseAvailable());
                }
                else
                {
                    _Log.Error("Unable to find service for " + projectType.Value);
                }
            }

            // Only "true", in any case, starts the timer; 1800000 ms is 30 minutes, and AutoReset
            // repeats it for as long as the application runs.
            if (ConfigurationManager.AppSettings["LogSystemMemory"] != null && ConfigurationManager.AppSettings["LogSystemMemory"].Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                _logSummaryTimer = new System.Timers.Timer(1800000);
                _logSummaryTimer.Elapsed += new ElapsedEventHandler(_logSummaryTimer_Elapsed);
                _logSummaryTimer.AutoReset = true;
                _logSummaryTimer.Enabled = true;
                _logSummaryTimer.Start();
            }
        }

        /// <summary>
        /// Runs on a timer thread every 30 minutes; only the cache size read is guarded, so an
        /// error in the first three readings escapes the handler.
        /// </summary>
        private void _logSummaryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _Log.Info("============== Memory Consumption ==============");
            _Log.Info("Memory Total Size: " + CentralServerWebservices.Helpers.MemoryHelper.GetTotalMemory().ToString());
            _Log.Info("Memory Used Size: " + CentralServerWebservices.Helpers.MemoryHelper.GetMemoryUsed().ToString());
            _Log.Info("Percentage of Memory Used: " + CentralServerWebservices.Helpers.MemoryHelper.GetProcessorMemoryConsumption().ToString() + "%");
            try
            {
                _Log.Info("Memory Cache Size: " + CentralServerWebservices.Helpers.MemoryHelper.GetMemoryCacheApproximateSize(System.Runtime.Caching.MemoryCache.Default).ToString());
            }
            catch (Exception ex)
            {
                _Log.Info("Error retrieveing memory cache", ex);
            }
            _Log.Info("================================================");
        }

        private void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            _Log.Error("An uncaught error occured", e);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // GetBaseException unwraps to the innermost exception, so the log shows the root cause
            // rather than the wrapper ASP.NET adds.
            _Log.Error("An uncaught error occured", Server.GetLastError().GetBaseException());
        }

        private void RegisterRoutes()
        {
            // Web API routes and MVC global filters are registered first, before the connection
            // strings and plugins are set up.
            WebApiConfig.Register(System.Web.Http.GlobalConfiguration.Configuration);
            FilterConfig.RegisterGlobalFilters(System.Web.Mvc.GlobalFilters.Filters);
        }
    }
}
