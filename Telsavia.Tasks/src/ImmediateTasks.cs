/*
 * Creates tasks for enabled schedules whose option is Immediate, checking each against recent
 * changes recorded in the database. Schedules of inactive projects are ignored, and the rest are
 * handled in priority order. Server-scope schedules produce a task every pass. Project and file
 * scopes produce tasks only when a Revit server model changed after the schedule's LastRunTime.
 * Tasks come from TaskManager.CreateTask, and the first returned task's name, priority and
 * sometimes project id are then set from the schedule. Updated LastRunTime values are saved in one
 * SubmitChanges at the end, and only if something changed.
 */
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Holds a TaskManager and a connection string. Each pass opens its own data context.
    /// </summary>
    internal class ImmediateTasks
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TaskManager _taskManager;
        private readonly string _connectionString;

        internal ImmediateTasks(TaskManager taskMgr, string connStr)
        {
            log.Debug("ImmediateTasks: Initializing");
            _taskManager = taskMgr;
            _connectionString = connStr;
        }

        /// <summary>
        /// Builds its own TaskManager from the connection string and settings instead of receiving
        /// one.
        /// </summary>
        internal ImmediateTasks(string connStr, Telsavia.Tasks.DataAccess.Settings settings)
        {
            log.Debug("ImmediateTasks: Initializing");
            _taskManager = new TaskManager(connStr, settings, true);
            _connectionString = connStr;
        }

        /// <summary>
        /// Entry point that logs and swallows any exception, so a failure ends this pass without
        /// reaching the caller.
        /// </summary>
        internal void GenerateImmediateTasks()
        {
            try
            {

                generateImmediateTasks();
            }
            catch (Exception ex)
            {
                log.Error("Error generating immediate tasks...", ex);
            }
        }

        internal void generateImmediateTasks()
        {
            // Schedule and project changes are tracked by this one context until SubmitChanges
            // below.
            using (var dataContext = new TaskDataClassesDataContext(_connectionString))
            {
                // The schedule option is stored as text and compared with the enum name.
                var schedules = dataContext.TaskSchedules.Where(s => s.Enabled && s.ScheduleOption == TaskSchedule.ScheduleOptionEnum.Immediate.ToString()).ToList();

                if (schedules == null || schedules.Count == 0)
                {
                    log.Debug("No immediate tasks enabled.");
                    return;
                }

                // Ids are gathered into a set so the filter below does one lookup per schedule.
                var inActiveProjects = dataContext.Projects.Where(p => p.Active == false).Select(p => p.Id).ToHashSet();

                //ok we should exlude immediate scheduling for projects that are NOT active. - that is going to cause a lot fo trouble when we turn these things on..
                //ideally to avoid keep doign it, we ignore them also...
                var sortedSchedules = schedules.Where(s => !inActiveProjects.Contains(s.ProjectId)).OrderBy(t => t.Priority).ToList();

                if (sortedSchedules == null || sortedSchedules.Count == 0)
                {
                    log.Debug("No immediate tasks enabled.");
                    return;
                }


                // Set when any schedule gets a task. SubmitChanges runs only if it is true.
                var madechange = false;

                log.Debug("Evaluating immediate tasks against recent changes.");

                foreach (var schedule in sortedSchedules)
                {
                    // Parsed case-insensitively. An unknown scope name throws here, which ends the
                    // whole pass before anything is submitted.
                    var scope = (Task.TaskScopeEnum) Enum.Parse(typeof(Task.TaskScopeEnum), schedule.Scope, true);
                    if (!schedule.LastRunTime.HasValue)
                    {
                        // A schedule that has never run gets the earliest SQL datetime, so every
                        // model counts as modified since then.
                        schedule.LastRunTime = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                    }

                    switch (scope)
                    {
                        case Task.TaskScopeEnum.Server:
                            // Server scope has no change check and creates a task each time it is
                            // evaluated.
                            var serverTasks = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetServerTaskSpecs(scope).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Immediate));
                            if (serverTasks == null || serverTasks.Count < 1)
                            {
                                log.Error("Something is very wrong here... Create task did not create a server task.");
                            }
                            else
                            {
                                serverTasks[0].Name = schedule.Name;
                                serverTasks[0].Priority = schedule.Priority; //using task schedule priority to give tasks different priorities...
                                // LastRunTime is stored in local time. The comparisons below
                                // convert it to UTC first.
                                schedule.LastRunTime = DateTime.Now;
                                madechange = true;                                
                            }
                            break;
                        case Task.TaskScopeEnum.Project:

                            // Target is a folder under Projects. Matching is a case-insensitive
                            // prefix test, so target "Alpha" matches model paths starting
                            // "PROJECTS\ALPHA".
                            var target = ("Projects\\" + schedule.Target).ToUpper(); //don't like the special windows version 'db' paths - have to store them that way (move to revit server done?)
                            //this path selection might be a problem from a performance perspective - need to test against large data sets (RS specific?)

                            var projectLastRun = Dalrafen.IProjectMonitor.FileDetails.checkDateTimeRange(schedule.LastRunTime.Value.ToUniversalTime(), msg => log.Info(msg));
                            // One model modified after the last run is enough to trigger the
                            // project task.
                            var rsModelFound = dataContext.RevitServerModels.Where(m => m.Path.ToUpper().StartsWith(target) && m.LastModified > projectLastRun).FirstOrDefault();

                            if (rsModelFound != null)
                            {
                                string rsVersion = null;
                                var proj = dataContext.Projects.SingleOrDefault(p => p.Id == schedule.ProjectId);
                                if (proj != null)
                                {
                                    // For these external source kinds, the version comes from
                                    // ExternalProjectRevitVersion and stays null if that is empty.
                                    // "file" leaves it null. Any other value is taken as a version
                                    // number and also written to ExternalProjectRevitVersion,
                                    // which is saved by SubmitChanges when madechange is set.
                                    if (proj.RevitServerVersion.ToLower() == "projectwise" || proj.RevitServerVersion.ToLower() == "skyscraper" || proj.RevitServerVersion.ToLower() == "remote" || proj.RevitServerVersion.ToLower() == "bim360docs")
                                    {
                                        if (!String.IsNullOrEmpty(proj.ExternalProjectRevitVersion))
                                        {
                                            rsVersion = proj.ExternalProjectRevitVersion;
                                        }
                                        //else let it be null - too early in the process to know the BIM360DocsModel's revit version...
                                    }
                                    else if (proj.RevitServerVersion.ToLower() != "file")
                                    {
                                        //it is a version number and not a random string spec...
                                        rsVersion = proj.ExternalProjectRevitVersion = proj.RevitServerVersion;
                                    }
                                }

                                var projTasks = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(scope, schedule.Target).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Immediate).SetRevitVersion(rsVersion));
                                if (projTasks == null || projTasks.Count < 1)
                                {
                                    log.Error("Something is very wrong here... Create task did not create a project task.");
                                }
                                else
                                {
                                    projTasks[0].Name = schedule.Name;
                                    projTasks[0].Priority = schedule.Priority; //using task schedule priority to give tasks different priorities...
                                    projTasks[0].ProjectId = schedule.ProjectId;
                                    schedule.LastRunTime = DateTime.Now;
                                    madechange = true;
                                }
                            }
                            break;
                        case Task.TaskScopeEnum.File:
                            //need to move to project base scope for individual file paths? or, this might be more efficient since models matching a path will more
                            //often be querying across projects sharing the same working directory...
                            var sproj = dataContext.Projects.SingleOrDefault(p => p.Id == schedule.ProjectId);
                            // A schedule whose project no longer exists is logged and skipped.
                            if (sproj == null)
                            {
                                log.Error("Something is very wrong here... TaskSchedule ProjectId for " + schedule.Name + " doesn't exist anymore?");
                                break;
                            }


                            var lastTimeRun = schedule.LastRunTime.HasValue ? Dalrafen.IProjectMonitor.FileDetails.checkDateTimeRange(schedule.LastRunTime.Value.ToUniversalTime(), msg => log.Info(msg)) : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                            // Only this project's models changed since the last run, in model
                            // priority order.
                            var rsmodellist = dataContext.RevitServerModels.Where(m => m.LastModified > lastTimeRun && m.ProjectId == sproj.Id).OrderBy(m => m.Priority).ToList();
                            if (rsmodellist != null && rsmodellist.Count > 0)
                            {
                                log.Debug("Recent " + rsmodellist.Count + " model files being evaluated against path:" + schedule.Target);

                                //be efficient? match models against schedule.Path expressions in memory... do we have a 'has changed' locally to move this along
                                foreach (var rsModel in rsmodellist)
                                {
                                    // Target can hold several path specs separated by '|'. Empty
                                    // parts are ignored.
                                    foreach (var pathSpec in schedule.Target.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        // Once a spec matches and a task is created, the inner
                                        // loop stops, so a model gets at most one task per pass.
                                        // If creation fails, the next spec is tried.
                                        if (rsModel.MatchesPath(pathSpec))
                                        {
                                            // The task carries the model's path, external id,
                                            // database id and Revit version.
                                            var modelTasks = _taskManager.CreateTask(schedule, CreateTaskSpecs.GetTaskSpecs(Task.TaskScopeEnum.File, rsModel.Path).SetTargetId(rsModel.ExternalId).SetDbId(rsModel.Id).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.Immediate).SetRevitVersion(rsModel.RevitVersion));
                                            if (modelTasks == null || modelTasks.Count < 1)
                                            {
                                                log.Error("Something is very wrong here... Create task did not create a model task.");                                            
                                            }
                                            else
                                            {
                                                modelTasks[0].ProjectId = sproj.Id;
                                                modelTasks[0].Name = schedule.Name;
                                                modelTasks[0].Priority = schedule.Priority; //using task schedule priority to give tasks different priorities...                                           
                                                // LastRunTime moves to now after each created model
                                                // task. The model list was already queried with the
                                                // older time, so later models in this pass are still
                                                // judged against it.
                                                schedule.LastRunTime = DateTime.Now;
                                                madechange = true;
                                                log.Info(string.Format("Created {0} IMMEDIATE tasks for Project: {1} Model: {2} because modified {3}", modelTasks.Count, sproj.Name, rsModel.Path, rsModel.LastModified));
                                                break;//create only one task for any given model
                                            }
                                        }
                                    }
                                }
                                
                            }
                            else
                            {
                                log.Debug("No models were found modified since: " + schedule.LastRunTime + " and part of the project " + sproj.Name);
                            }
                            break;
                        default:

                            throw new NotImplementedException("Scope Option: " + scope.ToString() + " is not implemented!");
                    }
                }

                // ContinueOnConflict attempts every update and reports conflicts together. A
                // failure is logged and not rethrown.
                if (madechange)
                {
                    try
                    {
                        dataContext.SubmitChanges(System.Data.Linq.ConflictMode.ContinueOnConflict);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error submitting changes to taskschedule Last Run", ex);
                    }
                }
            }
        }


    }
}
