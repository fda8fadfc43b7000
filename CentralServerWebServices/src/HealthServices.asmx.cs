/*
 * Exposes SOAP web methods that clients call to register local servers, report health diagnostics,
 * record application performance metrics, read and update a shared list of warnings, read
 * per-model metric summaries, and start a background rebuild of those summaries. Each method
 * builds its own repository or service object from the configured connection strings and passes
 * the request data to it. The only state shared between calls is the logger, the refresh flag and
 * its lock. Several methods first check that a license of the configured type is available, and
 * the warning and refresh methods also validate the token carried in the SOAP header before doing
 * any work. Where a method wraps its data calls in try/catch, the full exception is logged and the
 * client receives a SoapException that carries only a short fault code and a pointer to the server
 * log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using AdministratorConsole.Core;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using log4net;
using System.Reflection;
using CentralServerWebServices.Models.SOAP;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for HealthServices
    /// </summary>
    [WebService(Namespace = "http://www.vendor.example/ServerHealth")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class HealthServices : System.Web.Services.WebService
    {
        /// <summary>
        /// Static, so a single logger named after the declaring class serves every request to this
        /// service.
        /// </summary>
        private static ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ASP.NET fills this public field from the incoming SOAP header only for methods marked
        /// with [SoapHeader], whose string argument must match this field's name. Methods without
        /// that attribute never see the field set.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader;


        /// <summary>
        /// Name/value pair for one health reading that clients send to TrackServerHealth. The empty
        /// constructor is required by XmlSerializer, which then sets Name and Value through their
        /// public setters.
        /// </summary>
        public class Diagnostic
        {
            string name = "";
            float value = 0;

            public Diagnostic()
            { }

            /// <summary>
            /// Assigns through the properties, so both constructors leave the fields set the same
            /// way.
            /// </summary>
            public Diagnostic(string name, float value)
            {
                Name = name;
                Value = value;
            }

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public float Value
            {
                get { return this.value; }
                set { this.value = value; }
            }
        }

        /// <summary>
        /// Inserts or updates the local server row keyed by machineName. An existing row has its
        /// addresses and connection time overwritten and its installation and connection type reset
        /// to fixed values; otherwise a new row with the same values is inserted. The license check
        /// runs before any lookup, so without a license nothing is read or written and the client
        /// gets an InvalidLicense fault.
        /// </summary>
        [WebMethod]
        public void TrackLocalServer(string machineName, string externalIpAddress, string internalIpAddress)
        {
            var serverRepos = new LocalServerDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.UserLicenseAvailable(Properties.Settings.Default.LicenseType))
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            //Get existing server
            var ls = serverRepos.GetLocalServer(machineName);

            //If not found create new
            if (ls == null)
            {
                ls = new LocalServer();
                ls.Name = machineName;
                ls.IpAddress = internalIpAddress;
                ls.WebserviceInstallation = "LocalRevitWebServices";
                // DateTime.Now is the server's local time, not UTC, so LastConnection compares
                // correctly only with other local-time values.
                ls.LastConnection = DateTime.Now;
                ls.ExternalIP = externalIpAddress;
                ls.ConnectionType = "LAN";
                // A new object goes through Insert. The update branch below calls Save instead and
                // relies on the repository to persist the changes made to the object that
                // GetLocalServer returned.
                serverRepos.Insert(ls);
            }
            else
            {
                //Update record
                ls.Name = machineName;
                ls.IpAddress = internalIpAddress;
                ls.WebserviceInstallation = "LocalRevitWebServices";
                ls.LastConnection = DateTime.Now;
                ls.ExternalIP = externalIpAddress;
                ls.ConnectionType = "LAN";
                serverRepos.Save();
            }
        }

        /// <summary>
        /// Stores one health package per call. The server is looked up by certificateName, and the
        /// package gets that server's Id and the current local time; each Diagnostic becomes one
        /// ServerDiagnostic. An unknown server is logged and answered with false, with nothing
        /// written and no fault raised. An empty diagnostics array still inserts a package with no
        /// diagnostics, and the array must not be null.
        /// </summary>
        [WebMethod]
        public bool TrackServerHealth(string certificateName, Diagnostic[] diagnostics)
        {

            var serverRepos = new ServerHealthDataAccess(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.UserLicenseAvailable(Properties.Settings.Default.LicenseType))
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            var ls = serverRepos.GetLocalServer(certificateName);
            if (ls != null)
            {
                var sh = new ServerHealthPackage();
                sh.LocalServerId = ls.Id;
                sh.DateCreated = DateTime.Now;
                foreach (var d in diagnostics)
                {
                    var sd = new ServerDiagnostic();
                    sd.Name = d.Name;
                    sd.Value = d.Value;
                    sh.ServerDiagnostics.Add(sd);
                }

                // The package is handed to Insert only after every diagnostic has been attached to
                // it.
                serverRepos.Insert(sh);

                return true;
            }
            
            _Log.Error("An unknown local server: '" + certificateName + "' submitted health information?");    
            return false;
        }



        /// <summary>
        /// Records one timed operation. The client IP is taken from the HTTP request rather than
        /// from a parameter, and the fixed first argument tags the row with the application it came
        /// from. The result is whatever InsertRevitPerformanceMetric returns. Any exception is
        /// logged with its details and replaced by a DataError fault, so the client never sees the
        /// inner message.
        /// </summary>
        [WebMethod]
        public bool TrackRevitPerformance(string revitUsername, string modelIdentifier, string revitVersion, string operation,
            string fromMachine, string accelerator, long fileSize, float duration, DateTime dateCreated)
        {
            _Log.Info("New Revit Performance metric has been received");
            // The #.## format rounds to at most two decimals and drops a leading zero, so 2.456
            // logs as 2.46, 0.5 logs as .5, and 0 logs as an empty string.
            string info = string.Format(
                    "Metric {0} received by {1} on model {2} with duration of {3:#.##} seconds and file size {4}.",
                    operation, revitUsername, modelIdentifier, duration, fileSize);
            _Log.Info(info);
            try
            {

                var rms = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                return rms.InsertRevitPerformanceMetric("Revit", revitUsername, HttpContext.Current.Request.UserHostAddress,
                    modelIdentifier, revitVersion, operation, fromMachine, accelerator, fileSize, duration, dateCreated);

            }
            catch (Exception ex)
            {
                _Log.Error("TrackRevitPerformance(): An unexpected error occured", ex);
                throw new SoapException("Error tracking Revit performance. See Server Logs for more details.",
                    new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Follows the same path as the duration method above, but for a general measurement.
        /// metric is passed in the argument position the other method uses for duration, so the
        /// service receives a metric exactly as it would receive a duration.
        /// </summary>
        [WebMethod]
        public bool TrackRevitMetric(string revitUsername, string modelIdentifier, string revitVersion, string operation,
            string fromMachine, string accelerator, long fileSize, float metric, DateTime dateCreated)
        {
            _Log.Info("Metric " + operation + " received by " + revitUsername + " on model " + modelIdentifier +
                      " with the metric of " + metric.ToString("#.##"));

            try
            {

                var rms = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                return rms.InsertRevitPerformanceMetric("Revit", revitUsername, HttpContext.Current.Request.UserHostAddress,
                    modelIdentifier, revitVersion, operation, fromMachine, accelerator, fileSize, metric, dateCreated);

            }
            catch (Exception ex)
            {
                _Log.Error("TrackRevitMetric(): An unexpected error occured", ex);
                throw new SoapException("Error tracking Revit metrics. See Server Logs for more details.",
                    new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Batch form of the call. operations and metrics are passed unchanged to
        /// InsertRevitPerformanceMetrics, along with a single user, model, machine, file size and
        /// timestamp shared by all of them. The arrays are not compared in length here, so pairing
        /// them is left to the service.
        /// </summary>
        [WebMethod]
        public bool TrackRevitMetrics(string revitUsername, string modelIdentifier, string revitVersion, string[] operations,
            string fromMachine, string accelerator, long fileSize, float[] metrics, DateTime dateCreated)
        {
            _Log.Info(operations.Length + " Metrics received by " + revitUsername + " on model " + modelIdentifier);

            try
            {

                var rms = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                return rms.InsertRevitPerformanceMetrics("Revit", revitUsername, HttpContext.Current.Request.UserHostAddress,
                    modelIdentifier, revitVersion, operations, fromMachine, accelerator, fileSize, metrics, dateCreated);

            }
            catch (Exception ex)
            {
                _Log.Error("TrackRevitMetrics(): An unexpected error occured", ex);
                throw new SoapException("Error Tracking Revit metrics. See Server Logs for more details.",
                    new System.Xml.XmlQualifiedName("DataError"));
            }

        }

        /// <summary>
        /// Identical to the single-duration method above except that the fixed first argument
        /// labels the row as coming from the other application. Clients send the same fields under
        /// the same parameter names.
        /// </summary>
        [WebMethod]
        public bool TrackAutoCADPerformance(string revitUsername, string modelIdentifier, string revitVersion, string operation,
            string fromMachine, string accelerator, long fileSize, float duration, DateTime dateCreated)
        {
            _Log.Info("New Revit Performance metric has been received");
            _Log.Info("Metric " + operation + " received by " + revitUsername + " on model " + modelIdentifier +
                      " with the duration of " + duration.ToString("#.##") + " seconds");
            try
            {

                var rms = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                return rms.InsertRevitPerformanceMetric("AutoCAD", revitUsername, HttpContext.Current.Request.UserHostAddress,
                    modelIdentifier, revitVersion, operation, fromMachine, accelerator, fileSize, duration, dateCreated); 

            }
            catch (Exception ex)
            {
                _Log.Error("TrackRevitPerformance(): An unexpected error occured", ex);
                throw new SoapException("Error tracking Revit performance. See Server Logs for more details.",
                    new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Single-metric counterpart for the second application label; metric fills the duration
        /// position of the insert call.
        /// </summary>
        [WebMethod]
        public bool TrackAutoCADMetric(string revitUsername, string modelIdentifier, string revitVersion, string operation,
            string fromMachine, string accelerator, long fileSize, float metric, DateTime dateCreated)
        {
            _Log.Info("Metric " + operation + " received by " + revitUsername + " on model " + modelIdentifier +
                      " with the metric of " + metric.ToString("#.##"));

            try
            {

                var rms = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                return rms.InsertRevitPerformanceMetric("AutoCAD", revitUsername, HttpContext.Current.Request.UserHostAddress,
                    modelIdentifier, revitVersion, operation, fromMachine, accelerator, fileSize, metric, dateCreated);

            }
            catch (Exception ex)
            {
                _Log.Error("TrackRevitMetric(): An unexpected error occured", ex);
                throw new SoapException("Error tracking Revit metrics. See Server Logs for more details.",
                    new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Batch counterpart for the second application label; the two arrays go to the service
        /// unchanged, as in the first batch method.
        /// </summary>
        [WebMethod]
        public bool TrackAutoCADMetrics(string revitUsername, string modelIdentifier, string revitVersion, string[] operations,
            string fromMachine, string accelerator, long fileSize, float[] metrics, DateTime dateCreated)
        {
            _Log.Info(operations.Length + " Metrics received by " + revitUsername + " on model " + modelIdentifier);

            try
            {

                var rms = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                return rms.InsertRevitPerformanceMetrics("AutoCAD", revitUsername, HttpContext.Current.Request.UserHostAddress,
                    modelIdentifier, revitVersion, operations, fromMachine, accelerator, fileSize, metrics, dateCreated);

            }
            catch (Exception ex)
            {
                _Log.Error("TrackRevitMetrics(): An unexpected error occured", ex);
                throw new SoapException("Error Tracking Revit metrics. See Server Logs for more details.",
                    new System.Xml.XmlQualifiedName("DataError"));
            }

        }

        /// <summary>
        /// Checks run in this order: header token, then license, then the update. A failed check
        /// throws before any database work. The warning and addToEncountered go straight to
        /// UpdateWarningEncountered, which decides how the stored count changes; data errors become
        /// a DataError fault.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public void RevitWarningEncountered(RevitWarning warning, int addToEncountered)
        {

            // This line runs before validation, so it logs the client-supplied Encountered value
            // even for requests that are rejected afterwards.
            _Log.Info("Setting Revit Warnings count for " + warning.Name + " to " + warning.Encountered);

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received: RevitWarningEncountered");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            if (!LicensingHelper.UserLicenseAvailable(Properties.Settings.Default.LicenseType))
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            try
            {
                var rws = new RevitWarningService(DatabaseConnectionStrings.DatabaseConnectionString);
                rws.UpdateWarningEncountered(warning, addToEncountered);

            } catch (Exception ex)
            {
                _Log.Error("GetRevitWarnings(): An unexpected error occured", ex);
                throw new SoapException("Error Looking Up Revit Warnings. See Server Logs for more details.", 
                    new System.Xml.XmlQualifiedName("DataError"));
            }

        }

        /// <summary>
        /// Returns every stored warning after the same token-then-license checks. If the service
        /// returns null, null is passed back rather than an empty array, so clients must handle
        /// both null and empty results.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public RevitWarning[] GetRevitWarnings()
        {

            _Log.Info("Returning Revit Warnings to client");           

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received: GetRevitWarnings");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            if (!LicensingHelper.UserLicenseAvailable(Properties.Settings.Default.LicenseType))
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            try
            {

                var rws = new RevitWarningService(DatabaseConnectionStrings.DatabaseConnectionString);

                var warnings = rws.GetAllRevitWarnings();

                if (warnings == null)
                {
                    return null;
                }

                //Make copy
                var lst = new List<RevitWarning>();

                // Only these seven properties are set on each returned object; any other
                // RevitWarning property keeps its default. A new field in the reply therefore
                // needs a line here too.
                foreach (var warning in warnings)
                {
                    var newWarning = new RevitWarning()
                    {
                        Guid = warning.Guid,
                        Type = warning.Type,
                        Name = warning.Name,
                        Description = warning.Description,
                        RevitSeverity = warning.RevitSeverity,
                        DalrafenSeverity = warning.DalrafenSeverity,
                        Encountered = warning.Encountered
                    };

                    lst.Add(newWarning);
                }

                return lst.ToArray();  

            } catch (Exception ex)
            {
                _Log.Error("GetRevitWarnings(): An unexpected error occured", ex);
                throw new SoapException("Error Looking Up Revit Warnings. See Server Logs for more details.", 
                    new System.Xml.XmlQualifiedName("DataError"));
            }

        }


        /// <summary>
        /// Starts a full summary rebuild and returns at once. A caller whose header user name is
        /// monitoringservice, in any letter case, is checked with the service token alone. Every
        /// other caller is checked with user name, machine name and token. If a rebuild is already
        /// flagged as running, the request is logged and ignored, so the client cannot tell a
        /// started rebuild from a skipped one.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public void RefreshModelMeticsSummary()
        {
            // The null-conditional operators send a missing header or user name to the else branch
            // instead of throwing here.
            if (DalrafenServiceHeader?.UserName?.ToLower() == "monitoringservice")
            {
                if (!SecurityHelper.ServiceTokenValid(DalrafenServiceHeader.Token))
                {
                    _Log.Warn("RefreshModelMeticsSummary() - Invalid service token received");
                    throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
                }
            }
            else
            {
                if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
                {
                    _Log.Warn("RefreshModelMeticsSummary() - Invalid security token received: GetRevitWarnings");
                    throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
                }
            }

            if (!LicensingHelper.UserLicenseAvailable(Properties.Settings.Default.LicenseType))
            {
                _Log.Warn("RefreshModelMeticsSummary() - A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            // The flag is static, so a rebuild started by any earlier request blocks this one
            // until that background task clears the flag.
            if (_refreshingModelMetrics)
            {
                _Log.Warn("RefreshModelMeticsSummary() - Model metrics summary refresh already in progress.");
                return;
            }

            RefreshModelMetricsSummaryAsync();
        }

        /// <summary>
        /// Returns the summary metrics for one model, found by its path. Null is returned rather
        /// than a fault when the AllowAnonMetricRetrieval setting is off, when no model matches, or
        /// when the service finds no summaries. A missing license throws InvalidLicense, and any
        /// other error becomes a HealthService fault.
        /// </summary>
        [WebMethod]
        public WebMetric[] GetModelMetrics(string modelId, bool withGuidanceOnly)
        {
            _Log.Info("Model Metrics Requested for " + modelId);

            if (!Properties.Settings.Default.AllowAnonMetricRetrieval) {
                _Log.Info(" but Anonymous access not allowed!");
                return null;                
            }

            if (!LicensingHelper.UserLicenseAvailable(Properties.Settings.Default.LicenseType))
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            var lstMetrics = new List<WebMetric>();

            try
            {
                string projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString;
                string databaseConnectionString = DatabaseConnectionStrings.DatabaseConnectionString;
                string masterConnectionString = DatabaseConnectionStrings.MasterConnectionString;

                var rms = new RevitModelService(databaseConnectionString, projectConnectionString);
                var mds = new ModelMetricSummaryService(databaseConnectionString, projectConnectionString);
                                
                // These values are only placeholders: FindModelByPath must assign all three out
                // parameters before it returns.
                int? rsmID = -1;
                int prjID = -1;
                string prjExtID = "";

                if (!rms.FindModelByPath(modelId, out rsmID, out prjID, out prjExtID))
                {
                    _Log.Info("GetModelMetrics: ModelId not matched: " + modelId);
                    return null;
                }
                else
                {
                    _Log.Debug("GetModelMetrics: Found RSM Info for: " + modelId);                    
                }
                                
                // A successful lookup is expected to supply a non-null rsmID. .Value throws
                // otherwise, and the catch turns that into a HealthService fault.
                var lst = mds.GetCompositeSummaries(rsmID.Value, prjExtID, withGuidanceOnly);

                if (lst == null)
                {
                    _Log.Info("No metrics found? for modelId: " + modelId);
                    return null;
                }

                foreach (var m in lst)
                {
                    // float holds about seven significant digits, so a source value with more
                    // precision is rounded: 12345678.9 becomes 12345679.
                    lstMetrics.Add(new WebMetric()
                    {
                        Name = m.Name,
                        Value = (float)m.Value,
                        Guidance = m.FirmGuidance
                    });
                }

                _Log.Info("Returning " + lstMetrics.Count + " metrics for model: " + modelId);


                return lstMetrics.ToArray();

            }
            catch (Exception ex)
            {
                _Log.Error("Error during GetModelMetrics()", ex);
                throw new SoapException("Error during GetModelMetrics() - check webservice logs on server."
                                        , new System.Xml.XmlQualifiedName("HealthService"));               

            }

        }
        
        /// <summary>
        /// Static so that the flag persists across requests. ASMX creates a new service instance
        /// for each call, so only a class-level field can tell a later request that a rebuild is
        /// still running.
        /// </summary>
        private static bool _refreshingModelMetrics = false;
        /// <summary>
        /// Guards each write of the flag made through UpdateRefreshingModelMetricsFlag.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// The flag is set before the work is queued, so requests that arrive while the task runs
        /// see it already set. Task.Run returns without waiting, so the web method completes
        /// independently of the rebuild, whose progress and timing appear only in the log.
        /// </summary>
        private void RefreshModelMetricsSummaryAsync()
        {            
            _Log.Info("RefreshModelMeticsSummary() - Refreshing model metrics summary.");

            UpdateRefreshingModelMetricsFlag(true);

            System.Threading.Tasks.Task.Run(() =>
            {
                var mds = new ModelMetricSummaryService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var pds = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                var projects = pds.GetAllProjects(false);
                
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Every project's summary is rebuilt in this loop before the single table-wide
                // update below starts.
                foreach (var project in projects)
                {
                    _Log.Info("RefreshModelMeticsSummary() - Rebuild Project AllModelMetricsSummary for project with exeternal ID: " + project.ExternalId + ".");
                    // Completely rebuild the AllModelMetricsSummary for this project.
                    mds.RebuildProjectAllModelMetricSummary(project.Id);
                }
                _Log.Info("RefreshModelMeticsSummary() - Updating the ModelMetricsSummary table");
                // Complete rebuild the entire ModelMetricsSummary table.
                mds.UpdateModelMetricSummary(null);
                watch.Stop();
                _Log.Info("RefreshModelMeticsSummary() - Refreshed ModelMetricsSummary. It took: " + string.Format("{0}:{1}:{2}.{3}", watch.Elapsed.TotalHours, watch.Elapsed.Minutes, watch.Elapsed.Seconds, watch.Elapsed.Milliseconds));
                // The flag is cleared only at the end of the task body; until then every refresh
                // request is skipped.
                UpdateRefreshingModelMetricsFlag(false);
                
            });
        }

       

        /// <summary>
        /// Writes the shared flag under padlock and logs only actual changes, so setting the flag
        /// to its current value does nothing.
        /// </summary>
        private void UpdateRefreshingModelMetricsFlag(bool newValue)
        {
            lock (padlock)
            {
                if (_refreshingModelMetrics != newValue)
                {
                    _Log.Info(string.Format("RefreshModelMeticsSummary() - Updating the _refreshingModelMetrics flag to {0}", newValue));
                    _refreshingModelMetrics = newValue;
                }
            }            
        }


    }
}
