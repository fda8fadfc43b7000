/*
 * Runs one sweep over the task tables that finds tasks stuck in the New, Claimed or InProgress
 * states, marks them Error with a reason and an error number, and saves every change in one batch
 * at the end. Monitor is the entry point. Two dictionaries carry state from one call to the next,
 * so the same instance has to be reused for their timers to build up: getTasksNotMoving tracks
 * each New task's queue position, and _claimedTaskTimeStamp records when an old claimed task was
 * first seen. For stuck New tasks, getRunningTaskServerInfo picks candidate processors through
 * getTaskProcessorsForProject, filters them with isProperPlatform and collects an explanation for
 * each server. TaskManager.NotifyComplete is called for each errored task only until one call
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Text;
using Telsavia.Tasks.DataAccess;
using log4net;

namespace Telsavia.Tasks
{
    /// <summary>
    /// This class will handle monitoring and error conditions if necessary.
    /// Individual tasks are better handled elsewhere
    /// </summary>
    internal class TaskMonitoring
    {
        /// <summary>
        /// Kept so that each Monitor call can open its own short-lived data context.
        /// </summary>
        private readonly string _connectionString;
        private DataAccess.Settings _settings;
        private TaskManager _taskManager;
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// We need to memory what was there last time (if we are repeating), and for how long?
        /// </summary>
        private Dictionary<int, TaskQueueItem> _newTaskQueue = new Dictionary<int, TaskQueueItem>();
        /// <summary>
        /// Maps a task Id to the moment this monitor first saw that task as claimed and older than
        /// the timeout. The claimed-time check counts from this moment, not from any database
        /// column.
        /// </summary>
        private Dictionary<int, DateTime> _claimedTaskTimeStamp = new Dictionary<int, DateTime>();

        /// <summary>
        /// Stores its collaborators only and does no work; everything happens in Monitor.
        /// </summary>
        internal TaskMonitoring(string conn, DataAccess.Settings settings, TaskManager tm)
        {
            _connectionString = conn;
            _settings = settings;
            _taskManager = tm;
        }
        /// <summary>
        /// Each status check below changes entities that are tracked by the one context, and only a
        /// single SubmitChanges at the end writes them. Exceptions never escape this method; they
        /// are logged.
        /// </summary>
        internal void Monitor()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connectionString))
                {
                    var saveNeeded = false;
                    var notificationNeeded = false;

                    // One value, defaulting to 181 minutes, serves as the threshold for both the
                    // New and the Claimed checks.
                    int timeout = _settings.GetInt("Task Not Started Timeout", 181);

                    // A task's queue position is its index in this list in the order the query
                    // returns it. getTasksNotMoving compares that index with the one from the
                    // previous call.
                    var expiredTasks = getTasksNotMoving(context.Tasks.Where(t => t.Status == Task.TaskStatusEnum.New.ToString()).ToList(), timeout);
                    if (expiredTasks != null && expiredTasks.Count > 0)
                    {
                        foreach (var t in expiredTasks)
                        {
                            // The server diagnostic is built before the status changes, so it
                            // describes the task while it is still New.
                            var serverStatus = getRunningTaskServerInfo(context, t);

                            _log.Error("Task Monitor Error: The following task is OLD, and stuck in a new status. Erroring out! " + t?.ToString() + ": " + serverStatus);
                            t.Status = Task.TaskStatusEnum.Error.ToString();
                            t.ErrorMessage = "Task Timeout: Task sat in a 'New' status for too long, not moving! "+ serverStatus;
                            t.DateCompleted = DateTime.Now;
                            // Error number 2 is also used for sequence subtasks stuck in New
                            // further below.
                            t.ErrorNumber = 2;
                            // Once any NotifyComplete call returns true, the remaining tasks in
                            // this sweep are still errored but are not passed to NotifyComplete.
                            if (!notificationNeeded)
                                notificationNeeded = _taskManager.NotifyComplete(t);
                            saveNeeded = true;
                        }
                    }
                    // find tasks that are claimed, and very old, and not doing any better over time
                    DateTime veryOld = DateTime.Now.Subtract(new TimeSpan(0, timeout, 0)); // claimed timeout
                    // This uses DateCreated rather than the time the task was claimed, so the
                    // query returns every claimed task created more than the timeout ago.
                    var claimedTasks = context.Tasks.Where(t => t.Status == Task.TaskStatusEnum.Claimed.ToString() && t.DateCreated < veryOld).ToList();
                    if (claimedTasks != null && claimedTasks.Count > 0)
                    {
                        foreach (var t in claimedTasks)
                        {
                            // Subtasks of a sequence are never errored by this claimed check.
                            if (t.ParentId != null && t.ParentId > 0)
                            {
                                // this is a subtask of a parent task sequence, those crash fairly often and get better over time, we'll let those slide
                                continue;
                            }

                            // A second waiting period starts only here. With a timeout of 181, a
                            // claimed task created 300 minutes ago is first recorded now and
                            // errored no earlier than a sweep about 181 minutes later.
                            if (!_claimedTaskTimeStamp.ContainsKey(t.Id))
                            {
                                _claimedTaskTimeStamp[t.Id] = DateTime.Now;
                            }
                            var claimedTime = _claimedTaskTimeStamp[t.Id];
                            var claimedOld = DateTime.Now - claimedTime;
                            // The absolute value means a negative difference is measured by its
                            // size.
                            if (Math.Abs(claimedOld.TotalMinutes) < timeout)
                            {
                                _log.Info($"Task {t.Id}: {t.TypeName} is claimed, and old, but really hasn't had enough claimed time yet.");
                                continue;
                            }
                            else
                            {
                                _log.Info($"Task {t.Id}: {t.TypeName} has been in claimed status for {claimedOld.TotalMinutes}");
                            }

                            _log.Error("Task Monitor Error: The following task is OLD and still marked as a CLAIMED status. Erroring out! "+ t);
                            t.Status = Task.TaskStatusEnum.Error.ToString();
                            t.ErrorMessage = "Task Timeout: Task sat in a 'Claimed' status for too long! This may mean a Revit crash on " + t.Processor;
                            // Tasks carrying the Dalrafen.HubId parameter get the BIM360 hint; all
                            // others get the queue-delay hint.
                            if (t.TaskParameters.Any(p => p.Name == "Dalrafen.HubId"))
                            {
                                t.ErrorMessage += " or you may want to check if the BIM360 login is stuck.";
                            }
                            else
                            {
                                t.ErrorMessage += " or possibly just a delay in processing many tasks on one model.";
                            }
                            t.DateCompleted = DateTime.Now;
                            // Error number 3 marks a claimed timeout. The sequence reset further
                            // below reuses it.
                            t.ErrorNumber = 3;
                            if (!notificationNeeded)
                                notificationNeeded = _taskManager.NotifyComplete(t);
                            saveNeeded = true;
                        }
                    }

                    // Separate setting with a default of 180 minutes, measured from StartDate.
                    var expireTime = _settings.GetInt("Task In Progress Timeout", 180);
                    DateTime inProgressDead = DateTime.Now.Subtract(new TimeSpan(0, expireTime, 0));
                    // The comparison is translated to SQL, so rows with a null StartDate do not
                    // match, and that is why StartDate.Value below has a value.
                    var inProgressTasks = context.Tasks.Where(t => t.Status == Task.TaskStatusEnum.InProgress.ToString() && t.StartDate < inProgressDead).ToList();
                    if (inProgressTasks != null && inProgressTasks.Count > 0)
                    {
                        foreach (var t in inProgressTasks)
                        {
                            var howLong = DateTime.Now - t.StartDate.Value;
                            // Any log entry newer than the cutoff gives the task a reprieve. With
                            // a 180 minute limit, a task started 4 hours ago whose latest log is
                            // 30 minutes old is skipped in this sweep.
                            var lastLog = t.TaskLogs.OrderByDescending(s => s.Created).FirstOrDefault();
                            if (lastLog != null && lastLog.Created > inProgressDead)
                            {
                                _log.Info("Task Monitor: Task "+t.Id+": "+t.Name+": would typically be marked as dead by now, but there is a log entry from "+ lastLog.Created+" so we will let it slide for now.");
                                continue;
                            }
                            _log.Error("Task Monitor Error: The following task has been in progress for TOO LONG. Presumed dead: " + t?.ToString());
                            t.ErrorMessage = "The task has been in progress for TOO LONG (" + howLong + "). Presumed dead!";
                            t.Status = Task.TaskStatusEnum.Error.ToString();
                            t.ErrorNumber = 4;
                            t.DateCompleted = DateTime.Now;
                            if (!notificationNeeded)
                                notificationNeeded = _taskManager.NotifyComplete(t);
                            // This is already true before the sequence loop, so resets made in
                            // that loop are saved as well.
                            saveNeeded = true;

                            // task sequences!
                            List<DataAccess.Task> claimedWithThisDead = context.Tasks.Where(tb => tb.Status == Task.TaskStatusEnum.Claimed.ToString() && tb.Processor == t.Processor && tb.TaskProcessId == t.TaskProcessId).ToList();
                            // Claimed tasks on the same processor with the same TaskProcessId are
                            // treated as bound to the dead task.
                            _log.Info("Found " + claimedWithThisDead.Count + " tasks to reset which are claimed with the dead task: " + t?.ToString());
                            // Subtasks of a sequence are errored with number 3 because they cannot
                            // continue. Stand-alone tasks are returned to New so they can be
                            // claimed again.
                            foreach (var ct in claimedWithThisDead)
                            {
                                _log.Info("Test tasks: "+ct?.ToString() +" "+ct.ParentId);
                                if (ct.ParentId != null && ct.ParentId > 0)
                                {
                                    _log.Error("Task Monitor Error: The following task sequence is part of a dead task that has been in been in progress for TOO LONG.  Setting to error: " + ct?.ToString());
                                    ct.ErrorMessage = "The task was claimed with another task that was in progress for TOO LONG (" + howLong + "). Unable to continue!";
                                    ct.Status = Task.TaskStatusEnum.Error.ToString();
                                    ct.ErrorNumber = 3;
                                    ct.DateCompleted = DateTime.Now;
                                    if (!notificationNeeded)
                                        notificationNeeded = _taskManager.NotifyComplete(t);
                                }
                                else
                                {
                                    _log.Info("Task Monitor Info: The following task was claimed with a different task "+ t.ToString()+" in progress for TOO LONG. Returning to new status: " + ct?.ToString());
                                    ct.Status = Task.TaskStatusEnum.New.ToString();
                                }
                            }
                        }
                    }

                    // task sequences?
                    var tasksInNewStatusWithParentIds = context.Tasks.Where(t => t.Status == Task.TaskStatusEnum.New.ToString() && t.ParentId != null && t.ParentId > 0).ToList();
                    // and their parent tasks are not in something other than new...
                    if (tasksInNewStatusWithParentIds != null && tasksInNewStatusWithParentIds.Count > 0)
                    {
                        // No time limit applies here. A New subtask is errored in the first sweep
                        // that finds its parent missing or its parent also still New.
                        foreach (var t in tasksInNewStatusWithParentIds)
                        {
                            // The context returns the tracked parent object, so a parent already
                            // errored earlier in this sweep shows as not New and its subtask is
                            // skipped.
                            var parentTask = context.Tasks.FirstOrDefault(x => x.Id == t.ParentId);
                            if (parentTask != null) {
                                if (parentTask.Status != Task.TaskStatusEnum.New.ToString())
                                    continue; // keep going down the list, no errors here yet
                            }

                            // The text distinguishes a missing parent from one that is still New,
                            // for the error message.
                            var parentTaskInfo = parentTask != null ? $"Parent Task Sequence: {parentTask}" : "Parent Task Not Found";
                            _log.Error("Task Monitor Error: The following task is part of a task sequence, and stuck in a new status.  Erroring out! " + t?.ToString());
                            t.Status = Task.TaskStatusEnum.Error.ToString();
                            t.ErrorMessage = "Task Timeout: Task sequence sub-task sat in a 'New' status for too long, not moving! Verify all the subtasks have the same security settings! "+ parentTaskInfo;
                            t.DateCompleted = DateTime.Now;
                            t.ErrorNumber = 2;
                            if (!notificationNeeded)
                                notificationNeeded = _taskManager.NotifyComplete(t);
                            saveNeeded = true;
                        }
                    }

                    if (saveNeeded)
                    {
                        try
                        {
                            _log.Debug("TaskMonitorTimer: Submitting Changes.");
                            // With ContinueOnConflict, every update is attempted and the conflicts
                            // are collected before ChangeConflictException is raised.
                            context.SubmitChanges(ConflictMode.ContinueOnConflict);
                        }
                        catch (ChangeConflictException exc)
                        {
                            var message = exc.Message;
                            _log.Error("Concurrency error when submitting task monitoring changes", exc);
                            _log.Error("The following objects are in conflict:");
                            // Conflicting objects are all logged first, then resolved in a second
                            // pass.
                            foreach (var cc in context.ChangeConflicts)
                            {
                                _log.Error("  - " + cc.Object);
                            }
                            foreach (var cc in context.ChangeConflicts)
                            {
                                // A parameterless Resolve keeps the current in-memory values. No
                                // second SubmitChanges follows before the context is disposed.
                                cc.Resolve();
                            }
                        }
                        catch (Exception exc)
                        {
                            _log.Error("Exception when submitting task monitoring changes!", exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Covers failures in the queries and loops above as well as in creating the
                // context.
                _log.Error("Exception in Task Monitoring callback.", exc);
            }
        }

        /// <summary>
        /// Returns null when the project has no preferred processors and no preferred offices, and
        /// the caller then falls back to every processor. Preferred offices replace any directly
        /// preferred processor list.
        /// </summary>
        private IList<Telsavia.Tasks.DataAccess.TaskProcessor> getTaskProcessorsForProject(TaskDataClassesDataContext context, DataAccess.Project proj, out string note)
        {
            string nt = "";
            IList<Telsavia.Tasks.DataAccess.TaskProcessor> tps = null;
            if (proj.PreferredTaskProcessors.Count > 0)
                tps = proj.PreferredTaskProcessors.Select(p => p.TaskProcessor).ToList();

            if (proj.PreferredTaskProcessorOffices.Count > 0)
            {
                tps = new List<TaskProcessor>();
                foreach (var office in proj.PreferredTaskProcessorOffices)
                {
                    // An office entry with a null OfficeId stands for the project's own office. If
                    // the project has no Office object, the note keeps the raw OfficeId and no
                    // processors are added.
                    if (office.OfficeId == null)
                    {
                        nt = "task server office=" + proj.OfficeId;
                        if (proj.Office != null)
                        {
                            nt = "task server office=" + proj.Office.Name;
                            foreach (var tp in context.TaskProcessors.Where(p => p.Office != null && p.OfficeId == proj.OfficeId).ToList())
                            {
                                tps.Add(tp);
                            }
                        }
                    }
                    else
                    {
                        // The `p.Office != null` test drops processors whose office row is
                        // missing.
                        var pts = context.TaskProcessors.Where(p => p.Office != null && p.OfficeId == office.OfficeId).ToList();
                        foreach (var pt in pts)
                        {
                            tps.Add(pt);
                        }

                        // The note is overwritten for each office entry, so with two preferred
                        // offices it names only the last one's processors. An office without
                        // processors leaves the list after "=" empty.
                        nt = "task server office=" + string.Join(",", pts.Select(m => m.Office.Name).Distinct());
                    }
                }
            }
            
            note = nt;

            return tps;
        }

        /// <summary>
        /// Builds the text appended to a stuck New task's error message. The header appears only
        /// for a project with designated servers, and each platform-matching server then adds one
        /// line from TaskServerExcuseController.
        /// </summary>
        private string getRunningTaskServerInfo(TaskDataClassesDataContext context, DataAccess.Task expired)
        {
            var sb = new StringBuilder();
            IList<Telsavia.Tasks.DataAccess.TaskProcessor> tps = null;
            // A task whose project is not found skips the header and falls through to all
            // processors.
            var proj = context.Projects.SingleOrDefault(p => p.Id == expired.ProjectId);
            if (proj != null)
            {
                string nt = "";
                tps = getTaskProcessorsForProject(context, proj, out nt);
                if (tps != null)
                {
                    sb.AppendLine("Project "+proj.Name+" has "+tps.Count+ " designated Task Server(s):");
                    if (!string.IsNullOrEmpty(nt))
                    {
                        sb.AppendLine("(based on "+nt+")");
                    }
                }
            }
            
            // An empty, not null, list means the project has designations that match no server, so
            // that is reported alone.
            if (tps != null && tps.Count == 0)
            {
                return "There are NO task servers available that meet the requested specifications/office for the project.";
            }

            if (tps == null)
                tps = context.TaskProcessors.ToList();

            // May be null when no plugin claims this TypeName. isProperPlatform then lets every
            // server through.
            var plugin = context.TaskPlugins.FirstOrDefault(p => p.TaskType == expired.TypeName);
            var howMany = 0;
            foreach (var tp in tps)
            {
                if (!isProperPlatform(tp, plugin, expired))
                {
                    continue;
                }

                // Counts the servers that passed the platform filter so an empty result can be
                // explained below.
                howMany++;

                // Compares case-insensitively on the server name followed by a backslash. Server
                // "TS01" matches Processor "ts01\x" but not "TS010\x".
                var tasks = context.Tasks.Where(t => t.Status == "InProgress" && t.Processor != null && t.Processor.ToUpper().StartsWith(tp.Server.ToUpper()+"\\")).ToList();
                // Children of the expired task are gathered for the excuse even though the task
                // itself never started.
                var childTasks = context.Tasks.Where(t => t.ParentId == expired.Id).ToList();
                var excuse = TaskServerExcuseController.GetExcuseForServer(context.Connection.ConnectionString, expired, tp, proj, _settings, tasks, childTasks);
                sb.AppendLine(excuse.ToString());
            }
            // Reached when every candidate server was filtered out by platform, or when there were
            // none at all.
            if (howMany == 0)
            {
                sb.AppendLine("(but there were NO appropriate task servers configured/available for this task? Check the assigned task server platforms?)");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Decides whether a processor type can run the task's plugin. Only three processor names
        /// are checked, and a name not listed passes.
        /// </summary>
        private bool isProperPlatform(TaskProcessor tp, TaskPlugin plugin, DataAccess.Task task)
        {
            if (plugin == null)
            {
                _log.Warn("We were unable to match the expired task type: " + task.TypeName + " with a TaskPlugin?");
                return true; // say these fit, so we don't create a 'Excuse' message for it.
            }

            // A plugin that lists no platforms fits every processor.
            if (string.IsNullOrEmpty(plugin.Platforms))
            {
                return true;
            }

            // For example, Platforms " Revit, ,Cloud" becomes the case-insensitive set {Revit,
            // Cloud}, so the Revit and cloud servers pass and the Windows server fails.
            string[] bits = plugin.Platforms.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            HashSet<string> setOfPlatforms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var bit in bits)
            {
                setOfPlatforms.Add(bit.Trim());
            }

            // The match is on the processor's Name, which here identifies its kind rather than its
            // host; the Server column carries the host.
            switch (tp.Name.ToUpper())
            {
                case "DALRAFENREVITTASKSERVER":
                    if (!setOfPlatforms.Contains("REVIT"))
                        return false;
                    break;

                case "DALRAFENWINDOWSTASKSERVER":
                    if (!setOfPlatforms.Contains("WINDOWS"))
                        return false;
                    break;

                case "DALRAFENCLOUDTASKSERVER":
                    if (!setOfPlatforms.Contains("CLOUD"))
                        return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Let's do a fancier monitoring approach, where we track each task and note where it was last monitored in the queue.
        /// If what we encounter now, is deeper in the list, we assume it has moved and let the Timer heartbeat be
        /// reset. That is - in an effort to try to be effective while not producing "unable to start" errors incorrectly.
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="howManyMinutes"></param>
        /// <returns></returns>
        private IList<DataAccess.Task> getTasksNotMoving(IList<DataAccess.Task> queue, int howManyMinutes)
        {
            // Only a task that stayed at the same index longer than howManyMinutes is returned. A
            // change of index counts as progress and restarts its timer.
            List<DataAccess.Task> expired = new List<DataAccess.Task>();

            // reset the foundity
            foreach (var kv in _newTaskQueue)
            {
                // Every tracked entry is cleared so that entries missing from this call's queue
                // can be found afterwards.
                kv.Value.FoundThisTime = false;
            }

            // go through queue tasks and update their position
            for (var i = 0; i < queue.Count; i++)
            {
                DataAccess.Task t = queue[i];
                if (!_newTaskQueue.ContainsKey(t.Id))
                {
                    // A first sighting stores the index and can never expire in the same call.
                    _newTaskQueue.Add(t.Id, new TaskQueueItem(t.Id, i));
                    continue;
                }
                _newTaskQueue[t.Id].FoundThisTime = true;

                var sinceLastMove = DateTime.Now - _newTaskQueue[t.Id].LastMove;

                var sinceCreation = DateTime.Now - t.DateCreated;
                // For example, a task at index 5 last call and index 3 now has moved: LastMove
                // resets and index 3 becomes the new reference.
                if (i != _newTaskQueue[t.Id].Position)
                {
                    if (sinceCreation.TotalMinutes > howManyMinutes)
                    {
                        _log.Debug("The Task: " + t + " is old, but still moving. Last Position: " + _newTaskQueue[t.Id].Position + " New Position: " + i);
                    }
                    _newTaskQueue[t.Id].LastMove = DateTime.Now; // reset
                    _newTaskQueue[t.Id].Position = i;
                } 
                else
                {
                    // With howManyMinutes = 181, a task still at index 3 for 182 minutes since its
                    // last move is expired, whatever its creation age.
                    if (sinceLastMove.TotalMinutes > howManyMinutes)
                    {
                        expired.Add(t);
                    }
                    else if (sinceCreation.TotalMinutes > howManyMinutes / 2d)
                    {
                        _log.Debug("The Task: " + t + " is a bit old and not moving much. It has been in queue position: " + _newTaskQueue[t.Id].Position + " For: " + sinceLastMove.TotalMinutes + " minutes.");
                    }
                }
            }

            // gather up tasks still in queue with FoundThisTime = false
            List<int> removeIt = new List<int>();
            // Keys are gathered first and removed in a second loop because a Dictionary cannot be
            // changed while it is enumerated. A task that leaves New and later returns starts with
            // a fresh timer.
            foreach (var kv in _newTaskQueue)
            {
                if (!kv.Value.FoundThisTime)
                {
                    removeIt.Add(kv.Key); // never found this time
                }
            }

            // remove them
            foreach (var i in removeIt)
            {
                _newTaskQueue.Remove(i);
            }

            return expired;
        }
    }
}
