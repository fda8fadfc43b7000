/*
 * Checks stored monitoring data for alert conditions and sends notifications, mostly as HTML
 * email. CheckAlerts compares recent server health diagnostics against HealthAlert thresholds and
 * also flags local servers whose last health package is too old. CheckTaskServerAlerts and
 * CheckTaskServerSystemAlerts look for task processors that stopped checking in: the first emails
 * one report per matching alert, and the second raises host system alerts using thresholds from
 * settings. CheckModelMetricAlerts matches newly recorded performance rows to scheduled metric
 * alerts and emails each project's recipients. Per-server timestamps of the last missing-server
 * email, a bounded in-memory list of central health packages and a metric high-water mark are all
 * instance state, so they only carry over between calls made on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Web;
using log4net;
using IntegrationEventProcessor;

using Telsavia.Tasks.HostApi;
using Telsavia.Tasks.Alerts;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Each check method opens and disposes its own data context from the stored connection string.
    /// Throttling state lives in instance fields, so a new instance starts with no record of
    /// earlier emails and a fresh metric cutoff.
    /// </summary>
    class AlertController
    {
        /// <summary>
        /// Logger named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Replaced by the list passed to the constructor; CheckAlerts returns 0 when it is null or
        /// empty.
        /// </summary>
        List<HealthAlert> _healthAlerts = new List<HealthAlert>();
        /// <summary>
        /// Serves two purposes: the look-back window for health packages in CheckAlerts, and the
        /// minimum gap between repeated threshold emails for one server in compare. Defaults to one
        /// hour until SetNotifyInterval is called.
        /// </summary>
        TimeSpan _withinLast = new TimeSpan(1, 0, 0);
        /// <summary>
        /// Nothing assigns this after its initializer, so it stays at DateTime.MinValue and
        /// CheckAlerts always looks back by _withinLast from the current time.
        /// </summary>
        private readonly DateTime _lastQuery = DateTime.MinValue;
        private readonly string _connection;
        /// <summary>
        /// Health packages handed in through AddCentralServerHealth rather than read from the
        /// database; CheckAlerts merges them with database rows, and buildReportBody reads them for
        /// packages that have no LocalServer.
        /// </summary>
        List<ServerHealthPackage> _centralServerHealthPackages = new List<ServerHealthPackage>();
        /// <summary>
        /// Cap on _centralServerHealthPackages; once it is exceeded, the oldest entry is removed.
        /// </summary>
        readonly int _maxCentralHealthPackages = 500;
        /// <summary>
        /// Alert definitions for task processors that stop checking in, read by
        /// CheckTaskServerAlerts and counted by NumberOfAlerts.
        /// </summary>
        public IList<HealthAlert> TaskServerAlerts { get; set; }
        /// <summary>
        /// Model metric alert schedules consumed by CheckModelMetricAlerts; a null or empty list
        /// makes that check return 0 at once.
        /// </summary>
        public IList<ModelMetricAlertSched> MetricAlerts { get; set; }

        /// <summary>
        /// Supplies the thresholds read in the constructor, the sender address for each email and
        /// the settings for the host API client.
        /// </summary>
        private Settings _settings;

        /// <summary>
        /// How many alerts were reported
        /// </summary>
        public int NumberOfAlerts
        {
            get
            {
                // Sums the configured alert definitions, not the alerts sent; a null task server
                // or metric list adds 0. For example, 3 health alerts, no task server list and 2
                // metric alerts gives 5.
                return _healthAlerts.Count +
                    ((TaskServerAlerts != null) ? TaskServerAlerts.Count : 0) +
                    ((MetricAlerts != null ) ? MetricAlerts.Count : 0)
                    ;
            }
        }

        /// <summary>
        /// Maps a local server name to the time its last missing-report email was sent, which
        /// enforces the 12-hour gap in CheckAlerts.
        /// </summary>
        private Dictionary<string, DateTime> _miaReports = new Dictionary<string, DateTime>();
        /// <summary>
        /// Keyed by the task processor's Server value rather than its Name, so every processor on
        /// the same host shares one 12-hour throttle.
        /// </summary>
        private Dictionary<string, DateTime> _miaTaskReports = new Dictionary<string, DateTime>();

        /// <summary>
        /// The two settings are in minutes. The defaults are 30 minutes before a system alert is
        /// raised and 4320 minutes (three days) after which system alerts stop.
        /// </summary>
        public AlertController(List<HealthAlert> alerts, string connection, Settings settings)
        {
            _healthAlerts = alerts;
            _connection = connection;
            _settings = settings;
            systemAlertNotifyAfter = _settings.GetInt("Task Server Missing System Alert Timeout", 30);
            maximumNoAlert = _settings.GetInt("Task Server Stop Checking For Missing Timeout", 4320);
        }


        /// <summary>
        /// Replaces the default one-hour window. TimeSpan normalises minute counts above 59, so 90
        /// gives one hour thirty minutes.
        /// </summary>
        public void SetNotifyInterval(Int32 minutes)
        {
            _withinLast = new TimeSpan(0, minutes, 0);
        }

        /// <summary>
        /// Check for any alerts that need to be reported.
        /// - by time period
        /// - by diagnostic name
        /// </summary>
        /// <returns></returns>
        public Int32 CheckAlerts()
        {
            // Counts threshold breaches plus missing-report emails sent; returns 0 when no health
            // alerts are configured.
            Int32 count = 0;
            if ((_healthAlerts == null) ||
                (_healthAlerts.Count == 0))
                return count;

            // figure out what our relevance period should be since last check:
            DateTime lastChecked = _lastQuery;
            // With a one-hour window and a call at 10:00, only packages created after 09:00 are
            // considered.
            if (_lastQuery == DateTime.MinValue)
                lastChecked = DateTime.Now - _withinLast;

            log.Debug("Querying since: " + lastChecked.ToString());

            // The context is disposed at the end of the check, so all queries and lazy navigation
            // loads on its entities must happen inside this block.
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connection))
            {
                // probably not secure for very long time periods or many accelerators, but for 1 hour worth
                // and handful... oh, geez.
                List<ServerHealthPackage> recent =
                    context.ServerHealthPackages.Where(s => s.DateCreated > lastChecked).ToList();

                
                // Central packages pass through the same cutoff and are then treated exactly like
                // database rows in the threshold loop below.
                if ((_centralServerHealthPackages != null) &&
                    (_centralServerHealthPackages.Count > 0))
                {
                    var centralHealth = _centralServerHealthPackages.Where(s => s.DateCreated > lastChecked).ToList();
                    if ((centralHealth != null) &&
                        (centralHealth.Count > 0))
                        recent.AddRange(centralHealth);
                }


                log.Debug("Found: " + recent.Count.ToString() + " health packages");

                // part 1 - find local servers that report data outside of the norm (possible problems)
                var servers = context.LocalServers.ToList();
                // For each alert, part 1 checks the recent packages against thresholds and part 2
                // checks how long ago each selected server last reported.
                foreach (HealthAlert alert in _healthAlerts)
                {
                    // Upper-casing both sides makes the server match case-insensitive; the special
                    // value ALL matches every server.
                    string alertServer = alert.Server.ToUpper();
                    foreach (ServerHealthPackage package in recent)
                    {
                        // A package with no LocalServer, or one with an empty name, cannot be tied
                        // to a server and is skipped here.
                        if (package.LocalServer != null)
                        {
                            if (!string.IsNullOrEmpty(package.LocalServer.Name))
                            {
                                 if ((alertServer == "ALL") ||
                                (alertServer == package.LocalServer.Name.ToUpper()))
                                {
                                    // A package can hold several diagnostics; each one whose name
                                    // equals the alert's Measurement exactly, including case, is
                                    // tested separately.
                                    foreach (ServerDiagnostic diagnostic in package.ServerDiagnostics)
                                    {
                                        // The name comparison here is case-sensitive, unlike the
                                        // server comparison above.
                                        if (diagnostic.Name == alert.Measurement)
                                        {
                                            // compare returns true for a breach even when the
                                            // email is suppressed by the per-server window, so
                                            // count counts breaches rather than emails sent.
                                            if (compare(context, alert, package, diagnostic))
                                                count++;
                                        }
                                    }
                                }
                            }
                        } // else - can not figure out who this diagnostic report is for...
                    }

                    // part 2 - find any server that is NOT reporting on time (server MIA)
                    if (alert.NotifyAfterNoReport > 0)
                    {
                        // Reporting gaps are checked only when NotifyAfterNoReport (in minutes) is
                        // positive.
                        List<LocalServer> serversToCheck = null;
                        // ALL selects every local server; any other value selects servers whose
                        // name matches case-insensitively.
                        if (alert.Server.ToUpper() == "ALL")
                            serversToCheck = servers;
                        else
                            serversToCheck = servers.Where(s => s.Name.ToUpper() == alert.Server.ToUpper()).ToList();

                        foreach (LocalServer server in serversToCheck)
                        {
                            // Takes the newest package for the server from the whole table, not
                            // just the recent window, so the age of the last report is measured
                            // correctly.
                            var lastReport = context.ServerHealthPackages.Where(h => h.LocalServer.Name == server.Name).OrderByDescending(h => h.DateCreated).FirstOrDefault();
                            // A server that has never reported has no package, so it is only
                            // logged and no email is sent.
                            if (lastReport != null)
                            {
                                // Example: NotifyAfterNoReport of 60 and a last report 90 minutes
                                // ago passes the next test.
                                TimeSpan sinceLastReport = (DateTime.Now - lastReport.DateCreated);
                                if (sinceLastReport.TotalMinutes > alert.NotifyAfterNoReport)
                                {
                                    // Servers silent for more than 10 days are only logged, never
                                    // emailed.
                                    if (sinceLastReport.TotalDays > 10)
                                    {
                                        log.Info("The server " + server.Name + " has been MIA for " + sinceLastReport.TotalDays + " days. No longer going to send reports.");
                                        continue;
                                    }

                                    // Example: if an email about this server went out at 08:00, a
                                    // check at 15:00 (7 hours later) is skipped and a check at
                                    // 20:30 sends again.
                                    if (_miaReports.ContainsKey(server.Name))
                                    {
                                        if ((DateTime.Now - _miaReports[server.Name]).TotalHours < 12)
                                        {
                                            log.Info("We've already sent a message about " + server.Name + " recently... skip for now");
                                            continue;
                                        }
                                    }

                                    // The report is built from the newest package, so it can show
                                    // the time of the last publication and how long ago that was.
                                    log.Debug("Sending Email");
                                    string body = buildMissingInActionReport(context, alert, lastReport);
                                    EmailUtility.SendMail(_settings.Get("Smtp From Email", "monitoring@mail.example"), alert.NotifyUsers, "Diagnostic Alert Missing for Server: " + server.Name, body, true, true);
                                    count++;

                                    // The send time is recorded only after SendMail returns, so
                                    // the 12-hour gap counts from the actual send.
                                    if (_miaReports.ContainsKey(server.Name))
                                        _miaReports[server.Name] = DateTime.Now;
                                    else
                                        _miaReports.Add(server.Name, DateTime.Now);
                                }
                            }
                            else
                            {
                                // We've NEVER gotten ANY server diagnostics from this server. Weird. Configured wrong?
                                log.Debug("We've never gotten ANY server diagnostics from server: " + server.Name);
                            }
                        }
                    }
                }
            }


            return count;
        }

        /// <summary>
        /// Locks the list so that adding and trimming happen together. When the 501st package is
        /// added, index 0 (the oldest added) is removed, keeping at most 500.
        /// </summary>
        public void AddCentralServerHealth(ServerHealthPackage package)
        {
            lock (_centralServerHealthPackages)
            {
                _centralServerHealthPackages.Add(package);
                if (_centralServerHealthPackages.Count > _maxCentralHealthPackages)
                    _centralServerHealthPackages.RemoveAt(0);
            }
        }

        /// <summary>
        /// Check to see if it's been a while since a task server reported into the database.
        /// </summary>
        /// <returns></returns>
        internal int CheckTaskServerAlerts()
        {
            // Any exception is logged and the method returns 0, so a failure here does not stop
            // the caller's other checks.
            try
            {
                int count = 0;
                log.Info("Checking for task server alerts.");
                // find any task servers that have not checked in with Dalrafen recently.
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connection))
                {
                    // Every task processor is loaded and filtered in memory.
                    List<TaskProcessor> tasks = context.TaskProcessors.ToList();
                    // Groups missing processors by the alert they matched, so each alert produces
                    // one email listing all of its processors.
                    Dictionary<HealthAlert, List<TaskProcessor>> missingAlerts = new Dictionary<HealthAlert, List<TaskProcessor>>();

                    foreach (TaskProcessor task in tasks)
                    {
                        // Processors that have never checked in have no timestamp and are skipped.
                        if (task.DateLastCheckedIn.HasValue)
                        {
                            TimeSpan sinceLastCheckIn = (DateTime.Now - task.DateLastCheckedIn.Value);
                            foreach (HealthAlert alert in TaskServerAlerts)
                            {
                                // check to see if this alert matches this task server.
                                if (alert.Server != null)
                                {
                                    // A processor matches when the alert's server is ALL or *,
                                    // when alert.Compare accepts the upper-cased server and name,
                                    // or when the alert contains * and CompareWithWildcards
                                    // accepts them.
                                    if ((alert.Server.ToUpper() == "ALL") ||
                                        (alert.Server.ToUpper() == "*") ||
                                        (alert.Compare(task.Server.ToUpper(), task.Name.ToUpper())) ||
                                        (((alert.Server.Contains("*")) && (alert.CompareWithWildcards(task.Server, task.Name, true)))))
                                    {
                                        // Both limits are in minutes. Example: NotifyAfterNoReport
                                        // 30 and MaximumNoReport 1440 alert on a 45-minute gap,
                                        // while a 2000-minute gap is only logged.
                                        if (sinceLastCheckIn.TotalMinutes > alert.NotifyAfterNoReport)
                                        {
                                            if (sinceLastCheckIn.TotalMinutes > alert.MaximumNoReport)
                                            {
                                                log.Info("Alert: Task Server " + task.Name + " not checked in for " + sinceLastCheckIn.TotalMinutes.ToString() + " but configuration says not to nag after " + alert.MaximumNoReport.ToString());
                                                continue;
                                            }

                                            // The throttle is checked per host, using the same key
                                            // that is stamped after sending below.
                                            if (_miaTaskReports.ContainsKey(task.Server))
                                            {
                                                if ((DateTime.Now - _miaTaskReports[task.Server]).TotalHours < 12)
                                                {
                                                    log.Info("We've already sent a message about " + task.Server + " recently... skip for now");
                                                    continue;
                                                }
                                            }

                                            // This is already true whenever the enclosing loop
                                            // over TaskServerAlerts runs.
                                            if (TaskServerAlerts != null && TaskServerAlerts.Count > 0)
                                            {
                                                if (!missingAlerts.ContainsKey(alert))
                                                    missingAlerts.Add(alert, new List<TaskProcessor>());
                                                log.Info("Found missing-in-action task server: " + task.Server + "  Missing For: " + sinceLastCheckIn.TotalMinutes);
                                                missingAlerts[alert].Add(task);
                                                // count is per processor and alert pair, so a
                                                // processor matched by two alerts counts twice and
                                                // appears in both emails.
                                                count++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (count > 0)
                        log.Info("Found " + count + " task server MIA alerts. Sending.");

                    // One email per alert; after it is sent, every host listed in it is stamped,
                    // starting the 12-hour throttle for those hosts.
                    foreach (KeyValuePair<HealthAlert, List<TaskProcessor>> kvp in missingAlerts)
                    {
                        sendTaskServerMIA(kvp.Key, kvp.Value);

                        foreach (TaskProcessor kvpProcessor in kvp.Value)
                        {
                            // The indexer adds the key if it is missing or overwrites an existing
                            // time, so no ContainsKey check is needed.
                            _miaTaskReports[kvpProcessor.Server] = DateTime.Now;
                        }
                    }
                }

                log.Debug("Task Server MIA check completed.");
                return count;
            }
            catch (Exception iex)
            {
                log.Error("Error during retrieval of task server alerts.", iex);
            }

            return 0;
        }

        /// <summary>
        /// Field defaults in minutes that the constructor overwrites from settings.
        /// </summary>
        double systemAlertNotifyAfter = 30;
        double maximumNoAlert = 4320;
        /// <summary>
        /// Unlike CheckTaskServerAlerts, this ignores the TaskServerAlerts list, uses only the
        /// settings-based limits and keeps no throttle of its own. count grows only when the host
        /// API reports that an alert was created.
        /// </summary>
        internal int CheckTaskServerSystemAlerts()
        {
            try
            {
                int count = 0;
                log.Info("Checking for task server system alerts.");
                // find any task servers that have not checked in with Dalrafen recently.
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connection))
                {
                    List<TaskProcessor> tasks = context.TaskProcessors.ToList();
                    Dictionary<HealthAlert, List<TaskProcessor>> missingAlerts = new Dictionary<HealthAlert, List<TaskProcessor>>();

                    foreach (TaskProcessor task in tasks)
                    {
                        log.Debug("Test task server " + task.Name + "-" + task.Server + " system alerts" + (task.DateLastCheckedIn.HasValue ? string.Format(". Date Last Checked In={0}.", task.DateLastCheckedIn.Value) : "."));
                        // Processors without a check-in time are logged and skipped.
                        if (task.DateLastCheckedIn.HasValue)
                        {
                            TimeSpan sinceLastCheckIn = (DateTime.Now - task.DateLastCheckedIn.Value);
                            log.Debug($"{sinceLastCheckIn.TotalMinutes} minutes since check in.");
                            // With the defaults, a 45-minute gap raises an alert, a 10-minute gap
                            // is ignored and a 5000-minute gap is only logged.
                            if (sinceLastCheckIn.TotalMinutes > systemAlertNotifyAfter)
                            {
                                if ((sinceLastCheckIn.TotalMinutes > maximumNoAlert))
                                {
                                    log.Info($"SYSTEM Alert: Task Server {task.Name} not checked in for {sinceLastCheckIn.TotalMinutes}. Too long ago for a system alert.");
                                }
                                else
                                {
                                    // A fresh client is built for each alert from the current
                                    // settings.
                                    HostApi.SystemAlerts _sysAlert = new SystemAlerts(new HostApiSettings(_settings));

                                    // Context identifies the processor as server\name, and the
                                    // category and type constants mark this as a missing task
                                    // server.
                                    bool alertCreated = _sysAlert.Send(new SystemAlert()
                                    {
                                        CategoryId = SystemAlertConsts.AlertCategory.TaskServer,
                                        Context = $"{task.Server}\\{task.Name}",
                                        CreatedBy = "Monitoring",
                                        Message = "Found missing-in-action task server: " + task.Server + "  Missing For: " + sinceLastCheckIn.TotalMinutes,
                                        TypeId = SystemAlertConsts.AlertType.TaskServerMissing
                                    });

                                    // A false return from Send leaves count unchanged and is not
                                    // logged here.
                                    if (alertCreated)
                                        count++;
                                }

                            }
                        }
                    }

                   
                }

                log.Debug("Task Server MIA check completed.");
                return count;
            }
            catch (Exception iex)
            {
                log.Error("Error during retrieval of task server system alerts.", iex);
            }

            return 0;
        }


        internal Int32 CheckModelMetricAlerts()
        {
            // Nothing to match, so no database work is done.
            if (MetricAlerts == null || MetricAlerts.Count == 0)
                return 0;

            Dictionary<string, List<ModelMetricAlertSched>> metricDictionaryOfAlerts;

            Int32 numberOfAlertsSent = 0;
            try
            {
                metricDictionaryOfAlerts = new Dictionary<string, List<ModelMetricAlertSched>>();
                // Groups alerts by the performance row Operation they watch. File Size alerts are
                // filed under Open because their value is read from the ModelSize of Open rows
                // rather than from the Metric column.
                foreach (ModelMetricAlertSched alert in MetricAlerts)
                {
                    // "File Size" vs. "Open" hack:
                    if (!string.IsNullOrEmpty(alert.Metric))
                    {
                        // Alerts with an empty Metric never enter the dictionary and so never
                        // trigger.
                        String key = alert.Metric;
                        if (alert.Metric == "File Size")
                            key = "Open";

                        if (!metricDictionaryOfAlerts.ContainsKey(key))
                            metricDictionaryOfAlerts.Add(key, new List<ModelMetricAlertSched>());
                        metricDictionaryOfAlerts[key].Add(alert);
                    }
                }
                // Reset before the loop so that the returned count only includes alerts queued in
                // this run.
                numberOfAlertsSent = 0;
                log.Info("Checking for model metric alerts: " + MetricAlerts.Count + " alerts on " + metricDictionaryOfAlerts.Count + " metrics.");

                // NOTE: create a single data context for all the processing... May be more performant?
                // Maybe only iterate 1x to scan about server-stored metrics... ugh. I suspect the majority
                // of the time is simply in the network traffic of retrieving the metrics...?
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connection))
                {
                    Stopwatch ProcessTimer = new Stopwatch();
                    ProcessTimer.Start();

                    // Captures the previous high-water mark before _lastMetricTest is advanced
                    // below; getPrevious uses it as the cutoff for Previous lookups so rows from
                    // this batch are not picked as their own baseline.
                    DateTime testStart = _lastMetricTest;

                    // When there are no new rows the method returns early and _lastMetricTest is
                    // not advanced, so the next call still uses the same cutoff.
                    Int32 newMetricCount = context.RevitPerformances.Count(p => p.Created > _lastMetricTest);
                    if (newMetricCount > 0)
                        log.Info("There are " + newMetricCount + " new metrics recorded.");
                    else
                    {
                        log.Debug("There are no new metrics recorded.");
                        return 0;
                    }

                    IList<RevitPerformance> filteredMetrics = null;

                    // narrow the query by starting after a metric from about a day before the last test
                    DateTime testStartMinusADay = _lastMetricTest - TimeSpan.FromDays(1);
                    // Finds some row created within the day before the last test and uses its Id
                    // as a lower bound on the main query; without such a row, only the
                    // creation-time filter is applied. Both branches order newest first.
                    RevitPerformance lastMetric = context.RevitPerformances.FirstOrDefault(p => p.Created > testStartMinusADay);
                    if (lastMetric != null)
                        filteredMetrics = context.RevitPerformances.Where(p => p.Id > lastMetric.Id).Where(p => p.Created > _lastMetricTest).OrderByDescending(p => p.Created).ToList();
                    else
                        filteredMetrics = context.RevitPerformances.Where(p => p.Created > _lastMetricTest).OrderByDescending(p => p.Created).ToList();

                    // Advances the high-water mark, so the next call only sees rows created after
                    // this point.
                    _lastMetricTest = DateTime.Now;

                                            // lastly project name is NOT on the performance table, so we need to query that
                    var projects = context.Projects.Select(p => new { Id = p.Id, Name = p.Name }).AsEnumerable().ToDictionary(kvp => kvp.Id, kvp => kvp.Name);

                    // Alerts are collected first and emailed after the scan, so recipient lookup
                    // and chart queries run only for alerts that actually fire.
                    List<ModelAlert> allModelAlerts = new List<ModelAlert>();
                    foreach (RevitPerformance metric in filteredMetrics)
                    {
                        // Only rows whose Operation matches a watched key are evaluated.
                        if (metricDictionaryOfAlerts.ContainsKey(metric.Operation))
                        {
                            // this is something we're watching.
                            foreach (ModelMetricAlertSched alert in metricDictionaryOfAlerts[metric.Operation])
                            {
                                string projectName = "";
                                // Rows without a project get an empty project name, which is then
                                // passed to IsMatching.
                                if (metric.ProjectId.HasValue) projectName = projects[metric.ProjectId.Value];

                                // IsMatching decides, from the project name and model path,
                                // whether this alert applies to the row.
                                if (alert.IsMatching(projectName, metric.ModelPath)) // if they are talking about this model or project...
                                {
                                    // Default value for Absolute and Since alerts; File Size
                                    // alerts replace it with ModelSize.
                                    double metricValue = (double)metric.Metric;
                                    bool isAlert = false;

                                    // Absolute alerts test the current value alone, FirmStandards
                                    // alerts test a change of guidance status, and every other
                                    // ChangeType compares against an earlier row chosen by
                                    // getPrevious.
                                    if (alert.ChangeType == ModelMetricAlertSched.ChangeTypeEnum.Absolute)
                                    {
                                        if (alert.Metric == "File Size")
                                            metricValue = metric.ModelSize;

                                        isAlert = alert.CheckAlert(metricValue);
                                    }
                                    else if (alert.ChangeType == ModelMetricAlertSched.ChangeTypeEnum.FirmStandards)
                                    {
                                        // then the firm guidance handles calculating the status, we don't need to do any specific math
                                        if (alert.FirmGuidanceAlert == null)
                                        {
                                            log.Warn("No Firm Guidance Associated With Firm Standards Alert: " + alert.Id + "! Skipping!");
                                            // continue moves on to the next alert for this same
                                            // row.
                                            continue;
                                        }

                                        // NOTE: the following version looking for the previous run "Since" period... but is this 
                                        // semantically correct? I could imagine that we intend the alert to TRIGGER on just
                                        // the status of the metric it received... but not be concerned about the change. 

                                        var prevSinceMetric = getPrevious(context, alert, metric, testStart);

                                        // The current status uses the row's own model size; the
                                        // previous status is judged with the larger of the two
                                        // sizes.
                                        FirmGuidanceAlert.GuidanceStatus status = alert.FirmGuidanceAlert.Check(metric, metric.ModelSize);
                                        FirmGuidanceAlert.GuidanceStatus prevStatus = FirmGuidanceAlert.GuidanceStatus.Unknown;
                                        if (prevSinceMetric != null)
                                        {
                                            prevStatus = alert.FirmGuidanceAlert.Check(prevSinceMetric, Math.Max(metric.ModelSize, prevSinceMetric.ModelSize));
                                        }

                                        // Fires only on a move into Issue or Concern from OK or
                                        // Unknown. OK to Concern fires; Concern to Issue does not;
                                        // no previous row (Unknown) to Issue fires; staying at
                                        // Issue does not.
                                        isAlert = (prevStatus != status &&
                                                    (status == FirmGuidanceAlert.GuidanceStatus.Issue || status == FirmGuidanceAlert.GuidanceStatus.Concern) &&
                                                        (prevStatus == FirmGuidanceAlert.GuidanceStatus.OK || prevStatus == FirmGuidanceAlert.GuidanceStatus.Unknown));
                                    }
                                    else
                                    {
                                        // for Since alerts, we need to look multiple runs back...
                                        var prevMetric = getPrevious(context, alert, metric, testStart);
                                        // Without an earlier row there is nothing to compare
                                        // against, so this alert is skipped for this row.
                                        if (prevMetric == null)
                                        {
                                            log.Debug("Note: we do not have a previous metric for " + alert.Metric + " for project: " + projectName + " model: " + metric.ModelPath);
                                            continue;
                                        }
                                        metricValue = (double)metric.Metric;
                                        double prevMetricValue = (double)prevMetric.Metric;
                                        if (alert.Metric == "File Size")
                                        {
                                            metricValue = metric.ModelSize;
                                            prevMetricValue = prevMetric.ModelSize;
                                        }
                                        // CheckAlert receives the current value and the earlier
                                        // value, both taken from ModelSize for File Size alerts.
                                        isAlert = alert.CheckAlert(metricValue, prevMetricValue);
                                    }

                                    if (isAlert)
                                    {
                                        // isAlert being true means the rule matched; the throttle
                                        // below can still stop the email.
                                        log.Info("Alert situation: Project: " + projectName + " Model: " + metric.ModelPath + " Value: " + metricValue + " Alert: " + alert);

                                        // we also want to keep from sending too many emails based on the Alert's specified rules:
                                        if (alert.HasTriggeredTooRecently(projectName, metric.ModelPath))
                                        {
                                            log.Info("NOTE: Have triggered this alert email too recently. Can only send once every " + alert.MinHoursBetween + " hours");
                                            continue;
                                        }

                                        // numberOfAlertsSent counts queued alerts; a later send
                                        // failure is logged but does not reduce it.
                                        ModelAlert modelAlert = new ModelAlert() { Alert = alert, Metric = metric, ProjectName = projectName };
                                        allModelAlerts.Add(modelAlert);
                                        numberOfAlertsSent++;

                                        // mark the alert triggered:
                                        alert.RecordTrigger(projectName, metric.ModelPath);
                                    }
                                }
                            }
                        }
                    }

                    // Sends happen after the scan using the same context, which buildModelAlert
                    // and buildAlertRecipients both query.
                    if (allModelAlerts.Count > 0)
                    {
                        log.Info("Sending " + allModelAlerts.Count + " alert(s).");
                        foreach (ModelAlert alert in allModelAlerts)
                        {
                            // Each send has its own try, so one failed email does not stop the
                            // rest.
                            try { 
                                string body = buildModelAlert(context, alert);
                                // Expands any [COORDINATORS] entry in the alert's Notify list into
                                // the project's administrator emails.
                                string recipients = buildAlertRecipients(context, alert.Metric.ProjectId, alert.Alert.Notify);


                                EmailUtility.SendMail(_settings.Get("Smtp From Email", "monitoring@mail.example"), recipients, "Model Metric: " + alert.Alert.Metric + " Alert: " + alert.ProjectName, body, true, true);
                            }
                            catch(Exception ex)
                            {
                                log.Error("Error while sending model metric alert: " + alert?.Alert, ex);
                            }
                        }
                    }

                    // Elapsed time covers the scan and the sends and is only logged.
                    ProcessTimer.Stop();
                    log.Debug(string.Format("Model Metric check completed. Alerts: {0}. Process Time: {1}",
                        allModelAlerts.Count,
                        ProcessTimer.Elapsed));
                }

                // Returns the number of alerts queued; the early return above and the outer catch
                // both give 0.
                return numberOfAlertsSent;

            }
            catch (Exception iex)
            {
                log.Error("Error during retrieval of model metric alerts.", iex);
            }

            return 0;
        }



        /// <summary>
        /// Get the last "AlertScheduled.Since" time period's metric... or simply the last one... ? 
        /// The idea here is that if we know a Project has a performance setting of Excellent, and
        /// we can't tell what it currently has, it may have fallen from excellent to marginal or issue
        /// so we don't want to be blind to issues simply because we don't know what it was earlier.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="alert"></param>
        /// <param name="current"></param>
        /// <param name="before"></param>
        /// <returns></returns>
        private RevitPerformance getPrevious(TaskDataClassesDataContext context, ModelMetricAlertSched alert, RevitPerformance current, DateTime before)
        {
            // NOTE: we don't want to return a currrent metric as previous..
            switch (alert.Since)
            {
                // Previous: the newest row for the same project, operation and model path
                // (compared case-insensitively) created before the start of this check. Rows with
                // no project or path are excluded.
                case ModelMetricAlertSched.ChangeSinceEnum.Previous:
                    return context.RevitPerformances.Where(p =>
                        p.ProjectId != null &&
                         p.ProjectId == current.ProjectId &&
                         p.Operation == current.Operation &&
                         p.Created < before &&
                         p.ModelPath != null && p.ModelPath.ToUpper() == current.ModelPath.ToUpper()).OrderByDescending(p => p.Created).FirstOrDefault();

                // LastWeek: the newest matching row created more than 6.5 days before the current
                // row. For example, a current row at 12:00 on day 8 gives a cutoff of 00:00 on day
                // 2.
                case ModelMetricAlertSched.ChangeSinceEnum.LastWeek:
                    // NOTE: we do -6.5 because if we *just* looked back a maximum of 6 days
                    // and we have 6 days. Well... it will already be 7 hrs since the last
                    // time... and if you ran a 7 day check... the last metric will be just before that.
                    // So we test 6.5 days back... exulate
                    DateTime target = current.Created.AddDays(-6.5);
                    return context.RevitPerformances.Where(p =>
                       p.ProjectId != null &&
                         p.ProjectId == current.ProjectId &&
                         p.Operation == current.Operation &&
                         p.Created < target &&
                         p.ModelPath != null && p.ModelPath.ToUpper() == current.ModelPath.ToUpper()).OrderByDescending(p => p.Created).FirstOrDefault();


                case ModelMetricAlertSched.ChangeSinceEnum.LastMonth:
                    // LastMonth works the same way with a 29.5-day offset: a row at 12:00 on day
                    // 31 gives a cutoff of 00:00 on day 2.
                    DateTime targetM = current.Created.AddDays(-29.5); // see comment for 6.5 days above
                    return context.RevitPerformances.Where(p =>
                        p.ProjectId != null &&
                         p.ProjectId == current.ProjectId &&
                         p.Operation == current.Operation &&
                         p.Created < targetM &&
                         p.ModelPath != null && p.ModelPath.ToUpper() == current.ModelPath.ToUpper()).OrderByDescending(p => p.Created).FirstOrDefault();

                case ModelMetricAlertSched.ChangeSinceEnum.LastThreeMonths:
                    // LastThreeMonths uses calendar months rather than a day count, so the span
                    // varies with month lengths.
                    DateTime targetL3M = current.Created.AddMonths(-3);
                    return context.RevitPerformances.Where(p =>
                         p.ProjectId != null &&
                          p.ProjectId == current.ProjectId &&
                          p.Operation == current.Operation &&
                          p.Created < targetL3M &&
                          p.ModelPath != null && p.ModelPath.ToUpper() == current.ModelPath.ToUpper()).OrderByDescending(p => p.Created).FirstOrDefault();

                // The exception reaches the outer catch in CheckModelMetricAlerts, which logs it
                // and returns 0 for the whole run.
                default:
                    throw new ApplicationException("Unexpected Alert:Since value: " + alert.Since);
            }
        }

        /// <summary>
        /// Returns true whenever the diagnostic breaches the alert, whether or not an email is
        /// sent; only a non-breach returns false.
        /// </summary>
        private bool compare(TaskDataClassesDataContext context, HealthAlert alert, ServerHealthPackage package, ServerDiagnostic diagnostic)
        {
            if (isAProblem(alert, diagnostic.Value))
            {
                log.Info("Encountered Alert Condition: " + alert + "  Actual Value: " + diagnostic.Value.ToString());

                string serverName = null;
                if (package.LocalServer != null)
                {
                    serverName = package.LocalServer.Name;
                }
                else
                {
                    // Falls back to the local machine name when the package has no server;
                    // packages reaching here from CheckAlerts always have one.
                    serverName = System.Environment.MachineName; // debug purposes...
                }

                // now let's make sure we haven't recently sent a bunch of alerts about this host:
                TimeSpan lastAlert = alert.HowLongSinceLastAlert(serverName);
                // Per-server suppression using _withinLast: with a one-hour window and the last
                // alert 20 minutes ago, nothing is sent but the breach still counts.
                if (lastAlert < _withinLast)
                {
                    log.Info("Already sent alert recently: " + lastAlert);
                    return true;
                }

                // then we have to send the report...
                log.Debug("Sending Email");
                string body = buildReportBody(context, alert, serverName, package, diagnostic);
                EmailUtility.SendMail(_settings.Get("Smtp From Email", "monitoring@mail.example"), alert.NotifyUsers, "Diagnostic Alert for Server: " + serverName, body, true, true);

                // Records the send so that HowLongSinceLastAlert measures the next gap from now.
                alert.SentAlert(serverName);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Build a report saying we expected data, but we've gotten none, and show 
        /// the configured expected values.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="alert"></param>
        /// <param name="package"></param>
        /// <returns></returns>
        private string buildMissingInActionReport(TaskDataClassesDataContext context, HealthAlert alert, ServerHealthPackage package)
        {
            // HTML body for a local server whose newest health package is older than the alert's
            // NotifyAfterNoReport.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<H2>Server Diagnostic Issue (MISSING DATA)</H2>");
            string name = alert.Measurement;
            string valueYName = "";

            // lookup friendly name and chart/measure extents used
            // in this previous measurement (if there were multiple in the last run
            // we know the server is currently online, so look for the last one...
            DiagnosticChart chart = context.DiagnosticCharts.FirstOrDefault(c => c.Name == alert.Measurement);
            // When a chart definition exists for the measurement, its title and Y-axis label
            // replace the raw measurement name and add a unit to the alert level.
            if (chart != null)
            {
                name = chart.Title;
                valueYName = chart.yTitle;
            }

            // render in readable format
            builder.AppendLine("<p>The LOCAL ACCELERATOR has not published diagnostic data in some time:</p>");
            builder.AppendLine("<TABLE border='0'>");
            builder.AppendLine("<TR><TD>Central Host:</TD><TD>" + System.Environment.MachineName + "</TD></TR>");
            builder.AppendLine("<TR><TD>Local Accelerator:</TD><TD>" + package.LocalServer.Name + "</TD></TR>");
            builder.AppendLine("<TR><TD>Diagnostic:</TD><TD>" + name + "</TD></TR>");
            builder.AppendLine("<TR><TD>Alert Level:</TD><TD>" + alert.Value.ToString() + " " + valueYName + "</TD></TR>");
            string lastPublish = "NEVER";

            if (package != null)
            {
                // TimeSpan formatting shows the age as d.hh:mm:ss, for example 1.02:30:00 for one
                // day and two and a half hours.
                lastPublish = package.DateCreated.ToString() + "(" + (DateTime.Now - package.DateCreated).ToString() + ")";
            }
            builder.AppendLine("<TR><TD>Last Publish Time:</TD><TD>" + lastPublish + "</TD></TR>");

            builder.AppendLine("</TABLE>");
            builder.AppendLine("<p>You were sent this email based on a configured alert. You may adjust or remove this alert on the Dalrafen Server:<br/>");
            builder.AppendLine("<i>" + alert.ToString() + "</i></p>");
            builder.AppendLine("<p><i>Dalrafen Monitoring Service v" + getVersion() + "</i></p>");
            return builder.ToString();
        }


        /// <summary>
        /// Send an alert that we think a taks server has gone MIA - no longer checking in.
        /// </summary>
        /// <param name="alert"></param>
        /// <param name="servers"></param>
        private void sendTaskServerMIA(HealthAlert alert, IList<TaskProcessor> servers)
        {
            // The subject names the processor when there is only one and becomes plural otherwise;
            // the list passed in is never empty because it only exists after a processor is added.
            string body = buildTaskServerMIAReport(alert, servers);
            EmailUtility.SendMail(_settings.Get("Smtp From Email", "monitoring@mail.example"),
                alert.NotifyUsers,
                "Alert: Missing Task Server" + (servers.Count > 1 ? "s" : ": " + servers.First().Name),
                body, true, true);
        }


        /// <summary>
        /// Build a report saying which task servers have not checked in and
        /// for how long.
        /// </summary>
        /// <param name="alert"></param>
        /// <param name="servers"></param>
        /// <returns></returns>
        private string buildTaskServerMIAReport(HealthAlert alert, IList<TaskProcessor> servers)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<H2>Task Server Missing-In-Action</H2>");
            // Links the host's machine name to the task server page under ScheduleManager's
            // BaseUrl.
            builder.AppendLine("<p>The following task server" + (servers.Count > 1 ? "s have" : " has") + " not checked in to Dalrafen Host Server <a href='" + ScheduleManager.Instance.BaseUrl + "/CentralAdministrator/Task/TaskServers'>" + System.Environment.MachineName + "</a> for longer than the configured time.</p>");

            // render in readable format
            builder.AppendLine("<TABLE border='1'>");
            builder.AppendLine("<TR><TH>Task Server</TH><TH>Last Checkin</TH><TH>How Long?</TH></TR>");

            foreach (TaskProcessor server in servers)
            {
                // Value is available because CheckTaskServerAlerts only passes processors that
                // have a check-in time.
                TimeSpan missingFor = DateTime.Now - server.DateLastCheckedIn.Value;
                // Under a day it shows hours to one decimal: 5.25 hours becomes 5.3 hours. Over a
                // day it switches to days and hours: 50 hours gives 2 days, 2 hours, and 25 hours
                // gives 1 day, 1 hour.
                string missingForString = missingFor.TotalHours.ToString("F1") + " hours";
                if (missingFor.TotalDays > 1d)
                    missingForString = missingFor.Days.ToString() + " day" + (missingFor.Days > 1 ? "s" : "") + ", " + missingFor.Hours.ToString() + " hour" + (missingFor.Hours != 1 ? "s" : "");
                builder.AppendLine("<TR><TD>" + server.Server + "</TD><TD>" + server.DateLastCheckedIn.ToString() + "</TD><TD>" + missingForString + "</TD></TR>");
            }

            builder.AppendLine("</TABLE>");
            builder.AppendLine("<p>You were sent this email based on a configured alert. You may adjust or remove this alert on the Dalrafen Server:<br/>");
            builder.AppendLine("<i>Task Server Alerts After No Checkin for " + alert.NotifyAfterNoReport + " minutes.</i></p>");

            // The cleanup note appears only when a schedule manager exists and has a positive
            // cleanup period in days.
            if ((ScheduleManager.Instance != null) && (ScheduleManager.Instance.OldTaskServerCleanup > 0))
                builder.AppendLine("<p>NOTE: Old Task Servers will be automatically cleaned up from the Dalrafen database periodically if they have not checked in within " + ScheduleManager.Instance.OldTaskServerCleanup + " day(s).</p>");

            builder.AppendLine("<p><i>Dalrafen Monitoring Service v" + getVersion() + "</i></p>");
            return builder.ToString();
        }

        /// <summary>
        /// Sends the alert email associated with a particular model metric exceeding an alert value.
        /// </summary>
        /// <param name="alert">The alert being sent</param>
        /// <returns>The contents of the model.</returns>
        private string buildModelAlert(TaskDataClassesDataContext context, ModelAlert alert)
        {
            // Builds the HTML body for one queued model alert: its values, the recent range, an
            // optional trend chart and a link to the model's metric history.
            StringBuilder builder = new StringBuilder();
            string name = alert.Alert.Metric;
            // Uses the Metric column, or ModelSize for File Size alerts, matching the value the
            // alert was judged on.
            double metricValue = (double)alert.Metric.Metric; // if this is only "Open" metrics.?
            if (alert.Alert.Metric == "File Size")
                metricValue = alert.Metric.ModelSize;


            // N0 rounds to whole numbers with group separators, so 1234567.8 is shown as
            // 1,234,568.
            builder.AppendLine("<H2>Model Metric Alert:" + name + ": " + metricValue.ToString("N0") + "</H2>");
            builder.AppendLine("<TABLE border='0'>");
            builder.AppendLine("<TR><TD>Server:</TD><TD>" + System.Environment.MachineName + "</TD></TR>");
            builder.AppendLine("<TR><TD>Project:</TD><TD>" + alert.ProjectName + "</TD></TR>");
            builder.AppendLine("<TR><TD>Model:</TD><TD>" + alert.Metric.ModelPath + "</TD></TR>");
            builder.AppendLine("<TR><TD>Current Value:</TD><TD>" + metricValue.ToString("N0") + "</TD></TR>");

            // In the BG Height case, let's also show some previous values so we can watch the trend
            var previous = context.RevitPerformances.Where(p =>
                p.ProjectId.HasValue && p.ProjectId.Value == alert.Metric.ProjectId.Value &&
                p.Operation == alert.Metric.Operation &&
                p.ModelPath.ToUpper() == alert.Metric.ModelPath.ToUpper()).OrderByDescending(p => p.Created).Take(10).ToList();

            // The query has no time bound, so the ten newest rows include the current one; a range
            // and a chart need at least two rows.
            if (previous.Count > 1)
            {
                double min = 0;
                double max = 0;
                if (alert.Alert.Metric == "File Size")
                {
                    // For File Size, rows with a zero or negative size are left out of the min and
                    // max.
                    min = previous.Where(p => p.ModelSize > 0).Min(p => p.ModelSize);
                    max = previous.Where(p => p.ModelSize > 0).Max(p => p.ModelSize);
                }
                else
                {
                    min = previous.Where(p => p.Metric.HasValue).Min(p => p.Metric.Value);
                    max = previous.Where(p => p.Metric.HasValue).Max(p => p.Metric.Value);
                }
                builder.AppendLine("<TR><TD>Min/Max of Previous " + previous.Count + ":</TD><TD>Min: " + min.ToString("N0") + "/Max: " + max.ToString("N0"));
            }

            builder.AppendLine("</TABLE>");

            builder.AppendLine("<!-- Previous Datapoints: " + previous.Count + " -->");

            // show a trend chart IF we HAVE multiple datapoints... all in this time range...
            string imgTag = "";
            if (previous.Count > 1)
            {
                // Keys are formatted as month-day, year and hour:minute, so two rows in the same
                // minute share a key and the later-written value (the older row) wins.
                Dictionary<string, double> metrics = new Dictionary<string, double>();
                foreach (var met in previous)
                {
                    double metnumber = met.Metric.Value;
                    if (alert.Alert.Metric == "File Size")
                        metnumber = met.ModelSize;

                    string metName = met.Created.ToString("MMM-dd") + "," + met.Created.ToString("yyyy") + "," + met.Created.ToString("HH:mm");
                    metrics[metName] = metnumber;
                }
                // The chart is drawn at 600 by 250 and its result is appended as markup only when
                // it is not empty.
                GoogleChart chart = GoogleChart.Create(alert.Alert.Metric, GoogleChart.ChartTypeEnum.Line, metrics);
                chart.Height = 250;
                chart.Width = 600;
                imgTag = chart.GetResult();
            }

            if (!string.IsNullOrEmpty(imgTag))
                builder.AppendLine(imgTag); // add a little diagram to show a trend

            // also link to the viewer that displays the trend over time
            string url = ScheduleManager.Instance.BaseUrl;
            // The project's ExternalId, not its database Id, goes into the history link.
            string projectId = context.Projects.SingleOrDefault(s => s.Id == alert.Metric.ProjectId).ExternalId;
            // The model path and metric name are URL-encoded because paths and names can contain
            // spaces and separators.
            string urlEncodedModel = HttpUtility.UrlEncode(alert.Metric.ModelPath);
            string urlEncodedMetric = HttpUtility.UrlEncode(name);


            builder.AppendLine("<p><a href='" + url + "/CentralAdministrator/Project/ModelMetrics/" + projectId + "?model=" + urlEncodedModel + "&metric=" + urlEncodedMetric + "'>History of &quot;" + alert.Alert.Metric + "&quot; over time on this model.</a></p>");

            builder.AppendLine("<p>You were sent this email based on a configured alert. You may adjust or remove this alert on the Dalrafen Server:<br/>");
            builder.AppendLine("<i>" + alert.Alert.ToString() + "</i></p>");
            builder.AppendLine("<p><i>Dalrafen Monitoring Service v" + getVersion() + "</i></p>");
            return builder.ToString();
        }

        /// <summary>
        /// Build a report saying we have a diagnostic alert and show 
        /// the configured values and observed valued.
        /// </summary>
        /// <param name="alert"></param>
        /// <param name="diagnostic"></param>
        /// <returns></returns>
        private string buildReportBody(TaskDataClassesDataContext context, HealthAlert alert, string serverName, ServerHealthPackage package, ServerDiagnostic diagnostic)
        {
            // Builds the threshold-breach email for one diagnostic, with the server's recent
            // values as a trend chart and an optional min/max row.
            string name = alert.Measurement;
            string valueYName = "";

            // lookup friendly name and chart/measure extents used
            DiagnosticChart chart = context.DiagnosticCharts.FirstOrDefault(c => c.Name == alert.Measurement);
            if (chart != null)
            {
                name = chart.Title;
                valueYName = chart.yTitle;
            }


            // Get the last X reports from this server and build 
            // a dictionary of their reported value:
            string imgTag = null; // e.g. <img src="http://chart.googleapis.com/chart?cht=lc&chs=500x150&chd=t:-15,-15,-15,-15,-15,-15,-15,-16,-16,-19,-18&amp;chdl=_Shared%20Data%20Directory%201041_">
            Dictionary<string, double> recentMetrics = new Dictionary<string, double>();
            // Up to ten packages of history go into the trend.
            int recentTables = 10; // in the future, we can configure this to be larger...

            List<ServerHealthPackage> recent = null;
            // For a known server, reads the ten newest database packages from that server (name
            // compared case-insensitively) that contain the diagnostic (name trimmed and
            // lower-cased). Otherwise it uses the in-memory central packages.
            if (package.LocalServer != null)
                recent = context.ServerHealthPackages.Where(s => s.LocalServer.Name.ToUpper() == package.LocalServer.Name.ToUpper()
                                                                    && s.ServerDiagnostics.Any(sd => sd.Name.Trim().ToLower() == diagnostic.Name.Trim().ToLower())).OrderByDescending(h => h.DateCreated).Take(recentTables).ToList();
            else
                recent = _centralServerHealthPackages.Where(shd => shd.ContainsDiagnostic(diagnostic.Name)).OrderByDescending(h => h.DateCreated).Take(recentTables).ToList();

            // recent is going to be in reverse order (newest to oldest)
            recent.Reverse();

            // Create a dictionary of the metrics from oldest to newest
            double max = -1;
            // Seeds for the running min and max; they are only printed when more than three values
            // were found, so the seeds never appear in that row.
            double min = 9.9999999e+7; // large number who cares
            // recent has already been reversed to run oldest to newest, so the chart reads left to
            // right in time.
            foreach (ServerHealthPackage pack in recent)
            {
                foreach (ServerDiagnostic diag in pack.ServerDiagnostics)
                {
                    if (diag.Name.ToUpper() == diagnostic.Name.ToUpper())
                    {
                        log.Debug("Getting Diagnostic: Count - " + recentMetrics.Count.ToString(CultureInfo.InvariantCulture) + ", Value - " + diag.Value);

                        // Keys are the running count as strings: 0, 1, 2 and so on. A package
                        // holding the diagnostic twice adds two points.
                        recentMetrics.Add(recentMetrics.Count.ToString(CultureInfo.InvariantCulture), diag.Value);

                        if (diag.Value > max)
                            max = diag.Value;
                        if (diag.Value < min)
                            min = diag.Value;
                    }
                }
            }

            // A chart needs at least two points; otherwise imgTag stays null.
            if (recentMetrics.Count > 1)
            {
                GoogleChart chart2 = GoogleChart.Create(name, GoogleChart.ChartTypeEnum.Line, recentMetrics);
                imgTag = chart2.GetResult();
            }

            log.Debug("Getting Diagnostic: Chart Image Tag - " + imgTag);

            // build the whole report
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<H2>Server Diagnostic Issue</H2>");
            builder.AppendLine("<TABLE border='0'>");
            builder.AppendLine("<TR><TD>Server:</TD><TD>" + serverName + "</TD></TR>");
            builder.AppendLine("<TR><TD>Diagnostic:</TD><TD>" + name + "</TD></TR>");
            builder.AppendLine("<TR><TD>Alert Level:</TD><TD>" + alert.Value.ToString() + " " + valueYName + "</TD></TR>");
            builder.AppendLine("<TR><TD>Current Level:</TD><TD>" + diagnostic.Value.ToString("0.000", CultureInfo.InvariantCulture) + " " + valueYName + "</TD></TR>");

            // The row needs more than three values; with ten packages each holding the diagnostic
            // once, it shows min and max over 10 measurements.
            if (recentMetrics.Count > 3) // >3 because we also count "now" as 1... ugh
                builder.AppendLine("<TR><TD>Min/Max:</TD><TD>" + min.ToString("F1") + "/" + max.ToString("F1") + " in the last " + recentMetrics.Count + " measurements.</TD></TR>");

            builder.AppendLine("</TABLE>");

            // The chart is added only when a chart definition exists for the measurement. If
            // imgTag is null, StringBuilder.AppendLine adds only a line break.
            if (chart != null) // is there a normal chart value for this?
                builder.AppendLine(imgTag); // add a little diagram that shows the recent trend


            builder.AppendLine("<p>You were sent this email based on a configured alert. You may adjust or remove this alert on the Dalrafen Server:<br/>");
            builder.AppendLine("<i>" + alert.ToString() + "</i></p>");
            builder.AppendLine("<p><i>Dalrafen Monitoring Service v" + getVersion() + "</i></p>");
            return builder.ToString();
        }

        /// <summary>
        /// Create a list of possible recipients. This allows two modes. One is a comma delimited list of email addresses, or 
        /// a string [COORDINATORS] which instructs the system to use the list of administrators associated with the project 
        /// this model metric is for.
        /// </summary>
        /// <param name="context">The Task or Host server database context</param>
        /// <param name="projectId">The project ID in question</param>
        /// <param name="inList">The supplied inlist of destination email addresses.</param>
        /// <returns></returns>
        private string buildAlertRecipients(TaskDataClassesDataContext context, int? projectId, string inList)
        {
            // Entries may be separated by commas or semicolons; each entry is either an address or
            // the token [COORDINATORS].
            var notifyEmails = inList.Split(',', ';');

            var actualEmails = new List<string>();
            foreach (var eml in notifyEmails)
            {
                // The token is matched case-insensitively and expands to the project's
                // administrators who receive emails.
                if (eml.ToUpper() == "[COORDINATORS]")
                {
                    log.Debug("Looking up list of coordinators to send email alert for Project: " + projectId);
                    // look up the list:
                    if (projectId.HasValue)
                    {
                        var project = context.Projects.FirstOrDefault(r => r.Id == projectId.Value);
                        if (project != null)
                        {
                            // A set, so a user reached both directly and through a group is added
                            // only once.
                            var users = new HashSet<RevitUser>();

                            // first, any user administrators without groups
                            foreach (var admin in project.ProjectAdministrators)
                            {
                                // Only users with ReceivesEmails set are included, both here and
                                // in the group loop.
                                if (admin.RevitUser.ReceivesEmails)
                                    users.Add(admin.RevitUser);
                            }

                            // then the groups
                            var groups = project.ProjectAdministratorGroups.Select(g => g.UserGroup);
                            foreach (var grp in groups)
                            {
                                var groupUsers = grp.UserGroupRevitUsers.Select(u => u.RevitUser);
                                foreach (var user in groupUsers)
                                {
                                    if (user.ReceivesEmails)
                                        users.Add(user);
                                }
                            }

                            // finally
                            foreach (RevitUser user in users)
                            {
                                actualEmails.Add(user.Email);
                            }
                        } else
                        {
                            // An unknown project id adds no coordinators but keeps any addresses
                            // given explicitly.
                            log.Info("No matching Project for Alert Message: ProjectId: " + projectId.Value);
                        }
                    } else
                    {
                        log.Info("No matching Project for Alert Message: ProjectId is NULL");
                    }
                }
                else
                {
                    // add single:
                    actualEmails.Add(eml);
                }
            }

            log.Debug("Sending alert email to " + actualEmails.Count + " recipients.");

            // Example: first;[COORDINATORS] with two coordinators yields first,coord1,coord2.
            return string.Join(",", actualEmails);
        }

        /// <summary>
        /// Check the comparator type to determine if the incoming value is a potential
        /// alert to be dispatched.
        /// </summary>
        /// <param name="alert"></param>
        /// <param name="actualValue"></param>
        /// <returns></returns>
        private bool isAProblem(HealthAlert alert, double actualValue)
        {
            // The comparison is strict, so equality never triggers: a value of 80 against a
            // GreaterThan threshold of 80 returns false.
            switch (alert.ComparisonType)
            {
                case HealthAlert.ComparisonTypeEnum.GreaterThan:
                    return actualValue > alert.Value;
                case HealthAlert.ComparisonTypeEnum.LessThan:
                    return actualValue < alert.Value;
            }

            // Any other comparison type throws; in CheckAlerts the exception leaves the method.
            throw new ApplicationException("Unexpected Comparison Type: " + alert.ComparisonType);
        }


        /// <summary>
        /// Returns the executing assembly's version string; when the build number is above 1000, it
        /// also appends a short date computed as that many days after the fixed base date in the
        /// code.
        /// </summary>
        private string getVersion()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var assemblyVersion = assembly.GetName().Version;
            string version = assemblyVersion.ToString();

            if (assemblyVersion.Build > 1000)
            {
                var buildDate = new DateTime(2000, 1, 1).AddDays(assemblyVersion.Build);
                version += " [" + buildDate.ToShortDateString() + "]";
            }

            return version;
        }


        /// <summary>
        /// Starts at construction time, so the first metric check only sees performance rows
        /// created after this controller was built.
        /// </summary>
        private DateTime _lastMetricTest = DateTime.Now;
    }
}
