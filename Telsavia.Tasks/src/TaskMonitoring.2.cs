using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Text;
using System.Threading;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks
{
    class TaskMonitoring
    {

        #region Fields

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties

        private readonly string _connectionString;

        private Settings _settings;

        private TaskManager _taskManager;

        /// <summary>
        /// This maps task id to its last seen queue position and move time across monitor passes.
        /// </summary>
        private Dictionary<int, TaskQueueItem> _newTaskQueue = new Dictionary<int, TaskQueueItem>();

        /// <summary>
        /// This maps task id to the time this monitor first saw it claimed.
        /// </summary>
        private Dictionary<int, DateTime> _claimedTaskTimeStamp = new Dictionary<int, DateTime>();

        #endregion

        #region Constructor

        /// <summary>
        /// conn, settings and tm are stored as given. One instance should be reused across passes,
        /// because the queue positions and claimed timestamps are kept in its fields.
        /// </summary>
        internal TaskMonitoring(string conn, Settings settings, TaskManager tm)
        {
            _connectionString = conn;
            _settings = settings;
            _taskManager = tm;
        }

        #endregion

        #region Methods

        internal void Monitor()
        {
            try
            {
                // Prepare the linq to sql context.
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString))
                {
                    // Prepare for "bulk" processing if there are many tasks to amend (e.g. when tasks get timed out on startup because the
                    // T/S was simply down.)
                    // Bulk processing requests shouldn't be allowed to run for long expire emails or check the scheduler.
                    bool foundSomethingToChange = false;
                    // executed becomes true once a notification has gone out in this pass.
                    bool executed = false;

                    // New tasks sometimes just simply linger.  You can see this in the queue - #1187,#794,#690,#604,±#381,±#698,±#760
                    int oldNotRunningTasksInMinutes = _settings.GetInt("Task Not Started Timeout", 181);

                    // The cutoff is now minus the not-started timeout, e.g. 181 minutes before
                    // 12:00 is 08:59.
                    var veryOld = DateTime.Now.Subtract(new TimeSpan(0, oldNotRunningTasksInMinutes, 0));

                    var nt = getTasksNotMoving(context.Tasks
                        .Where(t => t.Status == Task.TaskStatusEnum.New.ToString())
                        .ToList(), oldNotRunningTasksInMinutes);

                    if (nt != null && nt.Count > 0)
                    {
                        foreach (var t in nt)
                        {
                            var processorInfo = getRunningTaskServerInfo(context, t);
                            _log.Error("Task Monitor Error: The following task is OLD, and stuck in a new status. Erroring out! " + t + ": " + processorInfo);
                            t.Status = Task.TaskStatusEnum.Error.ToString();
                            t.ErrorMessage = "Task Timeout: Task sat in a 'New' status for too long, not moving! " + processorInfo;
                            t.DateCompleted = System.DateTime.Now;
                            t.ErrorNumber = 2;

                            // NotifyComplete is retried on each failed task until it once returns
                            // true, so at most one successful notification is sent per monitor
                            // pass, whichever section fails first.
                            if (!executed)
                            {
                                // only execute once - so check the return value to see if we did or not
                                executed = _taskManager.NotifyComplete(t);
                            }
                            // tell the monitoring callback that we saved data.
                            foundSomethingToChange = true;

                        }
                    }
                    // Claimed tasks.
                    // But this 'Claimed' status may also be a symptom that the task server has lost it's Therefore Client credentials
                    // which appears as a locked hub dialogue on the task server's desktop propmting the user to reenter their BIM360 username and password.
                    var claimedTasks = context.Tasks
                        .Where(t => t.Status == Task.TaskStatusEnum.Claimed.ToString() && t.DateCreated < veryOld)
                        .ToList();

                    if (claimedTasks != null && claimedTasks.Count > 0)
                    {
                        foreach (var t in claimedTasks)
                        {

                            // Sequenced tasks in a parent are handled with the parent.
                            if (t.ParentId > 0)
                            {
                                continue;
                            }

                            // We've been monitoring this for X minutes.  Simple enough.
                            if (!_claimedTaskTimeStamp.ContainsKey(t.Id))
                            {
                                _claimedTaskTimeStamp[t.Id] = DateTime.Now;
                            }

                            // Discover that stored time.
                            var claimedTime = _claimedTaskTimeStamp[t.Id];

                            // Calc the number of minutes we've been waiting here...
                            var timeSinceClaimed = DateTime.Now - claimedTime;
                            // A claimed task fails only when it is both created before the cutoff
                            // and watched for the full timeout. With the default of 181, that
                            // means at least 181 minutes of observation after the first sighting.
                            // Abs keeps a clock set backwards from producing a negative wait that
                            // never expires.
                            if (Math.Abs(timeSinceClaimed.TotalMinutes) < oldNotRunningTasksInMinutes)
                            {
                                _log.Info(String.Format("Task {0}: {1} is claimed, and old, but really hasn't had enough claimed time yet.", t.Id, t.TypeName));
                            }
                            else
                            {
                                _log.Info(String.Format("Task {0}: {1} has been in claimed status for {2}", t.Id, t.TypeName, timeSinceClaimed.TotalMinutes));
                                _log.Error("Task Monitor Error: The following task is OLD and still marked as a CLAIMED status. Erroring out! " + t);
                                t.Status = Task.TaskStatusEnum.Error.ToString();
                                t.ErrorMessage = "Task Timeout: Task sat in a 'Claimed' status for too long! This may mean a Revit crash on " + t.Processor;
                                // Check if it's a hub related request.
                                if (t.TaskParameters.Any(p => p.Name == "Dalrafen.HubId"))
                                    t.ErrorMessage += " or you may want to check if the BIM360 login is stuck.";
                                else
                                    t.ErrorMessage += " or possibly just a delay in processing many tasks on one model.";

                                t.DateCompleted = System.DateTime.Now;
                                t.ErrorNumber = 3;

                                if (!executed)
                                {
                                    // only execute once - so check the return value to see if we did or not
                                    executed = _taskManager.NotifyComplete(t);
                                }
                                // tell the monitoring callback that we saved data.
                                foundSomethingToChange = true;
                            }
                        }
                    }


                    // Old in progress tasks.
                    var deadLink = _settings.GetInt("Task In Progress Timeout", 180);
                    // veryOld is reused with the in-progress timeout from here on. The claimed
                    // query above has already run with the not-started cutoff.
                    veryOld = DateTime.Now.Subtract(new TimeSpan(0, deadLink, 0));

                    var oldInProgress = context.Tasks
                        .Where(t => t.Status == Task.TaskStatusEnum.InProgress.ToString() && t.StartDate < veryOld)
                        .ToList();

                    if (oldInProgress != null && oldInProgress.Count > 0)
                    {
                        foreach (var t in oldInProgress)
                        {
                            var howOld = DateTime.Now - t.StartDate.Value;

                            // Anything with log output in the window we're looking at is NOT claimed dead!
                            var latestLog = t.TaskLogs.OrderByDescending(s => s.Created).FirstOrDefault();
                            // Any log entry newer than the cutoff shows the task is still alive,
                            // so it is skipped this pass and checked again on the next one.
                            if (latestLog != null && latestLog.Created > veryOld)
                            {
                                _log.Info("Task Monitor: Task " + t.Id + ": " + t.Name + ": would typically be marked as dead by now, but there is a log entry from " + latestLog.Created + " so we will let it slide for now.");
                            }
                            else
                            {

                                _log.Error("Task Monitor Error: The following task has been in progress for TOO LONG. Presumed dead: " + t);
                                t.ErrorMessage = "The task has been in progress for TOO LONG (" + howOld + "). Presumed dead!";
                                t.Status = Task.TaskStatusEnum.Error.ToString();
                                t.ErrorNumber = 4;
                                t.DateCompleted = System.DateTime.Now;

                                // Send acknowledgement.
                                if (!executed)
                                {
                                    // only execute once - so check the return value to see if we did or not
                                    executed = _taskManager.NotifyComplete(t);
                                }
                                // tell the monitoring callback that we saved data.
                                foundSomethingToChange = true;

                                // Get any tasks related to us, since they should be killed as well.
                                var children = context.Tasks
                                    .Where(tb => tb.Status == Task.TaskStatusEnum.Claimed.ToString() && tb.Processor == t.Processor && tb.TaskProcessId == t.TaskProcessId)
                                    .ToList();

                                _log.Info("Found " + children.Count + " tasks to reset which are claimed with the dead task: " + t);

                                // Go find any children and reset them for other task processors to run.
                                foreach (var childtask in children)
                                {
                                    _log.Info("Test tasks: " + childtask + " " + childtask.ParentId);
                                    if (childtask.ParentId > 0)
                                    {
                                        // This is a child task (that's in a 'Claimed' state, owned by the dead parent) so we should error 
                                        // it out and let the parent take care of notifications.
                                        _log.Error("Task Monitor Error: The following task sequence is part of a dead task that has been in been in progress for TOO LONG.  Setting to error: " + childtask);
                                        childtask.ErrorMessage = "The task was claimed with another task that was in progress for TOO LONG (" + howOld + "). Unable to continue!";
                                        childtask.Status = Task.TaskStatusEnum.Error.ToString();
                                        childtask.ErrorNumber = 3;
                                        childtask.DateCompleted = System.DateTime.Now;
                                        if (!executed)
                                        {
                                            executed = _taskManager.NotifyComplete(t);
                                        }
                                    }
                                    else
                                    {
                                        _log.Info("Task Monitor Info: The following task was claimed with a different task " + t + " in progress for TOO LONG. Returning to new status: " + childtask);
                                        childtask.Status = Task.TaskStatusEnum.New.ToString();
                                    }
                                }

                            }
                        }
                    }

                    // If we found anything to change, save the task status's back to the database so we don't look crazy the next time...
                    if (foundSomethingToChange)
                    {
                        try
                        {
                            _log.Debug("TaskMonitorTimer: Submitting Changes.");
                            // ContinueOnConflict attempts every update and reports all conflicts
                            // together instead of stopping at the first.
                            context.SubmitChanges(ConflictMode.ContinueOnConflict);
                        }
                        catch (ChangeConflictException cce)
                        {
                            string m = cce.Message;
                            _log.Error("Concurrency error when submitting task monitoring changes", cce);
                            _log.Error("The following objects are in conflict:");
                            foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                            {
                                _log.Error("  - " + occ.Object.ToString());
                            }
                            // Resolve() keeps the current in-memory values and resets the
                            // baseline. This only clears the conflict list, because the context is
                            // disposed without another submit.
                            foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                            {
                                occ.Resolve();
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
                _log.Error("Exception in Task Monitoring callback.", exc);
            }
        }

        /// <summary>
        /// This method returns all task processors available to fufill a given task (or tasks)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="proj"></param>
        /// <param name="note"></param>
        /// <returns></returns>
        private IList<TaskProcessor> getTaskProcessorsForProject(TaskDataClassesDataContext context, 
            Project proj,
            out String note)
        {
            note = "";
            IList<TaskProcessor> processors = null;

            if (proj.PreferredTaskProcessors.Count > 0)
            {
                processors =
                    proj
                    .PreferredTaskProcessors
                    .Select(p => p.TaskProcessor)
                    .ToList();
            }

            // This check is actually a little out of place here,
            // Assigning the office to the project should really select the appropriate
            // Servers in the loading environment, but it's good to maintain these cross checks.
            if (proj.PreferredTaskProcessorOffices.Count > 0)
            {
                // Office routing replaces any preferred-processor list built above. Only the
                // office servers are reported when both are configured.
                processors = new List<TaskProcessor>();
                foreach (var office in proj.PreferredTaskProcessorOffices)
                {
                    // A null OfficeId means "use the project's own office". If the project has no
                    // office, no servers are added for that entry.
                    if (office.OfficeId == null)
                    {
                        note = "task server office=" + proj.Office?.ToString();
                        if (proj.Office != null)
                            foreach (var p in context.TaskProcessors
                                .Where(p => p.Office != null && p.OfficeId == proj.OfficeId)
                                .ToList())
                                processors.Add(p);
                    }
                    else
                    {
                        var officeServers =
                        context.TaskProcessors
                            .Where(p => p.Office != null && p.OfficeId == office.OfficeId)
                            .ToList();
                        foreach (var p in officeServers)
                            processors.Add(p);

                        // The note is overwritten for each office entry, so only the last one is
                        // described.
                        note = "task server office=" + String.Join(",",
                            officeServers.Select(m => m.Office).Distinct());
                    }
                }
            }

            // This returns null when the project has neither preferred servers nor offices, and
            // the caller then falls back to every processor. An empty list means routing is
            // configured but matches no servers.
            return processors;
        }

        /// <summary>
        /// This method returns the server info so we can tell the end consumer what processors were running and look sick...
        /// </summary>
        /// <param name="context"></param>
        /// <param name="expired"></param>
        /// <returns></returns>
        private string getRunningTaskServerInfo(TaskDataClassesDataContext context, Task expired)
        {
            StringBuilder info = new StringBuilder();
            IList<TaskProcessor> servers = null;

            // Track down the project for this task and see if it's routed to a particular computer/office.
            var p = context.Projects.SingleOrDefault(pr => pr.Id == expired.ProjectId);
            if (p != null)
            {
                String assignmentNote = "";
                servers = getTaskProcessorsForProject(context, p, out assignmentNote);
                if (servers != null)
                {
                    info.AppendLine("Project " + p.Name + " has " + servers.Count + " designated Task Server(s):");
                    if (!String.IsNullOrEmpty(assignmentNote))
                        info.AppendLine("(based on " + assignmentNote + ")");
                }
            }

            // The empty-but-configured case returns early with its own message. It does not fall
            // back to all servers.
            if (servers != null && servers.Count == 0)
            {
                return "There are NO task servers available that meet the requested specifications/office for the project.";
            }

            // Otherwise - I'll assume you want the whole list.
            if (servers == null)
                servers = context.TaskProcessors.ToList();

            // Discover the task plugin that relates to what the current task does.
            var plugin = context.TaskPlugins.FirstOrDefault(pl => pl.TaskType == expired.TypeName);
            var matches = 0;
            foreach (var server in servers)
            {
                if (isProperPlatform(server, plugin, expired))
                {
                    matches++;
                    // Tasks belonging to a server are found by processor names of the form
                    // SERVER\..., compared case-insensitively.
                    var claimed = context.Tasks.Where(t => t.Status == "InProgress" && t.Processor != null && t.Processor.ToUpper().StartsWith(server.Server.ToUpper() + "\\")).ToList();
                    IList<Task> children = context.Tasks.Where(t => t.ParentId == expired.Id).ToList();
                    var exc = TaskServerExcuseController.GetExcuseForServer(expired, server, p, _settings, claimed, children);
                    info.AppendLine(exc.ToString());
                }
            }
            // matches counts only servers that passed the platform check. Zero means servers exist
            // but none can run this task type.
            if (matches == 0)
                info.AppendLine("(but there were NO appropriate task servers configured/available for this task? Check the assigned task server platforms?)");

            return info.ToString();
        }

        private bool isProperPlatform(TaskProcessor tp, TaskPlugin plugin, Task task)
        {

            // A missing plugin or an empty platform list counts as a match, so every server is
            // described rather than none.
            if (plugin == null)
            {
                _log.Warn("We were unable to match the expired task type: " + task.TypeName + " with a TaskPlugin?");
                return true;
            }

            if (String.IsNullOrEmpty(plugin.Platforms))
                return true;

            // Platform tokens are trimmed but not case-folded. They must be written in upper case,
            // e.g. "Revit, WINDOWS" matches only WINDOWS.
            string[] platformsSplit = plugin.Platforms.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            HashSet<String> platforms = new HashSet<string>();
            foreach (var split in platformsSplit)
                platforms.Add(split.Trim());

            // Servers with any other name are not filtered by platform and always count as proper.
            switch (tp.Name.ToUpper())
            {
                case "DALRAFENREVITTASKSERVER":
                    if (!platforms.Contains("REVIT"))
                        return false;
                    break;
                case "DALRAFENWINDOWSTASKSERVER":
                    if (!platforms.Contains("WINDOWS"))
                        return false;
                    break;
                case "DALRAFENCLOUDTASKSERVER":
                    if (!platforms.Contains("CLOUD"))
                        return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// This method looks at a given list of tasks in 'new' status that haven't been moving for a while and works to give them the
        /// 'error' treatment which will call back to the affected user.  This method (by design) doesn't give the error status to some
        /// tasks in the queue, which need to be deleted by the _T Project Administrator using the WebTaskQueue.  Tasks that are failing 
        /// to move are clogging the new task queue, preventing new tasks from being picked up, which (in some instances) can be maddening
        /// in a production environment.
        /// Modification: Only new tasks that are OLDER THAN oldNotRunningTasksInMinutes should be returned.  Have you ever been part way
        /// through a tiered task only to have it take a back seat to a task that's slightly newer in the queue that can launch on a Revit
        /// instance...? Yeah, me too.
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="howManyMinutes"></param>
        /// <returns></returns>
        private IList<Task> getTasksNotMoving(IList<Task> queue, int howManyMinutes)
        {
            List<Task> unmoving = new List<Task>();

            // Refresh our found information on each of the pending tasks.
            foreach (var pair in _newTaskQueue)
            {
                pair.Value.FoundThisTime = false;
            }

            // Add your new tasks and refresh the positions.
            for (int i = 0; i < queue.Count; i++)
            {
                var task = queue[i];
                if (!_newTaskQueue.ContainsKey(task.Id))
                {
                    _newTaskQueue.Add(task.Id, new TaskQueueItem(task.Id, i));
                }
                else
                {
                    _newTaskQueue[task.Id].FoundThisTime = true;
                    var timeSinceMove = DateTime.Now - _newTaskQueue[task.Id].LastMove;
                    var timeSinceCreated = DateTime.Now - task.DateCreated;

                    // Test to see if the position or time changed.
                    if (i != _newTaskQueue[task.Id].Position)
                    {
                        // If the items a bit old and we haven't even seen a move - debug log it.
                        if (timeSinceCreated.TotalMinutes > howManyMinutes)
                        {
                            _log.Debug("The Task: " + task + " is old, but still moving. Last Position: " +
                                       _newTaskQueue[task.Id].Position + " New Position: " + i);
                        }
                        // Reset the time since we moved and save the new position.
                        _newTaskQueue[task.Id].LastMove = DateTime.Now;
                        _newTaskQueue[task.Id].Position = i;
                    }
                    else
                    {
                        // Check for something that simply hasn't moved, which means the task won't exit the new status unless
                        // we take some drastic and admin related action.  We won't temporarily automate this fix for fear of spinning off
                        // a logjam that only makes the problem worse.
                        if (timeSinceMove.TotalMinutes > howManyMinutes)
                        {
                            unmoving.Add(task);
                        }
                        else
                        {
                            // Log some of the time to see debugging info.
                            if (timeSinceCreated.TotalMinutes > (howManyMinutes / 2d))
                            {
                                _log.Debug("The Task: " + task + " is a bit old and not moving much. It has been in queue position: " +
                                           _newTaskQueue[task.Id].Position + " For: " + timeSinceMove.TotalMinutes + " minutes.");
                            }
                        }
                    }
                }
            }

            // Make sure we didn't get more tasks answering - prune any missing processes.
            List<int> toRemove = new List<int>();
            // Removal is collected first because a Dictionary cannot be modified while it is being
            // enumerated.
            foreach (var pair in _newTaskQueue)
            {
                if (!pair.Value.FoundThisTime)
                {
                    toRemove.Add(pair.Key);
                }
            }
            foreach (var key in toRemove)
            {
                _newTaskQueue.Remove(key);
            }
            // OK
            return unmoving;
        }

        #endregion
    }
}
