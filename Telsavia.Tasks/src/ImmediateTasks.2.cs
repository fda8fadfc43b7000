/*
 * Turns enabled Immediate task schedules into tasks through TaskManager whenever the thing they
 * watch has changed since the schedule's last run. Schedules of inactive projects are excluded,
 * and the rest are handled in ascending Priority order within one data context. Server scope
 * creates a task on every pass, and Project scope creates one task when any model under the
 * project folder changed. File scope creates one task per changed model that matches one of the
 * schedule's targets. Each created task takes the schedule's name and priority, the schedule's
 * LastRunTime moves to now, and all schedule edits are submitted together at the end.
 */
using Telsavia.Tasks.DataAccess;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks
{
    internal class ImmediateTasks
    {
        private TaskManager _taskManager;
        private readonly string _connectionString;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal ImmediateTasks(TaskManager taskMgr, string connStr)
        {
            log.Debug("ImmediateTasks: Initializing");
            this._taskManager = taskMgr;
            this._connectionString = connStr;
        }
        internal ImmediateTasks(string connStr, Settings settings)
        {
            log.Debug("ImmediateTasks: Initializing");
            // Bypass license enforcement otherwise we will not be allowed to create immediate tasks at all!
            this._taskManager = new TaskManager(connStr, settings, true);
            this._connectionString = connStr;
        }

        /// <summary>
        /// Logs and swallows any exception, including an unparsable scope or the
        /// NotImplementedException below; schedules after the failing one are skipped and nothing
        /// from that pass is submitted.
        /// </summary>
        internal void GenerateImmediateTasks()
        {
            try
            {
                generateImmediateTasks();
            }
            catch (Exception e)
            {
                log.Error("Error generating immediate tasks...", e);
            }
        }

        internal void generateImmediateTasks()
        {
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString))
            {
                // The inactive ids are materialized first so the Contains below can be translated
                // into a SQL IN list.
                var inActiveProjects = context.Projects.Where(p => p.Active == false).Select(p => p.Id).ToList();

                // ScheduleOption is stored as text and compared with the enum member's name.
                var immediateTaskSchedules = context.TaskSchedules
                    .Where(s => s.Enabled
                        && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Immediate.ToString()
                        && !inActiveProjects.Contains(s.ProjectId))
                    .OrderBy(t => t.Priority).ToList();

                if (immediateTaskSchedules == null || immediateTaskSchedules.Count == 0)
                {
                    log.Debug("No immediate tasks enabled.");
                    return;
                }

                bool changedTaskSchedule = false;

                log.Debug("Evaluating immediate tasks against recent changes.");
                foreach (var schedule in immediateTaskSchedules)
                {
                    // Case-insensitive parse; a Scope string that names no member throws and ends
                    // the pass through the wrapper above.
                    var scope = (Task.TaskScopeEnum)Enum.Parse(typeof(Task.TaskScopeEnum), schedule.Scope, true);

                    // A never-run schedule counts from the SQL minimum datetime, so every model
                    // qualifies as changed. This assignment alone doesn't set changedTaskSchedule,
                    // so it is saved only if another change triggers the submit.
                    if (schedule.LastRunTime == null)
                        schedule.LastRunTime = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                    switch (scope)
                    {
                        case Task.TaskScopeEnum.Server:
                            // Server scope ignores model changes, so an enabled Server schedule
                            // yields a task on every pass.
                            var serverTasks = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetServerTaskSpecs(scope)
                                .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Immediate));
                            if (serverTasks == null || serverTasks.Count < 1)
                            {
                                log.Error("Something is very wrong here... Create task did not create a server task.");
                            }
                            else
                            {
                                // Only the first returned task is renamed and reprioritized.
                                serverTasks[0].Name = schedule.Name;
                                serverTasks[0].Priority = schedule.Priority;
                                schedule.LastRunTime = System.DateTime.Now;
                                changedTaskSchedule = true;
                            }
                            break;
                        case Task.TaskScopeEnum.Project:
                            // For a Target of "Alpha" the prefix is "PROJECTS\ALPHA", compared
                            // against upper-cased model paths; as a plain prefix it also matches
                            // paths beginning "PROJECTS\ALPHABET".
                            string target = ("Projects\\" + schedule.Target).ToUpper();

                            // LastRunTime is set from local DateTime.Now in this method, so it is
                            // converted to UTC and passed through checkDateTimeRange before being
                            // compared with model LastModified values.
                            DateTime projectLastRun = FileDetails.checkDateTimeRange(
                                schedule.LastRunTime.Value.ToUniversalTime(), msg => log.Info(msg));
                            // Only existence is checked: one task covers the project however many
                            // models changed.
                            if (context.RevitServerModels
                                .Where(m => m.Path.ToUpper().StartsWith(target) && m.LastModified > projectLastRun)
                                .FirstOrDefault() != null)
                            {
                                string revitVersion = null;
                                var project = context.Projects.SingleOrDefault(p => p.Id == schedule.ProjectId);
                                if (project != null)
                                {
                                    // Lower-cased RevitServerVersion decides the version. For the
                                    // four external kinds it is ExternalProjectRevitVersion when
                                    // that's non-empty, and for "file" it stays null. Any other
                                    // value is used as the version and also copied into
                                    // ExternalProjectRevitVersion, an entity edit saved only if
                                    // the final submit runs.
                                    if (project.RevitServerVersion.ToLower() == "projectwise"
                                        || project.RevitServerVersion.ToLower() == "skyscraper"
                                        || project.RevitServerVersion.ToLower() == "remote"
                                        || project.RevitServerVersion.ToLower() == "bim360docs")
                                    {
                                        if (!string.IsNullOrEmpty(project.ExternalProjectRevitVersion))
                                        {
                                            revitVersion = project.ExternalProjectRevitVersion;
                                        }
                                    }
                                    else if (project.RevitServerVersion.ToLower() != "file")
                                    {
                                        revitVersion = project.ExternalProjectRevitVersion = project.RevitServerVersion;
                                    }
                                }
                                // A missing project leaves revitVersion null.
                                var projectTasks = _taskManager.CreateTask(schedule,
                                    CreateTaskSpecs.GetTaskSpecs(scope, schedule.Target)
                                        .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Immediate)
                                        .SetRevitVersion(revitVersion));

                                if (projectTasks == null || projectTasks.Count < 1)
                                {
                                    log.Error("Something is very wrong here... Create task did not create a project task.");
                                }
                                else
                                {
                                    projectTasks[0].Name = schedule.Name;
                                    projectTasks[0].Priority = schedule.Priority;
                                    projectTasks[0].ProjectId = schedule.ProjectId;
                                    schedule.LastRunTime = System.DateTime.Now;
                                    changedTaskSchedule = true;
                                }
                            }
                            break;
                        case Task.TaskScopeEnum.File:
                            var proj = context.Projects.SingleOrDefault(p => p.Id == schedule.ProjectId);
                            if (proj == null)
                            {
                                log.Error("Something is very wrong here... TaskSchedule ProjectId for "
                                    + schedule.Name + " doesn't exist anymore?");
                            }
                            else
                            {
                                // LastRunTime was filled in above, so the non-null branch is
                                // always taken here.
                                DateTime lastTimeRun = (schedule.LastRunTime != null
                                    ? FileDetails.checkDateTimeRange(
                                        schedule.LastRunTime.Value.ToUniversalTime(), msg => log.Info(msg))
                                    : System.Data.SqlTypes.SqlDateTime.MinValue.Value);


                                // Loaded once before the loop, so moving LastRunTime forward later
                                // in this pass doesn't change which models are processed.
                                List<RevitServerModel> revitModels = context.RevitServerModels
                                    .Where(m => m.LastModified > lastTimeRun && m.ProjectId == proj.Id)
                                    .OrderBy(m => m.Priority).ToList();

                                if (revitModels != null && revitModels.Count > 0)
                                {
                                    log.Debug("Recent " + revitModels.Count + " model files being evaluated against path:" + schedule.Target);
                                    foreach (var model in revitModels)
                                    {
                                        // Target holds '|'-separated paths with empty pieces
                                        // dropped, e.g. "A|B||C" yields A, B and C.
                                        var targets = schedule.Target.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (var targetPath in targets)
                                        {
                                            if (model.MatchesPath(targetPath))
                                            {
                                                var fileTasks = _taskManager.CreateTask(schedule,
                                                    CreateTaskSpecs.GetTaskSpecs(Task.TaskScopeEnum.File, model.Path)
                                                        .SetTargetId(model.ExternalId)
                                                        .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Immediate)
                                                        .SetRevitVersion(model.RevitVersion));

                                                if (fileTasks == null || fileTasks.Count < 1)
                                                {
                                                    log.Error("Something is very wrong here... Create task did not create a model task.");
                                                }
                                                else
                                                {
                                                    fileTasks[0].ProjectId = proj.Id;
                                                    fileTasks[0].Name = schedule.Name;
                                                    fileTasks[0].Priority = schedule.Priority;
                                                    schedule.LastRunTime = System.DateTime.Now;
                                                    changedTaskSchedule = true;
                                                    // Leaves only the target loop: each model gets at
                                                    // most one task even when several targets match, and
                                                    // the next model is still evaluated.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Logs the schedule's local LastRunTime, not the converted
                                    // value used in the query.
                                    log.Debug("No models were found modified since: " + schedule.LastRunTime
                                        + " and part of the project " + proj.Name);
                                }
                            }
                            break;

                        default:
                            // Missing task evaluation
                            throw new NotImplementedException("Scope Option: " + scope.ToString() + " is not implemented!");
                    }
                }
                // ContinueOnConflict attempts every update and reports conflicts together. On
                // failure the error is only logged, so the new LastRunTime values aren't saved and
                // the next pass evaluates from the old times again.
                if (changedTaskSchedule)
                {
                    try
                    {
                        context.SubmitChanges(ConflictMode.ContinueOnConflict);
                    }
                    catch (Exception e)
                    {
                        log.Error("Error submitting changes to taskschedule Last Run", e);
                    }
                }
            }
        }
    }
}
