/*
 * Builds HTML e-mail bodies about project conditions and sends them to project admins,
 * administrators or global coordinators. Most methods share one pattern: look up recipients
 * through UsersDataAccess, return early if there are none, build an HTML table with StringBuilder,
 * collect a token dictionary, and pass it with an EmailType to EmailHelper.SendEmail.
 * SendNotSyncedProject is the exception; it writes a complete message and sends it through
 * EmailUtility.SendMail. When DebugTest is on, each templated send has its recipient list replaced
 * by one fixed override address. The NotifiedUsers instance lives for the life of the object, so
 * repeated build-change calls on the same instance can drop recipients who were notified recently.
 */
using AdministratorConsole.Core.Helpers;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using static Telsavia.Tasks.ProjectAssignments;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Holds the sender address, connection string, template folder and server URL set in the
    /// constructor; every send method reads them, so the constructor must run before any
    /// notification is built.
    /// </summary>
    class Notifications
    {
        /// <summary>
        /// Used as the "fromEmail" token by most templated sends; SendChangeRequestEmail reads its
        /// sender from Settings instead.
        /// </summary>
        private readonly string _fromEmail;
        private readonly string _connectionString;
        /// <summary>
        /// Template folder handed to EmailHelper.SendEmail; SendChangeRequestEmail takes its folder
        /// from Settings instead.
        /// </summary>
        private readonly string _emailTempFolder;
        /// <summary>
        /// Data access for recipient lookups (project admins, administrators, global coordinators),
        /// created from the same connection string.
        /// </summary>
        private UsersDataAccess _uda;
        /// <summary>
        /// Source of ServerBaseURL, which is used for project links, opt-out links and the
        /// "ServerBaseUrl" token.
        /// </summary>
        ServerUrl _serverUrl;
        /// <summary>
        /// True only when the scan manager's debug flag is set and a debugger is attached, so a
        /// normal service run never takes the debug branches.
        /// </summary>
        public bool DebugTest { get { return ProjectScanManager.DebugTest && System.Diagnostics.Debugger.IsAttached; } }
        /// <summary>
        /// Per-instance record queried by SendBuildChangeNotifications to skip users who were
        /// already told about a file within the last two hours.
        /// </summary>
        NotifiedUsers _notifiedUsers = new NotifiedUsers();
        /// <summary>
        /// Replaces the joined recipient list in every templated send while DebugTest is true.
        /// </summary>
        readonly string _overrideEmail = "tester@mail.example";

        /// <summary>
        /// Stores the inputs and builds the data-access and server-URL helpers. DebugTest is
        /// evaluated here, so a debugger attached after construction does not change the template
        /// folder.
        /// </summary>
        internal Notifications(string connStr, Settings settings, string fromEmail, string emailTemplateFolder )
        {
            _fromEmail = fromEmail;

            _connectionString = connStr;
            _emailTempFolder = emailTemplateFolder;
            // In debug runs the given template folder is overridden with a fixed local path.
            if (DebugTest)
            {
                _emailTempFolder = @"C:\TFS\CentralAdministratorConsole\AdministratorConsole\AdministratorConsole\EmailTemplates";
            }

            _uda = new UsersDataAccess(connStr);
            _serverUrl = new ServerUrl(settings);
        }

        /// <summary>
        /// Assembly version string, read once per process and sent as the "DalrafenVersion" token.
        /// </summary>
        private static readonly string _DalrafenVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Logger named after this class.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sends one e-mail to the project's admins listing models whose support files are large,
        /// with sizes in decimal megabytes and the threshold that triggered the alert. Any
        /// exception is caught and logged rather than thrown to the caller.
        /// </summary>
        internal bool SendLargeSupportNotifications(Project p, IList<RevitFile> problemFiles, long triggerValue)
        {
            try
            {
                // A null project is rejected here, before p.Name is read for logging.
                if (p == null)
                {
                    _log.Warn("Was provided a null project for LargeSupportFileNotifications...");
                    return false;
                }

                // Inactive projects are skipped without sending.
                if(!p.Active)
                {
                    _log.Debug("Was provided an inactive LargeSupportFileNotifications...");
                    return false;
                }

                _log.Info("Sending out large support notifications to coordinators on project: " + p.Name);

                // Recipients are the project's admins; an empty list ends the method before any
                // HTML is built.
                var users = _uda.GetProjectAdmins(p);

                if (users.Count == 0)
                {
                    _log.Info("No users to notify on project " + p.Name + " about large support files...");
                    return true;
                }


                // One row per problem file with the relative path and both sizes formatted to two
                // decimals.
                var sbTable = new StringBuilder();
                sbTable.AppendLine("<table id=\"LargeSupportNotification\" cellspacing=\"0\" cellpadding=\"0\">");
                sbTable.AppendLine("<thead><tr><th>Model</th><th>Model Size (mb)</th><th>Support Size (mb)</th></tr></thead>");
                sbTable.AppendLine("<tbody>");
                foreach (var rf in problemFiles)
                {
                    // Divides by 1,000,000, not 1,048,576: a 2,500,000-byte model shows as 2.50.
                    double modelSizeMb = rf.ModelFileSize / (1000.0*1000);
                    double supposrtSizeMb = rf.SupportFileSize / (1000.0 * 1000);

                    sbTable.AppendFormat("<tr><td>{0}</td><td>{1:F2}</td><td>{2:F2}</td></tr>", rf.RelativePath, modelSizeMb, supposrtSizeMb);
                }
                sbTable.AppendLine("</tbody></table>");

                // Converted the same way as the table, so a trigger of 50,000,000 bytes appears as
                // "50.00".
                double triggerMb = triggerValue / (1000.0 * 1000);

                var tokens = new Dictionary<string, string>
                {
                    { "ModelCount", problemFiles.Count.ToString() },
                    { "Project", p.GetProjectUrl(_serverUrl.ServerBaseURL) },
                    { "ServerName", System.Environment.MachineName },
                };

                // Location is the working folder for file-based projects, or "Revit Server" plus
                // the server version when no working folder is set.
                if(string.IsNullOrEmpty(p.WorkingFolder))
                {
                    tokens.Add("Location", "Revit Server " + p.RevitServerVersion);
                }
                else
                {
                    tokens.Add("Location", p.WorkingFolder);
                }
                if(_serverUrl != null)
                {
                    tokens.Add("ServerBaseUrl", _serverUrl.ServerBaseURL);
                }

                tokens.Add("TriggerValue", triggerMb.ToString("F2"));
                tokens.Add("ModelTable", sbTable.ToString());
                tokens.Add("DalrafenVersion", _DalrafenVersion);
                tokens.Add("fromEmail", _fromEmail);
                // Recipients are joined with commas into one "toEmail" token, so a single message
                // goes to all admins.
                tokens.Add("toEmail", string.Join(",", users.Select(c => c.Email)));
                // The indexer overwrites the existing "toEmail" key; Add would throw because the
                // key is already present.
                if(DebugTest)
                {
                    tokens["toEmail"] = _overrideEmail;
                }
                // Opt-out footer linking to the CentralAdministrator EmailOptOut page under the
                // server base URL.
                tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
                // A false result from SendEmail is only logged, not thrown.
                if (!EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.LargeSupportFileNotification, tokens))
                {
                    _log.Info("Failed to send large support file notification email!");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failed to send out Revit large support file notifications to coordinators on project: " + p.Name, ex);
            }
            return false;
        }

        /// <summary>
        /// Sends one e-mail to all administrators and global coordinators listing auto-deactivated
        /// projects with their last-modified time, and returns the SendEmail result (true when
        /// there is no one to notify).
        /// </summary>
        internal bool SendAutoDeactivatedProjects(Dictionary<Project, DateTime> projects, int numDays)
        {
            // Recipients are not tied to one project, so the global admin and coordinator list is
            // used.
            IList<RevitUser> users = _uda.GetAdminsAndGlobalCoords();

            if (users.Count == 0)
            {
                _log.Info("No users to notify on project auto-deactivate...");
                return true;
            }


            var sbTable = new StringBuilder();
            sbTable.AppendLine("<table id=\"AutodeactivateNotification\" cellspacing=\"0\" cellpadding=\"0\">");
            sbTable.AppendLine("<thead><tr><th>Project</th><th>Last Modified</th></tr></thead>");
            sbTable.AppendLine("<tbody>");
            // Each dictionary entry becomes a row; the DateTime is formatted with its default
            // ToString for the current culture.
            foreach (KeyValuePair <Project, DateTime> entry in projects)
            {
                sbTable.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", entry.Key.Name, entry.Value));
            }
            sbTable.AppendLine("</tbody></table>");

            //get the tokens and send the email...

            var tokens = new Dictionary<string, string>
            {
                {"NumberOfDaysRule", numDays.ToString()},
                {"ProjectCount", projects.Count.ToString()},
                { "ProjectTable", sbTable.ToString() },
                { "DalrafenVersion", _DalrafenVersion },
                { "fromEmail", _fromEmail },
                { "toEmail", String.Join(",", users.Select(c => c.Email)) }
            };

            // In debug runs all mail goes to the override address only.
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }
            tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
            bool success = EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.AutoDeactivatedProjects, tokens);

            if (!success)
                _log.Info("Failed to send auto-deactivated projects notification email!");
            return success;
        }

        /// <summary>
        /// For each project, sends a plain HTML alert to its admins saying the host server has not
        /// scanned it for a long time. The message is built by hand and sent through
        /// EmailUtility.SendMail, not through a template.
        /// </summary>
        internal bool SendNotSyncedProject(List<Project> projects, Settings settings)
        {
            if (projects == null)
            {
                _log.Warn("Was provided a null list for unsynched project notifications...");
                return false;
            }
            if (settings == null)
            {
                _log.Warn("Was provided a null settings information for unsynched project notifications...");
                return false;
            }

            // Each project gets its own try block, so a failure on one project is logged and the
            // loop moves on to the next.
            foreach (var p in projects)
            {
                // Projects with no admins are skipped with continue, not return, so the rest of
                // the list is still processed.
                try
                {
                    var users = _uda.GetProjectAdmins(p);

                    if (users.Count == 0)
                    {
                        _log.Info("No users to notify on project " + p.Name + " about not synching in a long time...");
                        continue;
                    }

                    var sb = new StringBuilder();

                    sb.AppendLine("<H2>Stale Project</H2>");
                    // Links the machine name to the task-servers page using ScheduleManager's base
                    // URL rather than _serverUrl.
                    sb.AppendLine("<p>The following project has not been scanned by the Dalrafen Host Server <a href='" + ScheduleManager.Instance.BaseUrl + "/CentralAdministrator/Task/TaskServers'>" + Environment.MachineName + "</a> for longer than the configured time.</p>");

                    sb.AppendLine("<TABLE border='1'>");
                    sb.AppendLine("<TR><TH>Project</TH><TH>Last Scan</TH><TH>How Long?</TH></TR>");

                    // Elapsed time since the last scan, using local time on both sides.
                    TimeSpan ts = DateTime.Now - p.LastScanDate;
                    // Under one day the duration shows as hours with one decimal; for example, 20
                    // hours shows as "20.0 hours". Exactly one day is not greater than 1, so it
                    // shows as "24.0 hours".
                    string sDuration = ts.TotalHours.ToString("F1") + " hours";
                    // Over one day it switches to whole days and hours with simple plurals; for
                    // example, 30 hours gives TotalDays 1.25, which shows as "1 day, 6 hours".
                    if (ts.TotalDays > 1) sDuration = string.Format("{0} day{1}, {2} hour{3}", ts.Days, ts.Days > 1 ? "s" : "", ts.Hours, ts.Hours != 1 ? "s" : "");

                    sb.AppendLine("<TR><TD>" + p.GetProjectUrl(_serverUrl.ServerBaseURL) + "</TD>" + "<TD>" + p.LastScanDate + "</TD>" + "<TD>" + sDuration + "</TD></TR>");
                    sb.AppendLine("</TABLE>");

                    // Adds a note naming the remote machine when the project is monitored
                    // remotely.
                    if (p.RemoteMonitored)
                    {
                        sb.AppendLine("<p><i>NOTE: This project is monitored REMOTELY by a Dalrafen Remote Monitoring Service on the machine " + p.RemoteMachine + ".</i></p>");
                    }

                    sb.AppendLine("<i>This alert will automatically stop sending in 48 hours.</i></p>");

                    // The footer uses getVersion, which can append a date derived from the build
                    // number.
                    sb.AppendLine("<p><i>Dalrafen Monitoring Service v" + getVersion() + "</i></p>");
                    sb.AppendLine("<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");

                    string message = sb.ToString();

                    // The sender comes from the "Smtp From Email" setting with a fallback address;
                    // the subject carries the project name; the two flags are passed straight to
                    // SendMail.
                    EmailUtility.SendMail(settings.Get("Smtp From Email", "notifications@mail.example"), string.Join(",", users.Select(x => x.Email)), "Alert: Stale Project " + p.Name, message, true, false);
                }
                catch (Exception ex)
                {
                    _log.Error("Failed to send out Revit build change notifications to coordinators on project: " + p.Name, ex);
                }
            }

            return true;
        }
        /// <summary>
        /// Returns the assembly version, with a date appended when the build number is large enough
        /// to be a day count.
        /// </summary>
        private string getVersion()
        {
            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string sVer = ver.ToString();

            // A build number above 1000 is read as days after the fixed base date; for example,
            // build 1500 appends the date 1500 days later, in short-date format. Builds of 1000 or
            // less return the plain version.
            if (ver.Build > 1000)
            {
                DateTime dt = new DateTime(2000, 1, 1).AddDays(ver.Build);
                sVer = sVer + " [" + dt.ToShortDateString() + "]";
            }

            return sVer;
        }

        /// <summary>
        /// HTML-encodes any value's ToString so user-entered text cannot inject markup into the
        /// e-mail; null is passed to the encoder as null.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(value == null ? null : value.ToString());
        }

        /// <summary>
        /// Sends the project's admins a table of models whose Revit build changed, each with a
        /// nested table of recent changes. Recipients already told about every listed file within
        /// two hours are removed first. Exceptions are caught and logged.
        /// </summary>
        internal bool SendBuildChangeNotifications(Project p, IList<BuildChangeNotification> notifications)
        {
            try
            {
                // Null check comes before any use of p, including the log message in the catch
                // block.
                if(p == null)
                {
                    _log.Warn("Was provided a null project for BuildChangeNotifications...");
                    return false;
                }

                _log.Info("Sending out Revit build change notifications to coordinators on project: " + p.Name);

                // The returned list is filtered in place below; once every user has been removed,
                // no e-mail is sent.
                var users = _uda.GetProjectAdmins(p);

                if (users.Count == 0)
                {
                    _log.Info("No users to notify on project " + p.Name + " about build changes...");
                    return true;
                }


                var sbTable = new StringBuilder();
                sbTable.AppendLine("<table id=\"RevitBuildChangeNotification\" cellspacing=\"0\" cellpadding=\"0\">");
                sbTable.AppendLine("<thead><tr><th>Model</th><th>Old Build</th><th>New Build</th><th>Recent Change(s)</th></tr></thead>");
                sbTable.AppendLine("<tbody>");

                // Counts, per lowercased e-mail, how many of the notified files that user already
                // heard about recently.
                var toNotifyCountMap = new Dictionary<string, int>();

                // For each file, each user is checked against NotifiedUsers, and then the file's
                // row is added to the table.
                foreach (var n in notifications)
                {
                    // Iterates backwards so RemoveAt does not shift users that have not been
                    // visited yet.
                    for(int i = users.Count - 1; i >= 0; i--)
                    {
                        // E-mail and filename are lowercased so case differences do not make a
                        // recent notice look new; the window is 2 hours.
                        if(_notifiedUsers.HasBeenNotifiedInLastHours(users[i].Email.ToLower(), n.Filename.ToLower(), 2))
                        {
                            int count = 0;
                            toNotifyCountMap.TryGetValue(users[i].Email.ToLower(), out count);
                            toNotifyCountMap[users[i].Email.ToLower()] = count + 1;

                            // A user is dropped only after being recently notified about every
                            // file in this batch. For example, with 3 files, a user matched on all
                            // 3 reaches a count of 3 and is removed; a user matched on only 2
                            // stays.
                            if(count + 1 >= notifications.Count)
                            {
                                users.RemoveAt(i);
                            }
                        }
                    }

                    var sbuilder = new StringBuilder();
                    sbuilder.AppendLine("<table id=\"RecentChangesTable\" cellspacing=\"0\" cellpadding=\"0\">");
                    // When the first recent change has a positive version number, the nested table
                    // shows Version, Date and User; otherwise it shows only Date and a user marked
                    // non-definite. User names are HTML-encoded.
                    if (n.RecentChanges != null && n.RecentChanges.First().VersionNumber > 0)
                    {
                        sbuilder.AppendLine("<thead><tr><th>Version</th><th>Date</th><th>User</th></tr></thead>");
                        foreach (var h in n.RecentChanges)
                        {
                            sbuilder.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", h.VersionNumber, h.Date, HtmlText(h.UserName));
                        }
                    }
                    else if(n.RecentChanges != null)
                    {
                        sbuilder.AppendLine("<thead><tr><th>Date</th><th>User(non-definite)</th></tr></thead>");
                        foreach (var h in n.RecentChanges)
                        {
                            sbuilder.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", h.Date, HtmlText(h.UserName));
                        }
                    }
                    sbuilder.AppendLine("</table>");

                    // Filename and build values are inserted as they are; the nested
                    // recent-changes table fills the fourth cell.
                    sbTable.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", n.Filename, n.OldBuild, n.NewBuild, sbuilder.ToString());
                }
                // Checked after the loop because all removals happen inside it; when nobody is
                // left, the method returns true without sending.
                if(users.Count == 0)
                {
                    return true;
                }

                sbTable.AppendLine("</tbody></table>");

                // ChangeCount counts every notification passed in, even when some recipients were
                // filtered out.
                var tokens = new Dictionary<string, string>
                {
                    { "ChangeCount", notifications.Count.ToString() },
                    { "Project", p.GetProjectUrl(_serverUrl.ServerBaseURL) },
                    { "ServerName", System.Environment.MachineName },
                };

                if(string.IsNullOrEmpty(p.WorkingFolder))
                {
                    tokens.Add("Location", "Revit Server " + p.RevitServerVersion);
                }
                else
                {
                    tokens.Add("Location", p.WorkingFolder);
                }
                if(_serverUrl != null)
                {
                    tokens.Add("ServerBaseUrl", _serverUrl.ServerBaseURL);
                }
                tokens.Add("ChangeTable", sbTable.ToString());
                tokens.Add("DalrafenVersion", _DalrafenVersion);
                tokens.Add("fromEmail", _fromEmail);
                tokens.Add("toEmail", string.Join(",", users.Select(c => c.Email)));
                if (DebugTest)
                {
                    tokens["toEmail"] = _overrideEmail;
                }
                tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
                if (!EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.BuildChangeNotification, tokens))
                {
                    _log.Info("Failed to send build change notification email!");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failed to send out Revit build change notifications to coordinators on project: " + p.Name, ex);
            }
            return false;
        }

        /// <summary>
        /// Sends the project's admins a table of newly added user or group assignments, resolving
        /// names from the preloaded dictionaries. The context parameter is not read.
        /// </summary>
        internal void SendProjectAssignmentNotification(int projectId, IList<Assignment> assignments, Dictionary<int, Project> allProjects, Dictionary<int, RevitUser> allUsers, Dictionary<int, UserGroup> allGroups, TaskDataClassesDataContext context)
        {
            // The project, groups and users are read from the dictionaries with the indexer, so
            // each id must be present as a key.
            var users = _uda.GetProjectAdmins(allProjects[projectId]);

            if (users.Count == 0)
            {
                _log.Info("No users to notify on project " + allProjects[projectId].Name + " about added user/group assignments.");
                return;
            }
            var tokens = new Dictionary<string, string>
                {
                    { "DalrafenVersion", _DalrafenVersion },
                    { "fromEmail", _fromEmail },
                    { "toEmail", string.Join(",", users.Select(c => c.Email)) },
                    { "ProjectName", allProjects[projectId].Name },
                    { "AssignmentsCount", assignments.Count.ToString() }
                };
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }
            if (_serverUrl != null)
            {
                tokens.Add("ServerBaseUrl", _serverUrl.ServerBaseURL);
            }

            tokens.Add("ProjectExternalId", allProjects[projectId].ExternalId);

            var sb = new StringBuilder();
            sb.AppendLine("<Table border='1' style='border-collapse:collapse;'><tr><th>Type</th><th>Name</th><th>Role</th></tr>");
            // One row per assignment: type, resolved name and role.
            foreach (var a in assignments)
            {
                string name = "";
                // Group ids resolve against allGroups and user ids against allUsers (first and
                // last name); any other type leaves the name empty.
                if (a.Type == ProjectAssignments.Assignment.AssignmentType.Group)
                    name = allGroups[a.Id].Name;
                if (a.Type == ProjectAssignments.Assignment.AssignmentType.User)
                    name = allUsers[a.Id].Firstname + " " + allUsers[a.Id].Lastname;
                sb.AppendLine("<tr><td>" + a.Type.ToString() + "</td><td>" + name + "</td><td>" + a.Role.ToString() +  "</td></tr>");
            }
            sb.AppendLine("</table>");
            // The opt-out footer is appended inside the AssignmentsTable token here, not added as
            // a separate UNSUBSCRIBE token.
            sb.AppendLine("<br/><p><I>Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
            tokens.Add("AssignmentsTable", sb.ToString());
            bool success = EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.ProjectAssignmentNotification, tokens);
            if (!success)
                _log.Info("Failed to send dormant project notification email!");
            // Logs the final recipient string, which is the override address in debug runs,
            // together with the send result.
            _log.Info("Sent Project Assignment Notifications for project " + allProjects[projectId].Name + " to " + tokens["toEmail"] + ": Success: " + success);
        }

        /// <summary>
        /// Warns one project's admins that the project looks dormant, with its last-modified date,
        /// the count of recent tasks and a table of its timed scheduled tasks.
        /// </summary>
        internal void SendDormantNotification(DormantProjectInfo dpInfo)
        {
            var users = _uda.GetProjectAdmins(dpInfo.p);

            if (users.Count == 0)
            {
                _log.Info("No users to notify on project " + dpInfo.p.Name + " about dormant projects...");
                return;
            }
            var tokens = new Dictionary<string, string>
                {
                    { "DalrafenVersion", _DalrafenVersion },
                    { "fromEmail", _fromEmail },
                    { "toEmail", string.Join(",", users.Select(c => c.Email)) },
                    { "ProjectName", dpInfo.p.GetProjectUrl(_serverUrl.ServerBaseURL) },
                    { "LastModified", dpInfo.lastModified.ToShortDateString() },
                    { "RecentDate", dpInfo.recently.ToShortDateString() },
                    { "RecentTaskCount", dpInfo.count.ToString() }
                };
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }
            var sb = new StringBuilder();
            // Data access is created per call from the stored connection string.
            var sDA = new ScheduledTasksDataAccess(_connectionString);
            // Only tasks of type "TIMED" are listed here, including those that run only on change.
            var scheduledTasks = sDA.GetAllInProject(dpInfo.p.Id, "TIMED");
            tokens.Add("ScheduledTaskCount", scheduledTasks.Count.ToString());
            sb.AppendLine("<Table id=\"ScheduledTasksTable\" cellspacing=\"0\" cellpadding=\"0\" border='1'><tr><th>Task Type</th><th>Task Name</th><th>Target</th><th>OnlyOnChange?</th></tr>");
            foreach (var scheduledTask in scheduledTasks)
            {
                sb.AppendLine("<tr><td>" + scheduledTask.TaskType + "</td><td>" + scheduledTask.Name + "</td><td>" + scheduledTask.Target + "</td><td>" + scheduledTask.OnlyOnChange.ToString() + "</td></tr>");
            }
            sb.AppendLine("</table>");
            tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
            tokens.Add("ScheduledTaskTable", sb.ToString());
            bool success = EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.DormantProjectWarning, tokens);
            if (!success)
                _log.Info("Failed to send dormant project notification email!");
        }

        /// <summary>
        /// Sends administrators a single summary of all dormant projects, listing for each one the
        /// timed tasks that do not run only on change.
        /// </summary>
        internal void SendDormantNotification(List<DormantProjectInfo> dpInfo, int DaysToCheck)
        {
            // Recipients are all administrator users, not project admins.
            var admins = _uda.GetAdministratorUsers();
            if (admins.Count == 0)
            {
                _log.Info("No administrator users to notify about dormant projects...");
                return;
            }
            var sb = new StringBuilder();
            sb.AppendLine("<table id=\"DormantProjects\" cellspacing=\"0\" cellpadding=\"0\">");
            sb.AppendLine("<thead><tr><th>Project Name</th><th>Last Modified</th><th># of Recent Tasks</th><th>Scheduled Tasks</th></thead>");
            sb.AppendLine("<tbody>");
            // One data-access object is reused for every project in the loop.
            var sDA = new ScheduledTasksDataAccess(_connectionString);
            foreach (var d in dpInfo)
            {
                // OnlyOnChange tasks are excluded here, unlike the single-project overload.
                var scheduledTasks = sDA.GetAllInProject(d.p.Id, "TIMED").Where(x=>!x.OnlyOnChange).ToList();
                string sShed = "";
                foreach (var scheduledTask in scheduledTasks)
                {
                    // Each task becomes "Type-Name", or "Type-Name-Target" when a target is set.
                    string szTarget = string.IsNullOrEmpty(scheduledTask.Target) ? $"{scheduledTask.TaskType}-{scheduledTask.Name}" : $"{scheduledTask.TaskType}-{scheduledTask.Name}-{scheduledTask.Target}";
                    // After the first entry, a leading comma is added, so two tasks join as
                    // "TypeA-NameA,TypeB-NameB-Target".
                    if (sShed != "") szTarget = string.IsNullOrEmpty(scheduledTask.Target) ? $",{scheduledTask.TaskType}-{scheduledTask.Name}" : $",{scheduledTask.TaskType}-{scheduledTask.Name}-{scheduledTask.Target}";
                    sShed += szTarget;
                }
                sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", d.p.GetProjectUrl(_serverUrl.ServerBaseURL), d.lastModified.ToShortDateString(), d.count.ToString(), sShed);
            }
            sb.AppendLine("</tbody></table>");
            DateTime date = dpInfo.Select(d => d.lastModified).Max();
            var tokens = new Dictionary<string, string>
                {
                    { "DalrafenVersion", _DalrafenVersion },
                    { "fromEmail", _fromEmail },
                    { "toEmail", string.Join(",", admins.Select(c => c.Email)) },
                    { "ProjectCount", dpInfo.Count.ToString() },
                    { "DaysToCheck", DaysToCheck.ToString() }
                };
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }
            tokens.Add("DORMANTPROJECTTABLE", sb.ToString());
            tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
            // Adds a link to the server settings page where the dormant-day threshold is
            // configured.
            tokens.Add("SETTINGS", "<br/><p><I> To change the number of days without modifications that qualify as a dormant project, change the settings <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Server/Settings'>here</a>.</I></p>");
            bool success = EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.MultipleDormantProjectsWarning, tokens);
            if (!success)
                _log.Info("Failed to send dormant project notification email!");
        }

        /// <summary>
        /// Sends a project's admins a table of tasks that keep failing, each linked to its edit
        /// page, along with the action that was taken.
        /// </summary>
        internal void SendRecentErrorsNotification(List<RecentlyErroringTask> recentIssues, Project p, string actionTaken)
        {
            var admins = _uda.GetProjectAdmins(p);
            if (admins.Count == 0)
            {
                _log.Info("No project admin users to notify about recently erroring tasks on project " + p.Name);
                return;
            }
            var sb = new StringBuilder();
            sb.AppendLine("<table id=\"RecentlyErrored\" cellspacing=\"1\" cellpadding=\"1\" style='border: 1px;border-collapse:collapse'>");
            sb.AppendLine("<thead><tr><th>Task Name</th><th>Problem Targets</th></thead>");
            sb.AppendLine("<tbody>");

            foreach (var t in recentIssues)
            {
                // "(ALL)" is shown when the failed count is not below the target count.
                string sProblemedTargets = "(ALL)";
                // Otherwise it lists each failed target; for example, 2 failures out of 5 targets
                // produce "2 out of 5 are problematic:" followed by a two-item list.
                if (t.FailedTargetCount < t.TargetCount)
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.Append($"{t.FailedTargetCount} out of {t.TargetCount} are problematic:<br/><ul>");
                    foreach (var tt in t.FailedTargets)
                    {
                        sb2.AppendLine("<li>" + tt + "</li>");
                    }
                    sb2.Append("</ul>");
                    sProblemedTargets = sb2.ToString();
                }
                // A trailing slash is trimmed from the base URL before the path is appended, to
                // avoid a double slash.
                string szEditUrl = "<a href='" + _serverUrl.ServerBaseURL.TrimEnd('/') + "/CentralAdministrator/ProjectTasks/EditTask/" + t.DefinitionId + "'>" + t.DefinitionName +  "</a>";

                sb.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", szEditUrl, sProblemedTargets);
            }

            sb.AppendLine("</tbody></table>");

            
            var tokens = new Dictionary<string, string>
                {
                    { "DalrafenVersion", _DalrafenVersion },
                    { "fromEmail", _fromEmail },
                    { "toEmail", string.Join(",", admins.Select(c => c.Email)) },
                    { "projectName", p.Name },
                    { "Project", p.GetProjectUrl(_serverUrl.ServerBaseURL) },
                    { "ProjectOrBuilding", "Project" },
                    { "Action", actionTaken }
                };
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }
            tokens.Add("TASKPROBLEMTABLE", sb.ToString());
            tokens.Add("TASKCOUNT", recentIssues.Count.ToString());
            tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
            tokens.Add("SETTINGS", "<br/><p><I> To change the number of days without modifications that qualify as a dormant project, change the settings <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Server/Settings'>here</a>.</I></p>");
            bool success = EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.RepeatedlyErroringTasks, tokens);
            if (!success)
                _log.Info("Failed to send RecentlyErroredTasks project notification email!");
        }



        /// <summary>
        /// Tells administrators and global coordinators that a BIM 360 project was created
        /// automatically, with links to its home and edit pages.
        /// </summary>
        internal void SendAutoCreatedBIM360(Project p)
        {
            // Uses the same global recipient list as the auto-deactivation notice.
            var admins = _uda.GetAdminsAndGlobalCoords();
            if (admins.Count == 0)
            {
                _log.Info("No project admin users to notify about recently created project " + p.Name);
                return;
            }
            var tokens = new Dictionary<string, string>
                {
                    { "DalrafenVersion", _DalrafenVersion },
                    { "fromEmail", _fromEmail },
                    { "toEmail", string.Join(",", admins.Select(c => c.Email)) },
                    { "projectName", p.Name },
                    { "ProjectHomeUrl", p.GetProjectUrl(_serverUrl.ServerBaseURL) },
                    { "ProjectOrBuilding", "Project" },
                    { "ProjectEditUrl", p.GetProjectEditUrl(_serverUrl.ServerBaseURL) }
                };
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }
            tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
            bool success = EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.AutoCreatedBIM360Project, tokens);
            if (!success)
                _log.Info("Failed to send BIM360 Autocreate project notification email!");
        }

        /// <summary>
        /// Sends one summary of model change requests to the given users and returns the SendEmail
        /// result. The sender address and template folder come from Settings, not from the
        /// constructor values.
        /// </summary>
        internal bool SendChangeRequestEmail(List<ModelChangeRequest> list, string serverUrl, List<RevitUser> usersToNotify, IDictionary<int,string> models, Settings settings)
        {
            // Counts change-request groups, not individual changes.
            var requestCount = 0;

            string baseUrl = serverUrl;
            var sb = new StringBuilder();

            sb.AppendLine("<table id=\"ChangeRequestsSummary\" cellspacing=\"0\" cellpadding=\"0\">");
            sb.AppendLine("<th>Changes</th><th>Requested Date</th><th>Comment</th>");

            // Requests that share a GroupId form one entry; the group's first item supplies the
            // requester, date, comment and model.
            foreach (var group in list.GroupBy(c => c.GroupId))
            {
                requestCount += 1;

                var first = group.First();

                string sModelName = null;
                // The model name is shown only when the model reference id is a key in the lookup;
                // otherwise the Model row is left out.
                if (models.ContainsKey(first.ModelRefId))
                {
                    sModelName = models[first.ModelRefId];
                }

                // "Rooms" is shortened to "Room" in the table name, and only the part after the
                // last ':' of UniqueId is shown as the Id. The date is formatted like "Mar 05,
                // 2021" (format MMM dd, yyyy).
                sb.AppendLine("<tr><td class=\"ChangeRequestsSummaryRow\">Requested By: " + HtmlText(first.RevitUser.Firstname) + " " + HtmlText(first.RevitUser.Lastname) + "<br/>Changes to: " + HtmlText(first.TableName.Replace("Rooms","Room")) + " " + HtmlText(first.ElementName) + " (Id: " + HtmlText(first.UniqueId.Split(':').Last()) + ")</td><td class=\"ChangeRequestsSummaryRow\">" +
                            first.RequestDate.ToString("MMM dd, yyyy") + "</td><td class=\"ChangeRequestsSummaryRow\">" + HtmlText(first.Comment) + "</td></tr>");

                if (sModelName != null)
                {
                    sb.AppendLine("<tr><td class=\"ChangeRequestsSummaryRow\" colspan='3'>Model: " + HtmlText(sModelName) + "</td></tr>");
                }

                // Change types are compared after trimming and lowercasing; "general" requests get
                // no detail table, so their parameter changes are not listed.
                if (first.ChangeType.Trim().ToLower() != "general")
                {
                    sb.AppendLine("<tr><td colspan=\"3\" class=\"ChangeRequestsDetailRow\"><table id=\"ChangeRequestsDetails\" cellspacing=\"0\" cellpadding=\"0\"><" +
                                  "td class=\"DetailHeader\">Id</td>" +
                                  "<td class=\"DetailHeader\">Change</td>" +
                                  "<td class=\"DetailHeader\">From</td>" +
                                  "<td class=\"DetailHeader\">To</td>");
                }

                // Each non-general change adds a row linking to its TypeViewChangeRequest page,
                // with the parameter and its from and to values encoded.
                foreach (var change in group)
                {
                    if (change.ChangeType.Trim().ToLower() != "general")
                    {
                        sb.AppendLine("</tr><td><a href=\"" + baseUrl.TrimEnd('/') + "/CentralAdministrator/DataSheet/TypeViewChangeRequest/" + change.Id + "\" target=\"_blank\">" + change.Id + "</a></td><td>" + HtmlText(change.ParameterName) + "</td>" +
                                      "<td>" + HtmlText(change.FromValue) + "</td>" +
                                      "<td>" + HtmlText(change.ToValue) + "</td></tr>");
                    }
                }

                // Closes the nested detail table opened above, under the same condition.
                if (first.ChangeType.Trim().ToLower() != "general")
                {
                    sb.AppendLine("</table></td></tr>");
                }
            }
            sb.AppendLine("</table>");

            // The project name is taken from the first item in the list.
            var tokens = new Dictionary<string, string>
            {
                { "RequestCount", requestCount.ToString() },
                { "Project", list.First().Project.Name},
                { "ServerName", System.Environment.MachineName},
                { "ChangeTable", sb.ToString()},
                { "DalrafenVersion", _DalrafenVersion },
                { "fromEmail", settings.Get("Smtp From Email", "notifications@mail.example") },
                { "toEmail", string.Join(",", usersToNotify.Select(c => c.Email))}
            };
            if (DebugTest)
            {
                tokens["toEmail"] = _overrideEmail;
            }

            // When the "Email Template Folder" setting is absent, a default web-root path is used.
            return EmailHelper.SendEmail(_connectionString, settings.Get("Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"), EmailType.NewChangeRequests, tokens);
        }


        /// <summary>
        /// Sends a project's admins a table of model-history entries recorded as changes made
        /// without proper permissions. Exceptions are caught and logged.
        /// </summary>
        internal bool SendUsersViolatingAccessEmail(Project p, IList<Dalrafen.IProjectMonitor.ModelFileHistory> usersViolatingAccess)
        {
            try
            {
                _log.Info("Sending out projects without permissions for project: " + p.Name);

                var users = _uda.GetProjectAdmins(p);

                if (users.Count == 0)
                {
                    _log.Info("No users to notify on project " + p.Name + " about models accessed wihtout proper permissions...");
                    return true;
                }


                var sbTable = new StringBuilder();
                sbTable.AppendLine("<table id=\"ChangedModelsWithoutPermission\" cellspacing=\"0\" cellpadding=\"0\">");
                sbTable.AppendLine("<thead><tr><th>Date</th><th>Model</th><th>Revit User</th><th>Dalrafen User</th><th>Version</th><th>Comment</th></tr></thead>");
                sbTable.AppendLine("<tbody>");
                foreach (var h in usersViolatingAccess)
                {
                    // The date is converted to local time; file, user names and comment are
                    // HTML-encoded.
                    sbTable.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td></tr>", h.Date.ToLocalTime(), HtmlText(h.File), HtmlText(h.User), HtmlText(h.FullUserName), h.VersionNumber, HtmlText(h.Comment));
                }
                sbTable.AppendLine("</tbody></table>");

                // ModelCount counts distinct files, so three entries for one model count as 1,
                // while the table still shows all three rows.
                var uniqueModels = usersViolatingAccess.GroupBy(x => x.File).ToList();

                var tokens = new Dictionary<string, string>
                {
                    { "ModelCount", uniqueModels.Count.ToString() },
                    { "Project", p.GetProjectUrl(_serverUrl.ServerBaseURL) },
                    { "ServerName", System.Environment.MachineName },
                };

                if (_serverUrl != null)
                {
                    tokens.Add("ServerBaseUrl", _serverUrl.ServerBaseURL);
                }
                tokens.Add("ModelTable", sbTable.ToString());
                tokens.Add("DalrafenVersion", _DalrafenVersion);
                tokens.Add("fromEmail", _fromEmail);
                tokens.Add("toEmail", string.Join(",", users.Select(c => c.Email)));
                if (DebugTest)
                {
                    tokens["toEmail"] = _overrideEmail;
                }
                tokens.Add("UNSUBSCRIBE", "<br/><p><I> Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
                
                if (!EmailHelper.SendEmail(_connectionString, _emailTempFolder, EmailType.ProjectChangesWithoutPermission, tokens))
                {
                    _log.Info("Failed to send project changes without permission email!");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failed to send changes without permission notifications to coordinators on project: " + p.Name, ex);
            }
            return false;
        }
    }
}
