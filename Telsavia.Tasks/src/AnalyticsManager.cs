/*
 * Builds an XML usage report for this server from its task database and uploads it through a SOAP
 * client, keeping a local copy in the temp folder. Initialize must run first, because Summarize
 * reads the connection string, license type and client it stores. Each Summarize call reads
 * settings and counts from the database through one data context. It then adds sections for task
 * servers, projects, firm metrics, post-task actions, error types, sync provider combinations,
 * integrations and data usage under one root. The static publish time links calls: each report's
 * error section covers only errors completed since the previous call in this process.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Telsavia.Tasks.ApplicationStatus;
using System.Data;
using System.Data.Linq;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using Dalrafen.SkyScraperApiProxy;

namespace Telsavia.Tasks
{
    /// <summary>
    /// All state is static, so a process holds one configuration at a time, set by Initialize and
    /// read by every Summarize call.
    /// </summary>
    internal static class AnalyticsManager
    {
        static string _connectionString;
        static string _licenseType;
        /// <summary>
        /// Set when the type is initialized, so the first report's LastPublishTime and error window
        /// begin at that moment, not at Initialize.
        /// </summary>
        static DateTime _lastPublishTime = DateTime.Now;
        static ApplicationStatusSoapClient _client;
        /// <summary>
        /// Written as the root SchemaVersion attribute and passed to the upload call, so both
        /// always carry the same value ("1.0").
        /// </summary>
        static Version _xmlVersion = new Version(1,0);
        /// <summary>
        /// Must be called before Summarize; Summarize uses the stored connection string for both
        /// the data context and the raw SqlConnection.
        /// </summary>
        public static void Initialize(string connectionString, string licenseType)
        {
            _connectionString = connectionString;
            _licenseType = licenseType;
            _client = ClientFactory.GetAppStatusClient();
        }

        internal static bool Summarize(RequestCounter bim360RequestCounter)
        {
            // Captures the previous window start before overwriting it; the local copy drives
            // LastPublishTime and the error filter below.
            DateTime lastPublishTime = _lastPublishTime;
            DateTime currentPublishTime = DateTime.Now;
            // The field moves forward before any database work, so a call that throws later still
            // advances the window for the next report.
            _lastPublishTime = currentPublishTime;
            string bim360RequestStacks = bim360RequestCounter != null ? bim360RequestCounter.GetErrorRequests() : "Unknown";
                       
            using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connectionString))
            {
                // DataContext.CommandTimeout is in seconds; each count query below may take up to
                // two minutes.
                db.CommandTimeout = 120;
                string id = "";
                // Each setting lookup falls back to an empty string when its row is missing, so
                // the XML still gets every element.
                var firstOrDefault = db.SystemSettings.FirstOrDefault(s => s.Name == "SystemGuid");
                if (firstOrDefault != null) id = firstOrDefault.Value;
                string summaryEmails = "";
                firstOrDefault = db.SystemSettings.FirstOrDefault(s => s.Name == "Monthly Summary Email");
                if (firstOrDefault != null) summaryEmails = firstOrDefault.Value;
                string techContacts = "";
                firstOrDefault = db.SystemSettings.FirstOrDefault(s => s.Name == "Technical Contacts");
                if (firstOrDefault != null) techContacts = firstOrDefault.Value;
                string taskSpecificCreds = "";
                firstOrDefault = db.SystemSettings.FirstOrDefault(s => s.Name == "Allow Task Creators to Enter Windows Credentials");
                if (firstOrDefault != null) taskSpecificCreds = firstOrDefault.Value;
                string firmType = "";
                firstOrDefault = db.SystemSettings.FirstOrDefault(s => s.Name == "Firm Type");
                if (firstOrDefault != null) firmType = firstOrDefault.Value;
                int totalMinutes = 0;
                // LINQ to SQL translates Sum over an empty table to a SQL NULL, which cannot
                // become an int and throws; the Any check keeps the total at 0 instead.
                if(db.TaskTimeSummaries.Any())
                    totalMinutes = db.TaskTimeSummaries.Sum(x => x.TotalTaskTime);
                // The constructor takes hours, minutes and seconds, so the stored minutes become a
                // span; for example 150 minutes gives TotalHours 2.5.
                TimeSpan savedTime = new TimeSpan(0, totalMinutes, 0);


                // The root's child elements mix settings, machine and assembly data with per-table
                // counts, each count running as its own query on the open context.
                XElement server = new XElement("DalrafenServer",
                    new XAttribute("SchemaVersion", _xmlVersion), //keep this first
                    new XElement("Name", Environment.MachineName),
                    new XElement("UniqueId", id),
                    new XElement("Emails", summaryEmails),
                    new XElement("TechnicalContacts", techContacts),
                    new XElement("LicenseType", _licenseType),
                    new XElement("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                    new XElement("FirmType", firmType),
                    new XElement("NumAccelerators", db.LocalServers.Count()),
                    new XElement("NumUsers", db.RevitUsers
                        .Count(u => u.Disabled == false)),
                    new XElement("NumGroups", db.UserGroups.Count()),
                    new XElement("NumOffices", db.Offices.Count()),
                    new XElement("NumTaskServers", db.TaskProcessors.Count()),
                    new XElement("AllowTaskSpecificCredentials", taskSpecificCreds),
                    new XElement("Authorization", db.SystemSettings.FirstOrDefault(s => s.Name == "UserAccessType")?.Value),
                    new XElement("RemoteProjects", db.RemoteProjects.Count(p => p.CentralServerName.ToUpper() == Environment.MachineName.ToUpper())),
                    new XElement("LastPublishTime", lastPublishTime),
                    new XElement("CurrentPublishTime", currentPublishTime),
                    new XElement("TotalHoursSaved", savedTime.TotalHours),
                    new XElement("BIM360RequestErrors", bim360RequestStacks),
                    new XElement("UsersLoggedInThisWeek", db.RevitUsers.Count(u=>u.DateLastLoggedIn.HasValue && u.DateLastLoggedIn.Value > DateTime.Now.AddDays(-7)))
                    );

                XElement taskServersElement = new XElement("TaskServers");
                server.Add(taskServersElement);
                foreach (TaskProcessor tp in db.TaskProcessors)
                {
                    // The server value is sent through GetLegacyHashCode, never as its raw text; a
                    // missing OfficeId becomes -1 and missing strings become empty attributes.
                    XElement taskServerElement = new XElement("TaskServer",
                        new XAttribute("NameHash", tp.Server.GetLegacyHashCode()),
                        new XAttribute("Type", tp.Name??""),
                        new XAttribute("SessionProcesses", tp.MaxNumberOfProcesses),
                        new XAttribute("MultiSession", tp.AllowMultipleWinSessions),
                        new XAttribute("OfficeId", tp.OfficeId.GetValueOrDefault(-1)),
                        new XAttribute("TZ", tp.TimeZone ?? ""),
                        new XAttribute("Version", tp.DalrafenVersion ?? "")
                        );

                    //parse environment element, and set a few stats at the task server level
                    if (!string.IsNullOrEmpty(tp.Environment))
                    {
                        // Parse throws on malformed XML, and nothing in this loop catches it, so
                        // one bad Environment value ends Summarize before upload.
                        var env = XElement.Parse(tp.Environment);
                        if ((tp.Name ?? "").ToUpper().Contains("REVIT"))
                        {
                            // Descendants searches every depth and FirstOrDefault takes the first
                            // match in document order; the lower-cased local name makes the lookup
                            // ignore case and namespaces.
                            var supportedRevitVersions = env.Descendants()
                            .FirstOrDefault(n => n.Name.LocalName.ToLower() == "versionssupported");
                            if (supportedRevitVersions != null)
                                taskServerElement.SetAttributeValue("RevitVersions", supportedRevitVersions.Value);
                        }

                        // Memory and VirtualMachine are copied for every processor type, while
                        // RevitVersions is added only when the processor name contains "REVIT".
                        var mem = env.Descendants()
                            .FirstOrDefault(n => n.Name.LocalName.ToLower() == "memorysize");
                        if (mem != null)
                            taskServerElement.SetAttributeValue("Memory", mem.Value);
                        var isVM = env.Descendants()
                            .FirstOrDefault(n => n.Name.LocalName.ToLower() == "virtualmachine");
                        if (isVM != null)
                            taskServerElement.SetAttributeValue("VirtualMachine", isVM.Value);
                    }
                    
                    taskServersElement.Add(taskServerElement);
                }
                
                XElement projects = new XElement("Projects");
                server.Add(projects);
                // Only active projects are reported, and a project named "Example Project" in any
                // letter case is skipped.
                foreach (Project p in db.Projects.Where(pr => pr.Active))
                {
                    if ((p.Name.ToUpper() ?? "").Equals("EXAMPLE PROJECT"))
                        continue;
                    
                    // Takes the first time summary row for the project; with none, the span is
                    // zero and TotalHoursSaved is 0.
                    var totalTime = db.TaskTimeSummaries.FirstOrDefault(x => x.ProjectId == p.Id);
                    TimeSpan totalTimeSpanHoursSaved = totalTime != null ? new TimeSpan(0, totalTime.TotalTaskTime, 0) : new TimeSpan();

                    // The most recently modified model serves both LastModelChangeDate and, for
                    // file projects, the project version.
                    var primaryModel = db.RevitServerModels.Where(m => m.ProjectId == p.Id).OrderByDescending(m => m.LastModified).FirstOrDefault();
                    XElement projectElement = new XElement("Project",
                        new XElement("Id", p.ExternalId),
                        new XElement("ProjectType", p.RevitServerVersion),
                        new XElement("CreatedDate", p.DateCreated.Value.ToUniversalTime()),
                        new XElement("AssignedUsers", p.ProjectRevitUsers.Count() + p.ProjectAdministrators.Count() + p.ReadOnlyUsers.Count()),
                        new XElement("TasksDefined", db.TaskSchedules.Count(t => t.ProjectId == p.Id)),
                        new XElement("TasksScheduled", db.TaskSchedules.Count(t => t.ProjectId == p.Id && t.ScheduleOption == "Timed")),
                        new XElement("TasksCompleted", db.Tasks.Count(t => t.ProjectId == p.Id && t.Status == "Completed")),
                        new XElement("TasksErrored", db.Tasks.Count(t => t.ProjectId == p.Id && t.Status == "Error")),
                        new XElement("TotalHoursSaved", totalTimeSpanHoursSaved.TotalHours),
                        new XElement("NumModels", db.RevitServerModels.Count(m => m.ProjectId == p.Id)),
                        new XElement("LastModelChangeDate", primaryModel == null ? DateTime.MinValue : primaryModel.LastModified.ToUniversalTime()),
                        new XElement("NumModelChangeRequests", db.ModelChangeRequests.Count(m => m.ProjectId == p.Id))
                        );

                    // Later steps override earlier ones: the server version is the base, an
                    // external version replaces it, and a "FILE" project with a model uses that
                    // model's version. Example: server "FILE", external "2022", model "2023" gives
                    // "2023".
                    var projectVersion = new XElement("ProjectVersion");
                    projectVersion.Value = p.RevitServerVersion;
                    if (!string.IsNullOrEmpty(p.ExternalProjectRevitVersion))
                    {
                        projectVersion.Value = p.ExternalProjectRevitVersion;
                    }
                    if (p.RevitServerVersion.ToUpper()=="FILE" && primaryModel != null)
                    {
                        projectVersion.Value = primaryModel.RevitVersion;
                    }

                    projectElement.Add(projectVersion);

                    XElement recentTasks = new XElement("RecentTasks");
                    projectElement.Add(recentTasks);
                    // Groups each project's completed tasks by type name; null or empty type names
                    // are skipped.
                    foreach (var task in db.Tasks
                        .Where(t => t.ProjectId == p.Id && t.Status == "Completed")
                        .GroupBy(t => t.TypeName))
                    {
                        if (!string.IsNullOrEmpty(task.Key))
                        {
                            // A missing start or completion date is replaced by the current time;
                            // a task from 10:00 to 10:45 counts 45 minutes. Max compares spans and
                            // only then converts the largest to minutes.
                            recentTasks.Add(new XElement("TaskType",
                            new XAttribute("TypeName", task.Key),
                            new XAttribute("Count", task.Count()),
                            new XAttribute("AverageDuration", task.Average(t => ((t.DateCompleted.HasValue ? t.DateCompleted.Value : DateTime.Now) - (t.StartDate.HasValue ? t.StartDate.Value : DateTime.Now)).TotalMinutes)),
                            new XAttribute("MaxDuration", task.Max(t => (t.DateCompleted.HasValue ? t.DateCompleted.Value : DateTime.Now) - (t.StartDate.HasValue ? t.StartDate.Value : DateTime.Now)).TotalMinutes)
                            ));
                        }
                    }

                    projects.Add(projectElement);
                }

                XElement firmMetrics = new XElement("FirmMetrics");
                server.Add(firmMetrics);
                foreach(var fm in db.FirmMetricGuidances)
                {
                    XElement firmMetric = new XElement("FirmMetric",
                        new XAttribute("Name", fm.Metric ?? ""),
                        new XAttribute("Type", fm.Type ?? ""),
                        new XAttribute("OKUpper", fm.OKUpper.GetValueOrDefault()),
                        new XAttribute("IssueLower", fm.IssueLower.GetValueOrDefault()),
                        new XAttribute("SmallModelFactor", fm.SmallModelFactor.GetValueOrDefault()),
                        new XAttribute("LargeModelFactor", fm.LargeModelFactor.GetValueOrDefault())
                        );
                    firmMetrics.Add(firmMetric);
                }


                XElement postActions = new XElement("PostTaskActions");
                server.Add(postActions);
                // Keys are action types and values are counts. lastScheduleId holds the last
                // schedule already counted, and ordering by schedule id keeps its rows together.
                var accActions = new Dictionary<string, int>();
                int lastScheduleId = -1;
                foreach (var pa in db.TaskActionParameters.OrderBy(t => t.TaskScheduleId))
                {
                    //dont double count all the things runkit actions do
                    if (lastScheduleId != pa.TaskScheduleId)
                    {
                        // A non-"Multiple" row counts once per schedule: it sets lastScheduleId,
                        // so the rest of that schedule's rows are skipped.
                        var actionType = pa.ActionType;
                        if (actionType == "Multiple")
                        {
                            // "Multiple" rows never set lastScheduleId, so each one is counted
                            // under the part of its parameter name before the first underscore.
                            // Rows "Export_path", "Export_format" and "Email_to" count Export
                            // twice and Email once; a name without an underscore counts whole.
                            actionType = pa.ParameterName.Split('_').First();
                        }
                        else
                        {
                            lastScheduleId = pa.TaskScheduleId;
                        }

                        if (!accActions.ContainsKey(actionType))
                        {
                            accActions[actionType] = 0;
                        }
                        accActions[actionType]++;
                    }
                }

                foreach (var kv in accActions)
                {
                    XElement pa = new XElement("PostTaskAction",
                        new XAttribute("Name", kv.Key),
                        new XAttribute("Count", kv.Value));
                    postActions.Add(pa);
                }

                XElement errors = new XElement("ErrorTypes");
                server.Add(errors);
                // Only errors completed after the previous call's publish time are grouped by task
                // type, so each report covers a new window.
                foreach (var fk in db.Tasks.Where(t => t.Status == "Error" && t.DateCompleted.HasValue && t.DateCompleted > lastPublishTime).GroupBy(t => t.TypeName))
                {
                    var dict = new Dictionary<int, int>();
                    foreach (var t in fk)
                    {
                        // Tasks with no error number are pooled under -1; one ErrorType element is
                        // written per task type and error number pair.
                        int errorNum = t.ErrorNumber.GetValueOrDefault(-1);
                        if (!dict.ContainsKey(errorNum))
                        {
                            dict[errorNum] = 0;
                        }
                        dict[errorNum]++;
                    }
                    foreach (var kv in dict)
                    {
                        XElement error = new XElement("ErrorType",
                            new XAttribute("TaskType", fk.Key),
                            new XAttribute("ErrorNumber", kv.Key),
                            new XAttribute("ErrorCount", kv.Value)
                            );
                        errors.Add(error);
                    }
                }

                XElement unifiedSync = new XElement("UnifiedSyncs");
                server.Add(unifiedSync);
                var providerCombos = new Dictionary<string, int>();
                // Gathers the two provider parameters of each schedule and counts each ordered
                // pair.
                foreach (var usGroup in db.TaskScheduleParameters
                    .Where(p => p.Name == "ProviderType1" || p.Name == "ProviderType2")
                    .GroupBy(p => p.TaskScheduleId))
                {
                    var provider1 = usGroup.Where(p => p.Name == "ProviderType1").Select(p => p.Value).FirstOrDefault();
                    var provider2 = usGroup.Where(p => p.Name == "ProviderType2").Select(p => p.Value).FirstOrDefault();
                    // A missing provider concatenates as empty, so a schedule with only
                    // ProviderType1 "A" counts under "A-".
                    var combo = provider1 + "-" + provider2;
                    if (!providerCombos.ContainsKey(combo))
                    {
                        providerCombos[combo] = 0;
                    }
                    providerCombos[combo]++;
                }
                foreach (var kv in providerCombos)
                {
                    XElement us = new XElement("UnifiedSync",
                        new XAttribute("ProviderCombo", kv.Key),
                        new XAttribute("Count", kv.Value)
                        );
                    unifiedSync.Add(us);
                }

                XElement integrations = new XElement("Integrations");
                server.Add(integrations);
                var accIntegrations = new Dictionary<string, int>();
                // Schedules with a null or empty trigger type are left out; the others are counted
                // per trigger type.
                foreach (var sch in db.TaskSchedules.Where(s => s.TriggerType != null && s.TriggerType != string.Empty))
                {
                    if (!accIntegrations.ContainsKey(sch.TriggerType))
                    {
                        accIntegrations[sch.TriggerType] = 0;
                    }
                    accIntegrations[sch.TriggerType]++;
                }
                foreach (var kv in accIntegrations)
                {
                    XElement el = new XElement("Integration",
                        new XAttribute("Type", kv.Key),
                        new XAttribute("Count", kv.Value));
                    integrations.Add(el);
                }

                XElement dataUsage = new XElement("DataUsage");
                server.Add(dataUsage);

                var accExternalResourceDataUsage = new Dictionary<string, int>();
                // Counts access keys per resource name; one ExternalDataLink element is written
                // per distinct name.
                foreach(var link in db.ExternalAccessKeys)
                {
                    if (!accExternalResourceDataUsage.ContainsKey(link.ResourceName))
                    {
                        accExternalResourceDataUsage[link.ResourceName] = 0;
                    }
                    accExternalResourceDataUsage[link.ResourceName]++;
                }
                foreach(var kv in accExternalResourceDataUsage)
                {
                    XElement el = new XElement("ExternalDataLink",
                        new XAttribute("Type", kv.Key),
                        new XAttribute("Count", kv.Value));
                    dataUsage.Add(el);
                }

                //get the wim databases from local projects
                var dbs = db.Projects.Select(p => p.ProjectDatabase).ToList();
                try
                {
                    // Builds one placeholder per project database, for example "@db0, @db1" for
                    // two, so the names are sent as parameters rather than as SQL text.
                    var parameterNames = dbs.Select((v, i) => "@db" + i).ToList();
                    string connects = string.Join(", ", parameterNames);
                    using (SqlConnection dbConn = new SqlConnection(_connectionString))
                    {
                        dbConn.Open();
                        // Groups the server's file records by database name and sums the size
                        // expression for the databases listed by the placeholders; each row
                        // becomes a SizeInMB attribute as read.
                        using (SqlCommand dbCheckCmd = new SqlCommand("SELECT db.name, sum((mf.size * 8.094 / 1024)) FROM sys.databases as db inner join sys.master_files as mf on db.database_id = mf.database_id where db.Name in (" + connects + ")", dbConn))
                        {
                            for (int i = 0; i < dbs.Count; i++)
                                dbCheckCmd.Parameters.AddWithValue(parameterNames[i], (object)dbs[i] ?? DBNull.Value);
                            using (SqlDataReader reader = dbCheckCmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // A row that fails to read or convert is skipped while the
                                    // other rows are still added.
                                    try
                                    {
                                        string dbName = reader.GetString(0);
                                        string size = Convert.ToString(reader.GetValue(1));
                                        XElement el = new XElement("ProjectDatabaseSize",
                                        new XAttribute("Name", dbName),
                                       new XAttribute("SizeInMB", size));
                                        dataUsage.Add(el);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
               
                string output = server.ToString();

                string xmlFile = Path.GetTempPath();

                // Each call writes a new file named with the current tick count, so copies pile up
                // in the temp folder.
                File.WriteAllText(Path.Combine(xmlFile, "DalrafenAnalytics" + DateTime.Now.Ticks.ToString() + ".log"), output);

                // The method group converts to the local delegate because PostAnalytics takes the
                // same three strings: app name, schema version and content.
                UploadAnalyticsContent<ApplicationStatusSoapClient> uploadMethod = _client.PostAnalytics;
                // Passes 3, 1000, the upload delegate and its three arguments to RetryManager: app
                // name "Dalrafen", schema version "1.0" and the XML text.
                RetryManager.AttemptCallWithRetry(3, 1000, uploadMethod, "Dalrafen", _xmlVersion.ToString(), output);

                // No branch here returns false; errors in the earlier steps propagate as
                // exceptions.
                return true;
            }
        }
        /// <summary>
        /// Matches the upload signature so the SOAP client's method can be handed to RetryManager
        /// as a delegate.
        /// </summary>
        delegate void UploadAnalyticsContent<T>(string app, string schemaVer, string content);
    }
}
