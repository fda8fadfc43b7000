/*
 * Builds an XML usage summary of this server from the task database and posts it to the
 * application status service. Initialize stores the connection string, license type and service
 * client, and must run before Summarize. Each Summarize call reads system settings and counts,
 * then adds sections for task servers, active projects, firm metric guidance and post-task action
 * types. It writes the resulting text to a file in the temp folder and uploads it with retries.
 * The static publish time links consecutive calls, so each summary spans the time since the
 * previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dalrafen.SkyScraperApiProxy;
using Telsavia.Tasks.ApplicationStatus;
using System.Reflection;
using System.Threading.Tasks;
using System.IO;
namespace Telsavia.Tasks
{
    static class AnalyticsManager
    {
        /// <summary>
        /// Sent both as the root SchemaVersion attribute and as the schema version argument of the
        /// upload.
        /// </summary>
        private static System.Version _xmlVersion = new Version(1, 0);
        private delegate void UploadAnalyticsContent<T>(string app, string schemaVer, string content);
        /// <summary>
        /// Starts at type initialization, so the first summary's LastPublishTime is the moment the
        /// class was first used.
        /// </summary>
        private static DateTime _lastPublishTime = DateTime.Now;
        public static void Initialize(string connectionString, string licenseType)
        {
            _connectionString = connectionString;
            _licenseType = licenseType;
            _client = ClientFactory.GetAppStatusClient();
        }
        /// <summary>
        /// Returns true once the upload call returns; exceptions from the database, XML parsing,
        /// the file write or the upload are not caught here. The publish time moves forward before
        /// any other work, so a call that fails still shifts the next summary's LastPublishTime.
        /// </summary>
        internal static bool Summarize(RequestCounter bim360RequestCounter)
        {
            XDocument retDoc = new XDocument();

            DateTime tempDate = _lastPublishTime;
            DateTime nowDate = DateTime.Now;
            _lastPublishTime = nowDate;
            // A null counter reports Unknown instead of a list of request errors.
            string requestErrorText = bim360RequestCounter != null ? bim360RequestCounter.GetErrorRequests() : "Unknown";
            using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connectionString))
            {
                // LINQ to SQL timeout in seconds, applied to every query in this summary.
                dc.CommandTimeout = 120;
                // Global Information
                // SystemGuid
                string guid = "";
                // Each setting lookup falls back to an empty string when no row has that name.
                SystemSetting  setting = dc.SystemSettings.FirstOrDefault(s => s.Name == "SystemGuid");
                if (setting != null)
                {
                    guid = setting.Value;
                }
                //Email Address
                string email = "";
                setting = dc.SystemSettings.FirstOrDefault(s => s.Name == "Monthly Summary Email");
                if (setting != null)
                {
                    email = setting.Value;
                }
                //Tech Contacts
                string techContacts = "";
                setting = dc.SystemSettings.FirstOrDefault(s => s.Name == "Technical Contacts");
                if (setting != null)
                {
                    techContacts = setting.Value;
                }
                // Task Specific Creds
                string taskCreds = "";
                setting = dc.SystemSettings.FirstOrDefault(s => s.Name == "Allow Task Creators to Enter Windows Credentials");
                if (setting != null)
                {
                    taskCreds = setting.Value;
                }

                // Firm Type
                string ft = "";
                setting = dc.SystemSettings.FirstOrDefault(s => s.Name == "Firm Type");
                if (setting != null)
                {
                    ft = setting.Value;
                }

                int totalMinutes = 0;
                // Leaves totalMinutes at 0 when the table is empty instead of summing no rows. The
                // minutes become hours below, so 90 minutes gives TotalHours 1.5.
                if(dc.TaskTimeSummaries.Any())
                {
                    totalMinutes = dc.TaskTimeSummaries.Sum(x => x.TotalTaskTime);
                }
                TimeSpan savedTime = new TimeSpan(0, totalMinutes, 0);

                // Authorization becomes an empty element when the UserAccessType setting is
                // missing, because the null-conditional yields null content. RemoteProjects counts
                // only projects whose central server name equals this machine's name, ignoring
                // case. UsersLoggedInThisWeek counts users whose last login falls within the seven
                // days before now.
                retDoc = new XDocument(
                    new XElement("DalrafenServer",
                                  new XAttribute("SchemaVersion", _xmlVersion),
                                  new XElement("Name", System.Environment.MachineName),
                                  new XElement("UniqueId", guid),
                                  new XElement("Emails", email),
                                  new XElement("TechnicalContacts", techContacts),
                                  new XElement("LicenseType", _licenseType),
                                  new XElement("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                                  new XElement("FirmType", ft),
                                  new XElement("NumAccelerators", dc.LocalServers.Count()),
                                  new XElement("NumUsers", dc.RevitUsers.Where(u => u.Disabled == false).Count()),
                                  new XElement("NumGroups", dc.UserGroups.Count()),
                                  new XElement("NumOffices", dc.Offices.Count()),
                                  new XElement("NumTaskServers", dc.TaskProcessors.Count()),
                                  new XElement("AllowTaskSpecificCredentials", taskCreds),
                                  new XElement("Authorization", dc.SystemSettings.FirstOrDefault(s => s.Name == "UserAccessType")?.Value),
                                  new XElement("RemoteProjects", dc.RemoteProjects.Where(p => p.CentralServerName.ToUpper() == Environment.MachineName.ToUpper()).Count()),
                                  new XElement("LastPublishTime", tempDate),
                                  new XElement("CurrentPublishTime", nowDate),
                                  new XElement("TotalHoursSaved", savedTime.TotalHours),
                                  new XElement("BIM360RequestErrors", requestErrorText),
                                  new XElement("UsersLoggedInThisWeek", dc.RevitUsers.Where(u => u.DateLastLoggedIn.HasValue && u.DateLastLoggedIn.Value > DateTime.Now.AddDays(-7)).Count())
                                  )
                    );

                // Task Servers
                XElement taskServers = new XElement("TaskServers");
                retDoc.Root.Add(taskServers);
                foreach (var ts in dc.TaskProcessors)
                {
                    // The server name is sent only as its string hash. A null type, time zone or
                    // version becomes an empty string, and a null office id becomes -1.
                    XElement xEle = new XElement("TaskServer", 
                                                new XAttribute("NameHash", ts.Server.GetHashCode()),
                                                new XAttribute("Type", ts.Name ?? ""),
                                                new XAttribute("SessionProcesses", ts.MaxNumberOfProcesses),
                                                new XAttribute("MultiSession", ts.AllowMultipleWinSessions),
                                                new XAttribute("OfficeId", ts.OfficeId ?? -1),
                                                new XAttribute("TZ", ts.TimeZone ?? ""),
                                                new XAttribute("Version", ts.DalrafenVersion ?? "")
                                                );

                    // Environment holds XML text, and XElement.Parse throws on malformed text,
                    // which ends the summary. Memory size and supported versions are found by
                    // element local name, in any case, at any depth below the root.
                    if(!(string.IsNullOrEmpty(ts.Environment)))
                    {
                        XElement tsEnv = XElement.Parse(ts.Environment);
                        // Supported product versions are added only for task servers whose type
                        // name contains REVIT. A null Name is treated as empty.
                        if((ts.Name ?? "").ToUpper().Contains("REVIT"))
                        {
                            // <VersionsSupported>2016;2017;;</VersionsSupported>
                            XElement versions = tsEnv.Descendants().FirstOrDefault(n => n.Name.LocalName.ToLower() == "versionssupported");
                            if(versions != null)
                            {
                                xEle.SetAttributeValue("RevitVersions", versions.Value);
                            }
                        }
                        XElement memory = tsEnv.Descendants().FirstOrDefault(n => n.Name.LocalName.ToLower() == "memorysize");
                        if (memory != null)
                        {
                            xEle.SetAttributeValue("Memory", memory.Value);
                        }
                    }
                    taskServers.Add(xEle);
                }
                // Projects
                XElement allProjects = new XElement("Projects");
                retDoc.Root.Add(allProjects);
                foreach (var p in dc.Projects.Where(pr => pr.Active))
                {
                    // The example project, matched without regard to case, is left out.
                    if (p.Name.ToUpper() == "EXAMPLE PROJECT") { continue; }
                    TaskTimeSummary prSum =  dc.TaskTimeSummaries.FirstOrDefault(x => x.ProjectId == p.Id);
                    // A project with no time summary row reports 0 hours saved.
                    TimeSpan ptotalTime = prSum != null ? new TimeSpan(0, prSum.TotalTaskTime, 0) : new TimeSpan(0);
                    // The most recently modified model of the project; it supplies the change date
                    // and, for FILE projects, the version.
                    RevitServerModel serverModel = dc.RevitServerModels
                                                    .Where(m => m.ProjectId == p.Id)
                                                    .OrderByDescending(m => m.LastModified)
                                                    .FirstOrDefault();
                    // LastModelChangeDate is DateTime.MinValue when the project has no models, and
                    // dates are converted to UTC. AssignedUsers adds up the counts of three
                    // membership lists, so a user who appears in two of them is counted twice.
                    XElement proj = new XElement("Project",
                                                  new XElement("Id", p.ExternalId),
                                                  new XElement("ProjectType", p.RevitServerVersion),
                                                  new XElement("CreatedDate", p.DateCreated.Value.ToUniversalTime()),
                                                  new XElement("AssignedUsers", p.ProjectRevitUsers.Count() + p.ProjectAdministrators.Count() + p.ReadOnlyUsers.Count()),
                                                  new XElement("TasksDefined", dc.TaskSchedules.Where(t => t.ProjectId == p.Id).Count()),
                                                  new XElement("TasksScheduled", dc.TaskSchedules.Where(t => t.ProjectId == p.Id && t.ScheduleOption == "Timed").Count()),
                                                  new XElement("TasksCompleted", dc.Tasks.Where(t => t.ProjectId == p.Id && t.Status == "Completed").Count()),
                                                  new XElement("TasksErrored", dc.Tasks.Where(t => t.ProjectId == p.Id && t.Status == "Error").Count()),
                                                  new XElement("TotalHoursSaved", ptotalTime.TotalHours),
                                                  new XElement("NumModels", dc.RevitServerModels.Where(m => m.ProjectId == p.Id).Count()),
                                                  new XElement("LastModelChangeDate", serverModel != null ? serverModel.LastModified.ToUniversalTime() : DateTime.MinValue),
                                                  new XElement("NumModelChangeRequests", dc.ModelChangeRequests.Where(m => m.ProjectId == p.Id).Count())
                                                  
                        );
                    // Version precedence: RevitServerVersion is used first, replaced by
                    // ExternalProjectRevitVersion when that is non-empty, and replaced in turn by
                    // the latest model's RevitVersion when RevitServerVersion is FILE and a model
                    // exists.
                    XElement projectVersion = new XElement("ProjectVersion");
                    projectVersion.Value = p.RevitServerVersion;
                    if(!(string.IsNullOrEmpty(p.ExternalProjectRevitVersion)))
                    {
                        projectVersion.Value = p.ExternalProjectRevitVersion;
                    }
                    if(p.RevitServerVersion.ToUpper() == "FILE" && serverModel != null)
                    {
                        projectVersion.Value = serverModel.RevitVersion;
                    }
                    proj.Add(projectVersion);
                    
                    XElement recent = new XElement("RecentTasks");
                    proj.Add(recent);
                    // Completed tasks are grouped by type name, and groups with a null or empty
                    // name are skipped.
                    var taskTypes = dc.Tasks.Where(t => t.ProjectId == p.Id && t.Status == "Completed")
                                            .GroupBy(t => t.TypeName);
                    foreach (var tt in taskTypes)
                    {
                        if (string.IsNullOrEmpty(tt.Key))
                        {
                            continue;
                        }
                        // A missing start or completion date is replaced by the current time. A
                        // start of 10:00 and a completion of 10:45 give 45 minutes, while a
                        // missing completion measures up to now. MaxDuration takes the largest
                        // TimeSpan before converting it to minutes.
                        recent.Add(new XElement("TaskType",
                            new XAttribute("TypeName", tt.Key),
                            new XAttribute("Count", tt.Count()),
                            new XAttribute("AverageDuration", tt.Average(t => ((t.DateCompleted.HasValue ? t.DateCompleted.Value : DateTime.Now) - (t.StartDate.HasValue ? t.StartDate.Value : DateTime.Now)).TotalMinutes)),
                            new XAttribute("MaxDuration", tt.Max(t => (t.DateCompleted.HasValue ? t.DateCompleted.Value : DateTime.Now) - (t.StartDate.HasValue ? t.StartDate.Value : DateTime.Now)).TotalMinutes)
                        )
                        );
                    }
                    allProjects.Add(proj);
                }

                // FirmMetrics
                XElement fms = new XElement("FirmMetrics");
                retDoc.Root.Add(fms);
                foreach (var fm in dc.FirmMetricGuidances)
                {
                    // Null guidance values are sent as empty text or as 0.
                    XElement fmGuide = new XElement("FirmMetric",
                                                    new XAttribute("Name", fm.Metric ?? ""),
                                                    new XAttribute("Type", fm.Type ?? ""),
                                                    new XAttribute("OKUpper",  fm.OKUpper ?? 0),
                                                    new XAttribute("IssueLower", fm.IssueLower ?? 0),
                                                    new XAttribute("SmallModelFactor", fm.SmallModelFactor ?? 0),
                                                    new XAttribute("LargeModelFactor", fm.LargeModelFactor ?? 0)
                                                    );
                    fms.Add(fmGuide);
                }

                // Post Task Action Types
                XElement pta = new XElement("PostTaskActions");
                retDoc.Root.Add(pta);
                // Counts post-task action types, reading rows in schedule order. For a single-type
                // schedule, taskId records the schedule, so its later parameter rows are skipped
                // and it counts once. Multiple rows never set taskId, so each one counts under the
                // text before the first underscore of its parameter name: Email_To and Copy_Path
                // add one each to Email and Copy.
                Dictionary<string, int> actionTypes = new Dictionary<string, int>();
                int taskId = -1;
                foreach(TaskActionParameter p in dc.TaskActionParameters.OrderBy(t => t.TaskScheduleId))
                {
                    if(taskId != p.TaskScheduleId)
                    {
                        string actionType = p.ActionType;
                        if(actionType == "Multiple")
                        {
                            actionType = p.ParameterName.Split('_').First();
                        }
                        else
                        {
                            taskId = p.TaskScheduleId;
                        }
                        if (!actionTypes.ContainsKey(actionType))
                        {
                            actionTypes[actionType] = 0;
                        }
                        actionTypes[actionType]++;
                    }
                }
                foreach(var kvp in actionTypes)
                {
                    XElement pt = new XElement("PostTaskAction",
                                                new XAttribute("Name", kvp.Key),
                                                new XAttribute("Count", kvp.Value)
                                                );
                    pta.Add(pt);
                }


                // The document is written to a temp file, named with the current tick count,
                // before the upload, so the content is on disk even when the upload fails.
                string content = retDoc.ToString();
                // Backup file in case something bad happens
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "DalrafenAnalytics" + DateTime.Now.Ticks.ToString() + ".log"), content);
                // The delegate wraps the client's PostAnalytics so that RetryManager can call it
                // with the application name Dalrafen, the schema version and the content, passing
                // 3 and 1000 as its retry arguments.
                UploadAnalyticsContent<ApplicationStatusSoapClient> analyticsCaller = new UploadAnalyticsContent<ApplicationStatusSoapClient>(_client.PostAnalytics);
                RetryManager.AttemptCallWithRetry(3, 1000, analyticsCaller, "Dalrafen", _xmlVersion.ToString(), content);
                return true;


            }
        }
        /// <summary>
        /// Set by Initialize and read by Summarize.
        /// </summary>
        private static string _connectionString;
        private static string _licenseType;
        private static ApplicationStatusSoapClient _client;
    }
}
