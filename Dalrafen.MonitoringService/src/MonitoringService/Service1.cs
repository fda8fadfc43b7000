/*
 * Hosts the monitoring work as a Windows service. On start it creates a ServiceController, starts
 * it, and signals a failed start only through ExitCode. Numbered commands sent to the service are
 * matched against CustomCommandEnum and passed to the matching controller method. Each case checks
 * the controller for null, and one try/catch logs failures. Stop, shutdown, power and session
 * events are only logged. The static StopThis lets other code stop the running instance through
 * the reference the constructor keeps.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.ServiceProcess;
using log4net;
using Telsavia;

namespace Telsavia.MonitoringService
{
    public class Service1 : ServiceBase
    {
        /// <summary>
        /// Set by the constructor so StopThis can reach the live service; if several are
        /// constructed, the last one wins.
        /// </summary>
        private static Service1 _Instance = null;
        /// <summary>
        /// Null until OnStart runs, so every command case checks it before calling, and commands
        /// that arrive earlier are logged or dropped instead of throwing.
        /// </summary>
        private ServiceController _controller;
        private IContainer components;
        private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Service1()
        {
            InitializeComponent();

            // Without these flags the service control manager does not deliver power and session
            // events, and OnPowerEvent and OnSessionChange would never run.
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;

            _Instance = this;
        }

        protected override void OnStart(string[] args)
        {
            _controller = new ServiceController();
            _controller.Start();
            // OnStart still returns normally when the controller reports it did not start, so the
            // failure shows only in the ExitCode value 1065 reported to the service control
            // manager.
            if (!_controller.IsStarted)
            {
                //OOPS!
                ExitCode = 1065; //something went wrong...
            }
        }

        protected override void OnStop()
        {
            log.Info("SERVICE STOP.");
        }

        protected override void OnShutdown()
        {
            log.Info("SERVICE: SHUTDOWN");
            base.OnShutdown();
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            log.Info("SERVICE: PowerEvent: " + powerStatus.ToString());
            // Returning the base result keeps ServiceBase's default answer to the power request.
            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            log.Info("SERVICE: SessionChange Event: " + changeDescription.Reason.ToString() + " Session: " + changeDescription.SessionId.ToString());
            base.OnSessionChange(changeDescription);
        }
        /// <summary>
        /// The Service Control Manager only passes custom codes from 128 to 255 to this handler.
        /// </summary>
        public enum CustomCommandEnum : int
        {
            /// <summary>
            /// Values must stay inside 128 to 255, the range the summary names. MasterSync (253)
            /// has no case in OnCustomCommand, so it reaches the default branch and is only logged.
            /// </summary>
            Rescan = 255,
            UpdateConfig = 254,
            MasterSync = 253,
            RescanProjects = 252,
            GenerateNewOAuthToken = 200,
            RebuildIndex = 251,
            ValidateIndexProjects = 246,
            WebTriggerMonitoring = 245,
            ScanForBIM360Projects = 250,
            CheckProjectDBsOffline = 249
        }

        protected override void OnCustomCommand(int command)
        {
            try
            {
                // Logged before dispatch, so the number is recorded even if a later step throws.
                log.Info("Service Received Command: " + command.ToString());
                base.OnCustomCommand(command);
                log.Info("Processing custom command: " + command.ToString());

                // Matching is on the int value, so any number without a case, such as 253, falls
                // to default.
                switch (command)
                {

                    // For example, a custom command of 255 lands here and calls ReScan on the
                    // controller.
                    case (int)CustomCommandEnum.Rescan:
                        //rescan
                        if (_controller != null)
                        {
                            log.Info("Received Rescan command.");
                            _controller.ReScan();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;
                    // Unlike the other cases, a missing controller here writes no warning and the
                    // command is dropped without trace.
                    case (int)CustomCommandEnum.UpdateConfig:
                        //update config
                        if (_controller != null)
                        {
                            log.Info("Received UpdateConfig notice!");
                            _controller.UpdateConfig();
                        }
                        break;
                    // The log text matches the 255 case, so only the earlier "Processing custom
                    // command" entry with its number tells 252 apart from 255.
                    case (int)CustomCommandEnum.RescanProjects:
                        //rescan
                        if (_controller != null)
                        {
                            log.Info("Received Rescan command.");
                            _controller.ReScanProject();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;
                    case (int)CustomCommandEnum.RebuildIndex:
                        //rescan
                        if (_controller != null)
                        {
                            log.Info("Received Rebuild Report Index command.");
                            _controller.RebuildReportIndex();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;
                    case (int)CustomCommandEnum.ValidateIndexProjects:
                        //rescan
                        if (_controller != null)
                        {
                            log.Info("Received Validate Index Projects command.");
                            _controller.ValidateIndexProjects();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;
                    case (int)CustomCommandEnum.WebTriggerMonitoring:
                        if (_controller != null)
                        {
                            log.Info("Received Web Trigger Monitoring command.");
                            _controller.WebTriggerMonitor();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }

                        break;
                    

                    // 200 sits apart from the 245 to 255 block but is still inside the range the
                    // handler can receive.
                    case (int)CustomCommandEnum.GenerateNewOAuthToken:
                        //update config
                        if (_controller != null)
                        {
                            log.Info("Received generate new oAuth token command.");
                            _controller.GenerateNewOAuthToken();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;
                    case (int)CustomCommandEnum.ScanForBIM360Projects:
                        //update config
                        if (_controller != null)
                        {
                            log.Info("Received scan for BIM360 projects command.");
                            _controller.ScanForBIM360Projects();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;
                    case (int)CustomCommandEnum.CheckProjectDBsOffline:
                        if (_controller != null)
                        {
                            log.Info("Received Check Project DBs Offline command.");
                            _controller.CheckProjectDBsOffline();
                        }
                        else
                        {
                            log.Warn("Requested code: " + command.ToString() + " but controller was not ready!");
                        }
                        break;

                    default:
                        log.Warn("Unrecognized Command/No Processing: " + command.ToString());
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception from the controller is logged with the command number and not
                // rethrown from the handler.
                log.Error("Exception during Service custom callback: " + command.ToString(), e);
            }
        }

        /// <summary>
        /// Asks the instance kept in _Instance to stop. When no Service1 was ever constructed, as
        /// on the debugger path in Program.Main, only a warning is logged.
        /// </summary>
        internal static void StopThis()
        {
            if (_Instance != null)
            {
                log.Warn("Attempting to Stop this service...");
                // ServiceBase.Stop runs OnStop, which here only writes a log entry.
                _Instance.Stop();
                log.Warn("Attempted Stop. Now watch what happens...");
            }
            else
            {
                log.Warn("Not sure why, but there's no instance to stop!");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called from the constructor, so ServiceName is set before Program passes the instance to
        /// ServiceBase.Run.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "Dalrafen Monitoring Service";
        }
    }
}
