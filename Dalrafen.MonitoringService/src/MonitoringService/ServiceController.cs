/*
 * Runs the monitoring service's startup and control. Start blocks until a license checkout
 * succeeds, loads settings from the host executable's config file and retries the SQL connection.
 * It then builds and starts a project scan manager and a schedule manager from those settings.
 * After a full start, a timer rechecks the license at the ScheduleTimeUtils.OnceADayInMS interval
 * and passes expiry warnings to the schedule manager. The request methods forward outside commands
 * to the matching manager and do nothing while that manager is still null.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using Telsavia.Tasks;
using VelbeDorReprise;
using log4net;
using LocalServerMonitor.Config;
using Timer = System.Timers.Timer;

namespace Telsavia.MonitoringService
{
    /// <summary>
    /// Holds the two managers, the license state and the recheck timer for one service instance;
    /// Start must run before any forwarded request has an effect.
    /// </summary>
    internal class ServiceController
    {
        #region VARIABLES

        /// <summary>
        /// One static logger shared by every instance, named after the declaring type.
        /// </summary>
        private static readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until Start reaches initScheduleManager; every method that uses it either
        /// null-checks it or uses ?. so early requests are ignored.
        /// </summary>
        private ScheduleManager _scheduleMgr;
        /// <summary>
        /// Null until Start reaches initProjectScanManager; Start calls its Start before the
        /// schedule manager's.
        /// </summary>
        private ProjectScanManager _projectScanMgr;
        /// <summary>
        /// Set only by checkoutLicense and never reset, so Start goes past the license step only
        /// once a checkout has succeeded.
        /// </summary>
        private bool _found;
        /// <summary>
        /// Set last in Start, after both managers are running; an early return or a caught
        /// exception leaves it false.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Created only at the end of a full Start, so license rechecks never run while the
        /// managers are missing.
        /// </summary>
        private Timer _checkLicenseOnceADay;

        /// <summary>
        /// Created with the field, so it is never null; each successful checkout overwrites its
        /// days-to-expiry and permanent flag.
        /// </summary>
        private LicenseDetails _licenseDetails = new LicenseDetails();

        #endregion VARIABLES

        #region PROPERTIES

        // Whether the startup procedure has completed

        public bool IsStarted
        {
            // Reflects the full start described in Start, not just the license checkout.
            get { return _started; }
        }

        #endregion PROPERTIES

        #region CONTROLLER METHODS

        // Main method for the Monitoring Service
        // Checks out a license, tests the database and starts the project scanning and the ScheduleManager

        public void Start()
        {
            // Every exception from startup is caught and logged as fatal, so Start never throws to
            // its caller and the service keeps running without managers.
            try
            {
                // Registered first so exceptions raised later on other threads, such as timer
                // callbacks and manager work, are logged.
                AppDomain.CurrentDomain.UnhandledException += currentDomain_UnhandledException;
                logStartup();
                // Blocks this call, retrying every two minutes, until a checkout succeeds; with no
                // license Start never returns.
                checkoutLicense();
                if (_found)
                {
                    _log.Debug("Setting up configuration");
                    // Must come before every DllConfig.GetValue call, since those read from the
                    // file set here.
                    DllConfig.SetFile(
                        "Dalrafen.MonitoringService.exe.config"); // This is for the EXE that is hosting the DLL, very important
                    var connStr = DllConfig.GetValue("DatabaseConnection");

                    var server = DllConfig.GetValue("server", "(local)"); //the SQL server we are using (servername)
                    // Replaces the marker anywhere in the value, so "(local)" on a machine named
                    // SRV1 becomes "SRV1" and "(local)\SQLEXPRESS" becomes "SRV1\SQLEXPRESS".
                    server = server.Replace("(local)",
                        Environment
                            .MachineName); // this setting has been deprecated in new SQL server -- local is no longer valid since it is not an instance

                    _log.Debug("Testing database connection: " + removePassword(connStr));

                    // testDatabaseConnection either returns true or ends the process; on this
                    // return _started stays false and no timer is created.
                    if (!testDatabaseConnection(connStr))
                        return; // Wait for database to reconnect and check for a request again
                    var geoLocate = DllConfig.GetValueBool("GeoLocateServers", true);
                    var adminUser = DllConfig.GetValue("DalrafenAdminUser");
                    // Passed on unchanged to initScheduleManager, which hands it to
                    // SetDalrafenAdminInfo.
                    var adminPass =
                        DllConfig.GetValue("DalrafenAdminPass"); // do not decrypt here, this way it can be passed along
                    var oAuthHTTPAddress = DllConfig.GetValue("OAuthHTTPAddress", "https://auth.example");
                    // A missing address only produces a warning; startup continues and both
                    // managers still get the empty value.
                    if (string.IsNullOrEmpty(oAuthHTTPAddress))
                        _log.Warn("The dalrafen oAuth configuration is empty/missing! BIM360 api cannot be queried.");

                    _log.Debug("Reading Health Measurement Triggers");
                    var alerts =
                        DllConfig.GetConfigObjects<MeasurementConfig>("Measurement",
                            "dalrafenSettings"); // attempt to read measurement alert trigger configuration

                    // Both managers are built before either is started, so any failure in
                    // configuration aborts before anything runs.
                    initScheduleManager(connStr, server, adminUser, adminPass, oAuthHTTPAddress);
                    initProjectScanManager(connStr, server, oAuthHTTPAddress);
                    _projectScanMgr.Start();
                    _scheduleMgr.Start();

                    // Alert setup runs after the schedule manager has started, and is skipped when
                    // no measurement configuration was returned.
                    if (alerts != null)
                        _scheduleMgr.InitAlertMgr(alerts);

                    _started = true;
                    // A System.Timers.Timer repeats by default; the Elapsed handler stops and
                    // restarts it to control that.
                    _checkLicenseOnceADay = new Timer(ScheduleTimeUtils.OnceADayInMS);
                    _checkLicenseOnceADay.Elapsed += _checkLicenseOnceADay_Elapsed;
                    _checkLicenseOnceADay.Start();
                    _log.Debug("Finished the Startup procedure");
                }
            }
            catch (Exception e)
            {
                _log.Fatal("Exception in Startup", e);
            }
        }

        private void _checkLicenseOnceADay_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first and restarting in finally keeps a slow check from overlapping the
            // next tick, and the next interval counts from the end of this check.
            _checkLicenseOnceADay.Stop();
            try
            {
                // Skips the check while the process is shutting down; the finally block still
                // restarts the timer.
                if (Environment.HasShutdownStarted)
                    return;
                _log.Debug("Checking License Dates..");
                // Return value is ignored: a success refreshes _licenseDetails, a failure leaves
                // the previous details to be judged below.
                userLicenseAvailable();

                if (_licenseDetails.NeedsExpirationWarning())
                {
                    // This return still passes through finally, so the timer keeps running and the
                    // warning is retried next interval.
                    if (_scheduleMgr == null)
                    {
                        _log.Warn("Schedule Manager is not initialized, cannot send license expiration warning.");
                        return;
                    }

                    _scheduleMgr?.SendLicenseExpirationWarning(_licenseDetails);
                    _log.Debug(
                        $"Sending License Expiration Warning: {_licenseDetails.DaysUntilExpiration} days until license expires.");
                }
                else
                {
                    _log.Debug("License is valid and active.");
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Error checking license dates!", ex);

                // The inner exception is logged separately because the first warning records only
                // the outer exception object.
                if (ex.InnerException != null)
                {
                    _log.Warn("=> Inner Exception : " + ex.InnerException);
                }
            }
            finally
            {
                _checkLicenseOnceADay.Start();
            }
        }


        /// <summary>
        /// Builds the scan manager only; Start calls its Start afterwards, so every property and
        /// interval here is set before scanning begins.
        /// </summary>
        private void initProjectScanManager(string connStr, string server, string oAuthHttpAddress)
        {
            _log.Debug("Starting the Project Scan Mgr...");
            _projectScanMgr = new ProjectScanManager(server, connStr)
            {
                OAuthHttpAddress = oAuthHttpAddress,
                DisableFileSystemWatchers = DllConfig.GetValueBool("DisableFileSystemWatchers", false),
                DisableParallelProjectScan = DllConfig.GetValueBool("DisableParallelProjectScan", false),
                EnableVerboseLoggingOfRequestApis = DllConfig.GetValueBool("EnableVerboseLoggingOfRequestApis", false),
                UseDetailsForModelName = DllConfig.GetValueBool("UseDetailsForModelName", false),
                UseNameForFolderName = DllConfig.GetValueBool("UseNameForFolderName", false),
                LastScanNotificationStaleHours =
                    DllConfig.GetValueDouble(
                        "LastScanNotificationStaleHours",
                        24),
                ErrorOnInvalidProjectChanges = DllConfig.GetValueBool("ErrorOnInvalidProjectChanges", false),
                MetricDataSharingAddress = "https://metrics-api.example/metrics",
                RepeatedErrorLookback = DllConfig.GetValueInt("RepeatedErrorLookbackWindow", 60),
                RepeatedErrorCount = DllConfig.GetValueInt("RepeatedErrorCount", 3),
                EnableDWGScan = DllConfig.GetValueBool("EnableDWGScan", false),
                DefaultRevitVersionForAutocreateProjects = DllConfig.GetValue("DefaultRevitVersionForAutoCreateProject", ""),
                FolderContentScanInACC = DllConfig.GetValue("FolderContentScanInACC", ""),
                MaxContentDepthBeforeSearch = DllConfig.GetValueInt("MaxContentDepthBeforeSearch", 3),
                FullPathScanning = DllConfig.GetValueBool("FullPathScanning", true),
                NewIncrementalModelScanning = DllConfig.GetValueBool("NewIncrementalModelScanning", false),
                SavePublishModelDateAsModificationDateIfLater = DllConfig.GetValueBool("SavePublishModelDateAsModificationDateIfLater", true)
            };
            // Applied after construction because SetDebugTest is a method, not an initializer
            // property.
            if (DllConfig.GetValueBool("DebugTest", false))
                _projectScanMgr.SetDebugTest(true);
            // Arguments are positional minutes, so their order must match the method's parameters;
            // the 60.8 default is 60 minutes 48 seconds.
            _projectScanMgr.SetPollingIntervalsInMinutes(
                DllConfig.GetValueDouble("ProjectAssignmentInterval", 60),
                DllConfig.GetValueDouble("SkyscraperApiWatchInterval", 6),
                DllConfig.GetValueDouble("SkyscraperCrawlInterval", 5),
                DllConfig.GetValueDouble("RevitServerCrawlInterval", 5),
                DllConfig.GetValueDouble("FileSystemCrawlInterval", 60.8),
                DllConfig.GetValueDouble("ProjectWiseCrawlInterval", 5),
                DllConfig.GetValueDouble("BIM360FullRescan", 23.6),
                DllConfig.GetValueDouble("Bim360ProjectListCrawl", 240),
                DllConfig.GetValueDouble("BIM360SynchToCentralCrawl", 10)
                );
        }

        /// <summary>
        /// Builds the schedule manager without starting it; the password argument is the encrypted
        /// config value, not plain text.
        /// </summary>
        private void initScheduleManager(string connStr, string server, string adminUser, string adminPassEncrypted,
            string oAuthHttpAddress)
        {
            _log.Debug("Starting the Scheduling...");
            _scheduleMgr = new ScheduleManager(server, connStr, oAuthHttpAddress)
            {
                OldTaskServerCleanup = DllConfig.GetValueInt("OldTaskServerCleanup", 30),
                ChangeRequestInterval = DllConfig.GetValueInt("ChangeRequestInterval", 20),
                AlertInterval =
                    DllConfig.GetValueInt("AlertWatchInterval",
                        30), // measurement alert interval
                AlertNotifyInterval =
                    DllConfig.GetValueInt("AlreadyNotifiedInterval",
                        30), // this tells us how long to wait until we are allowed to re-notify after the alert has been escalated.                
                TimeSummaryTimerInterval =
                    DllConfig.GetValueDouble("TaskTimeSaveSummaryInterval", 23.2),
                IndexRebuildTimeout = DllConfig.GetValueInt("IndexRebuildTimeout", 600),
                SSAKeyRotationDayOfMonth = DllConfig.GetValueInt("SSAKeyRotationDayOfMonth", 1),
                IntegrationServiceWebProxy = DllConfig.GetValue("IntegrationServiceWebProxy", null),
                IntegrationServiceTransportType = DllConfig.GetValue("IntegrationServiceTransportType", "Tcp")
            };
            // Admin credentials are set after construction and before Start calls
            // _scheduleMgr.Start.
            _scheduleMgr.SetDalrafenAdminInfo(adminUser, adminPassEncrypted);
        }


        /// <summary>
        /// Logs the assembly version, a build date when one can be derived, and the machine's
        /// uptime.
        /// </summary>
        private static void logStartup()
        {
            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            var formatted = ver.ToString();
            // Build numbers above 1000 are read as days since 2000-01-01, the .NET automatic
            // build-number scheme; build 900 is printed without a date suffix.
            if (ver.Build > 1000)
            {
                var dt = new DateTime(2000, 1, 1).AddDays(ver.Build);
                formatted = formatted + " (" + dt.ToShortDateString() + ")";
            }

            _log.Info($"Starting up... Dalrafen Monitoring Service v{formatted}");
            // Uptime is time since the operating system started, not since this service started.
            var upTime = getUpTime();
            _log.Info($"System Uptime: {upTime}");
        }

        /// <summary>
        /// This and the following request methods log the request, then forward it with ?., so a
        /// call made before Start created the manager does nothing beyond the log line.
        /// </summary>
        internal void WebTriggerMonitor()
        {
            _log.Info("web trigger monitoring has been requested by an outside source...");
            _scheduleMgr?.CheckForWebTriggers();
        }

        internal void GenerateNewOAuthToken()
        {
            _log.Info("a generate new OAuth token has been requested by an outside source...");
            _projectScanMgr?.RefreshOAuthToken();
        }

        internal void RebuildReportIndex()
        {
            _log.Info("a rebuild report index has been requested by an outside source...");
            _scheduleMgr?.RebuildReportIndex();
        }

        internal void ValidateIndexProjects()
        {
            _log.Info("a validate index projects has been requested by an outside source...");
            _scheduleMgr?.ValidateIndexProjects();
        }

        /// <summary>
        /// Unlike the other forwarders, this one catches and logs failures instead of letting them
        /// reach the caller.
        /// </summary>
        internal void CheckProjectDBsOffline()
        {
            try
            {
                _log.Info("a Check Project DBs Offline has been requested by an outside source...");
                _projectScanMgr?.CheckProjectDBOffline();
            }
            catch (Exception ex)
            {
                _log.Error("CheckProjectDBsOffline failed", ex);
            }
        }

        internal void ScanForBIM360Projects()
        {
            _log.Info("a BIM360 project scan has been requested by an outside source...");
            _projectScanMgr?.ScanBIM360Projects();
        }

        internal void ReScanProject()
        {
            _log.Info("a Project Re-scan has been requested by an outside source...");
            _projectScanMgr?.RescanProject();
        }

        public void ReScan()
        {
            _log.Info("a Re-scan has been requested by an outside source...");
            _projectScanMgr?.Rescan();
        }

        /// <summary>
        /// Kept for callers but forwards nothing; each call only logs an error.
        /// </summary>
        [Obsolete]
        public void MasterSynch()
        {
            _log.Error("a UNSUPPORTED Master Sync has been requested by an outside source...");
        }

        /// <summary>
        /// Forwards only to the schedule manager; the scan manager keeps the settings it was built
        /// with.
        /// </summary>
        public void UpdateConfig()
        {
            _log.Info("an UpdateConfig notice has been requested from outside...");
            _scheduleMgr?.UpdateConfig();
        }

        // Attempt to connect to the SQL server, wait a while, and retry if unsuccessful
        // Idea behind this is to allow the service to start even if SQL is not yet available
        // This is never called outside of Startup()
        // If the retries are exhausted, the service stops itself

        private bool testDatabaseConnection(string connStr)
        {
            // Four attempts at most: after each failure it sleeps 30 s and counts one retry, and
            // the fourth failure brings retryCount to 4, which exceeds MAX_RETRIES after about 120
            // s of waiting.
            var connected = false;

            var MAX_RETRIES = 3; // give the server time to come up and dependant services
            int waitTime = 30; // seconds
            var retryCount = 0;

            while (!connected)
            {
                try
                {
                    _log.Info("Testing database connection: " + removePassword(connStr));
                    // The connection is opened only as a probe and disposed at once; a success on
                    // the first attempt returns without any sleep.
                    using (var conn = new SqlConnection(connStr))
                    {
                        conn.Open();
                        connected = true;
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn($"Database connection currently unavailable: {ex.GetType().Name}: {ex.Message}");
                }

                if (!connected)
                {
                    _log.Info($"Sleeping for {waitTime} seconds until we try again");
                    Thread.Sleep(waitTime * 1000);
                    retryCount++;
                }

                // Checked after the sleep, so the last failed attempt still waits its 30 seconds
                // before shutdown begins.
                if (retryCount > MAX_RETRIES)
                {
                    _log.Fatal("Maximum Number of Retries exceeded. Stopping.");

                    // First a normal stop request, then after 60 more seconds a forced exit with
                    // code 1 if the process is still alive.
                    Service1.StopThis();

                    _log.Warn("Not sure if the service stopped itself. Will escalate stopping in 60s");
                    Thread.Sleep(60 * 1000);
                    _log.Warn("More violent self-shutdown...");
                    Environment.Exit(1);

                    return false;
                }
            }

            return connected;
        }

        // Check for a Dalrafen license
        // Check every two minutes because it seems to throw an error right after the server starts

        private void checkoutLicense()
        {
            _log.Debug("Checking out license");
            // No retry limit: this loops until a checkout succeeds, sleeping two minutes between
            // failed attempts.
            while (!_found)
            {
                var ok = userLicenseAvailable();
                if (ok)
                {
                    _found = true;
                    break;
                }

                Thread.Sleep(120 * 1000); // two minutes -- licensing is naggy after server restart
            }
        }

        /// <summary>
        /// Only logs; it cannot stop a terminating exception from ending the process.
        /// </summary>
        private void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.IsTerminating)
            {
                _log.Fatal("UNHANDLED FATAL EXCEPTION IN MONITORING SERVICE.", e.ExceptionObject as Exception);

                // For argument exceptions, the parameter name is logged on its own line.
                if (e.ExceptionObject is ArgumentException)
                {
                    var argex = e.ExceptionObject as ArgumentException;
                    _log.Info("Fatal ArgumentException, additional data: Param: " + argex.ParamName);
                }
            }
            else
            {
                _log.Error("UNHANDLED EXCEPTION in Monitoring Service.", e.ExceptionObject as Exception);
            }
        }

        // Masks the password of a connection string before it is logged

        private string removePassword(string connectionString)
        {
            // Everything from "Password=" (or "Pwd=") onward is replaced, so any settings after
            // the password are also left out of the log. The match ignores case.
            var iPwd = connectionString.IndexOf("Password=", StringComparison.OrdinalIgnoreCase);
            // Example: "Server=db;Password=abc;Database=x" is logged as
            // "Server=db;Password=********;", and a "Pwd=abc" setting is shown under the Password=
            // label.
            if (iPwd < 0)
                iPwd = connectionString.IndexOf("Pwd=", StringComparison.OrdinalIgnoreCase);
            if (iPwd >= 0)
                return connectionString.Substring(0, iPwd) + "Password=********;";

            return connectionString;
        }

        /// <summary>
        /// Returns true when any of the four product checkouts succeeds. Both startup and the timer
        /// call this, and it never throws.
        /// </summary>
        private bool userLicenseAvailable()
        {
            // Read from the machine-level environment, or from the process where there is none
            // (Mono has no machine level). A missing or whitespace-only value fails without any
            // checkout attempt.
            var licenseServer = Environment.GetEnvironmentVariable("DALRAFENLICENSE", EnvironmentVariableTarget.Machine)
                                ?? Environment.GetEnvironmentVariable("DALRAFENLICENSE");

            // Tabs or spaces alone count as unset and fall through to the error at the end.
            if (licenseServer != null && licenseServer.Trim().Length > 0)
            {
                LMHandle64 h;
                try
                {
                    var majorVersionStr = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
                    // Products are tried in order DalrafenHost, DalrafenHostLite,
                    // DalrafenHostWorkshare, DalrafenODP; the first to return code 0 wins, and h
                    // then refers to that checkout, which is what the expiry details below are
                    // read from. The requested version is the assembly's major version only.
                    var code = LicenseManager.CheckOut("DalrafenHost", majorVersionStr, 1, licenseServer, "", out h);
                    var found = code == 0;
                    if (!found)
                    {
                        _log.Info($"DalrafenHost: {code} - {LicenseManager.GetErrorMessage(ref h)}");
                        code = LicenseManager.CheckOut("DalrafenHostLite", majorVersionStr, 1, licenseServer, "", out h);
                        found = code == 0;
                        if (!found)
                        {
                            _log.Info($"DalrafenHostLite: {code} - {LicenseManager.GetErrorMessage(ref h)}");
                            code = LicenseManager.CheckOut("DalrafenHostWorkshare", majorVersionStr, 1, licenseServer,
                                "", out h);
                            found = code == 0;
                            if (!found)
                                _log.Info($"DalrafenHostWorkshare:{code} - {LicenseManager.GetErrorMessage(ref h)}");
                        }

                        // The last product is tried whenever the first three have all failed.
                        if (!found)
                        {
                            code = LicenseManager.CheckOut("DalrafenODP", majorVersionStr, 1, licenseServer, "", out h);
                            found = code == 0;
                            if (!found)
                                _log.Info($"DalrafenODP:{code} - {LicenseManager.GetErrorMessage(ref h)}");
                        }
                    }

                    if (found)
                    {
                        try
                        {
                            // Expiry details come from whichever checkout succeeded; a failure
                            // here is logged but the method still returns true.
                            _licenseDetails?.Set(h.DaysUntilExpiry, h.ExpirationDate == "permanent");
                        }
                        catch (Exception e)
                        {
                            _log.Error("UserLicenseAvailable(): Unable to set license details", e);
                        }

                        _log.Info("Successful checkout of license...");
                    }

                    return found;
                }
                catch (Exception ex)
                {
                    // Any exception from the license calls is treated as no license, so
                    // checkoutLicense simply waits and tries again.
                    _log.Error("UserLicenseAvailable(): Unable to check license", ex);
                    return false;
                }
            }

            // Reached only when the variable is missing or blank; no checkout is attempted.
            _log.Error("UserLicenseAvailable(): Environmental Variable not set");
            return false;
        }

        #endregion CONTROLLER METHODS

        #region HELPER METHODS

        /// <summary>
        /// Returns time since system start, for the startup log only.
        /// </summary>
        private static TimeSpan getUpTime()
        {
            try
            {
                // Example: 90,000,000 ms since boot becomes 1.01:00:00, one day and one hour.
                return TimeSpan.FromMilliseconds(GetTickCount64());
            }
            catch (DllNotFoundException)
            {
                // No kernel32 under Mono, whose Stopwatch also counts from system start.
                return TimeSpan.FromSeconds(System.Diagnostics.Stopwatch.GetTimestamp() / (double)System.Diagnostics.Stopwatch.Frequency);
            }
        }

        /// <summary>
        /// Bound on first call, so a missing kernel32 shows up as the DllNotFoundException caught
        /// in getUpTime.
        /// </summary>
        [DllImport("kernel32")]
        private static extern ulong GetTickCount64();

        #endregion HELPER METHODS
    }
}
