using System;
using System.Reflection;
using System.ServiceProcess;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Passes requests on to the Dalrafen Monitoring Service: as a custom service command (the
    /// codes its OnCustomCommand handles) and, for a project to rescan, a "MonitoringRescan" server
    /// process row it picks up. A service that is not installed or not running is only logged.
    /// </summary>
    public static class ServicesHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string MonitoringServiceName = "Dalrafen Monitoring Service";
        public const int GenerateNewOAuthTokenCommand = 200;
        public const int ScanForBIM360ProjectsCommand = 250;
        public const int RescanProjectsCommand = 252;

        /// <summary>Asks the monitoring service to rescan a project that became active again.</summary>
        public static void RequestReactiveProject(int projectId)
        {
            var repository = new ServerProcessDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            repository.Insert(new ServerProcess
            {
                ProjectId = projectId,
                CreatedBy = "CentralServerWebServices",
                ActionType = "MonitoringRescan",
                Status = "New",
                Created = DateTime.Now
            });
            SendCommand(RescanProjectsCommand);
        }

        /// <summary>
        /// Tells the monitoring service that a BIM360 OAuth token was refreshed here (of a project
        /// when forProject), so that it takes the new one.
        /// </summary>
        public static void PassRefreshBIM360OAuthTokenToMonitoringService(bool forProject)
        {
            _Log.Info("Passing the refreshed BIM360 " + (forProject ? "project " : "") + "OAuth token on to the monitoring service");
            SendCommand(GenerateNewOAuthTokenCommand);
        }

        /// <summary>Asks the monitoring service to look for new BIM360 projects.</summary>
        public static void ScanForBIM360Projects()
        {
            SendCommand(ScanForBIM360ProjectsCommand);
        }

        private static void SendCommand(int command)
        {
            try
            {
                using (var service = new ServiceController(MonitoringServiceName))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.ExecuteCommand(command);
                    }
                    else
                    {
                        _Log.Warn("The monitoring service is not running; command " + command + " not passed on.");
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Warn("Unable to pass command " + command + " to the monitoring service: " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
