/*
 * Reads, writes and deletes task schedules and their child rows through a data context that queues
 * changes with InsertOnSubmit and DeleteOnSubmit and commits them with SubmitChanges, and decides
 * whether a timed schedule falls on a given day. Most read methods catch and log any exception and
 * return an empty list or null in its place. Writes go through Save, which submits pending
 * changes, removes cached entries keyed with TaskManagementViewModel_userID_, and rethrows
 * failures. Several list readers pass their results through PopulateTaskScheduleProjects, which
 * loads the referenced projects in batches of 500 and attaches them. The reporting methods build
 * per-user queries limited to reachable projects, and the bulk methods skip the context and run
 * SQL text built from id lists, clearing the same cache afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting.Admin;
using System.Data;
using AdministratorConsole.Core.Globals;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Each instance works through a single data context for all its calls, so inserts and deletes
    /// queued by one method are committed by whichever Save runs next on the same instance.
    /// </summary>
    public class TaskScheduleDataRepository : ITaskScheduleDataRepository, IDisposable
    {
        /// <summary>
        /// Maps the day tokens accepted in a schedule's comma-separated DaysOfWeek text to
        /// System.DayOfWeek numbering, where Sunday is 0 and Saturday is 6. Lookup is exact and
        /// case-sensitive, so tokens such as "Tue", "tues" or " Mon" with a leading space match no
        /// key and WillTaskExecuteOnDay ignores them.
        /// </summary>
        private static Dictionary<string, int> _DaysOfWeek = new Dictionary<string, int>
        {
            { "Sun", 0 },
            { "Mon", 1 },
            { "Tues", 2 },
            { "Wed", 3 },
            { "Thurs", 4 },
            { "Fri", 5 },
            { "Sat", 6 }
        };

        #region Constructors

        /// <summary>
        /// A single logger shared by all instances, named after the declaring type found by
        /// reflection on the static initializer.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Both constructors take the same singleton instance, so entries removed here are removed
        /// for every holder of that cache.
        /// </summary>
        private readonly DalrafenMemoryCache _memoryCache;

        /// <summary>
        /// Every query, every queued insert or delete, Save and Dispose act on this one context.
        /// </summary>
        private IRevitDataContext _dbContext;

        public TaskScheduleDataRepository(
            string connectionString)
        {
            // The cache is the shared singleton whichever constructor runs.
            _memoryCache = DalrafenMemoryCache.Instance;

            // This constructor builds its own context from the connection string.
            _dbContext = new RevitDataContext(connectionString);
        }

        public TaskScheduleDataRepository(
            IRevitDataContext context)
        {
            _memoryCache = DalrafenMemoryCache.Instance;

            // The caller's context is kept as is; Dispose on this repository disposes it too, so
            // its lifetime passes to this instance.
            _dbContext = context;
        }

        #endregion

        #region All Task Schedule Access Methods

        /// <summary>
        /// This method retrieves all TaskSchedules
        /// </summary>
        /// <returns></returns>
        public List<TaskSchedule> GetAllTaskSchedules()
        {
            var taskSchedules = new List<TaskSchedule>();
            try
            {
                // Only non-template rows are read, newest NextRunTime first. The query runs at
                // ToList inside the try, so a database error is logged and gives an empty list,
                // while PopulateTaskScheduleProjects runs afterwards, outside this try.
                taskSchedules = _dbContext.TaskSchedules.Where(ts => ts.IsTemplate == false).OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule.", ex);
                return new List<TaskSchedule>();
            }

            // now do the projects
            taskSchedules = PopulateTaskScheduleProjects(taskSchedules);

            return taskSchedules;
        }

        /// <summary>
        /// Returns only rows marked as templates, newest NextRunTime first, and leaves Project and
        /// ProjectName as the context loaded them, since no projects are attached here.
        /// </summary>
        public List<TaskSchedule> GetAllTaskTemplates()
        {
            try
            {
                return _dbContext.TaskSchedules
                    .Where(ts => ts.IsTemplate == true)
                    .OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule.", ex);
                return new List<TaskSchedule>();
            }
        }

        public List<TaskSchedule> GetAllTemplatedTaskSchedules()
        {
            try
            {
                // Picks non-template schedules that record any TaskTemplateId, newest NextRunTime
                // first, without attaching projects.
                return _dbContext.TaskSchedules
                    .Where(ts => ts.TaskTemplateId != null && ts.IsTemplate == false)
                    .OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule.", ex);
                return new List<TaskSchedule>();
            }
        }

        /// <summary>
        /// This method retrieves all TaskSchedules created from the given template
        /// </summary>
        /// <returns></returns>
        public List<TaskSchedule> GetAllTemplatedTaskSchedules(int taskTemplateId)
        {
            var taskSchedules = new List<TaskSchedule>();
            try
            {
                // The filter tests TaskTemplateId alone, with no IsTemplate condition, so every
                // row naming this template id is returned; the rows then get their projects
                // attached.
                taskSchedules = _dbContext.TaskSchedules.Where(ts => ts.TaskTemplateId == taskTemplateId).OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule.", ex);
                return new List<TaskSchedule>();
            }

            // now do the projects
            taskSchedules = PopulateTaskScheduleProjects(taskSchedules);

            return taskSchedules;
        }

        /// <summary>
        /// Gets a specific single TaskSchedule
        /// </summary>
        /// <param name="taskScheduleId">An Identifier</param>
        /// <returns></returns>
        public List<TaskSchedule> GetAllTaskSchedules(int taskScheduleId)
        {
            // Wraps the single id in a one-element list, so the result is a list holding the
            // matching rows, empty when the id is unknown or the query fails, unlike
            // GetTaskSchedule which returns the row itself.
            return GetAllTaskSchedules(new List<int>() { taskScheduleId });
        }

        /// <summary>
        /// This method retrieves TaskSchedules given a collection of TaskSchedule IDs
        /// </summary>
        /// <param name="taskScheduleIds">List of task schedules IDs</param>
        /// <returns></returns>
        public List<TaskSchedule> GetAllTaskSchedules(IList<int> taskScheduleIds)
        {
            List<TaskSchedule> taskSchedules = new List<TaskSchedule>();
            try
            {
                // Each row is kept when its Id is in the given list; an empty id list gives an
                // empty result, which then passes through project population unchanged.
                taskSchedules =
                    _dbContext.TaskSchedules.Where(ts => taskScheduleIds.ToList().Contains(ts.Id))
                    .OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                // The ids are joined into the log message so a failure shows which schedules were
                // requested.
                _Log.Error("GetAllTaskSchedules(" + string.Join(",", taskScheduleIds) + "): An exception occured retrieving Task Schedule.", ex);
                return new List<TaskSchedule>();
            }

            // Projects are attached only after a successful read, because a failed read has
            // already returned.
            taskSchedules = PopulateTaskScheduleProjects(taskSchedules);

            return taskSchedules;
        }


        /// <summary>
        /// Attaches each schedule's Project and ProjectName by loading the referenced projects in
        /// batches of at most 500 ids, then matching them in memory. The list passed in is changed
        /// in place and also returned.
        /// </summary>
        private List<TaskSchedule> PopulateTaskScheduleProjects(List<TaskSchedule> taskSchedules)
        {
            // Each distinct non-zero ProjectId is collected once; a ProjectId of 0 is treated as
            // having no project, so such schedules are never looked up and keep their Project as
            // it was.
            List<int> projIds = taskSchedules.Where(ts => ts.ProjectId != 0).Select(ts => ts.ProjectId).Distinct().ToList();
            List<Project> projects = new List<Project>();
            // The batch count is the id count divided by 500, rounded up. For example 1203 ids
            // give 2.406, so Math.Ceiling makes 3 passes; no ids give 0 and no query runs.
            decimal loop = (decimal)projIds.Count / 500;
            for (int count = 0; count < Math.Ceiling(loop); count++)
            {
                // Skipping count times 500 ids leaves the ids not yet fetched; with 1203 ids the
                // third pass starts at index 1000 with 203 left.
                var remainingProjectIds = projIds.Skip(count * 500).ToList();

                // The take count is capped at what remains, so the last pass of the 1203-id
                // example takes 203 rather than 500.
                int takeCount = 500;
                if (takeCount > remainingProjectIds.Count)
                {
                    takeCount = remainingProjectIds.Count;
                }

                // Each pass runs one query for projects whose Id is in the current batch of up to
                // 500 ids and appends the results.
                projects.AddRange(_dbContext.Projects.Where(p => remainingProjectIds.Take(takeCount).ToArray().Contains(p.Id)));
            }

            foreach (TaskSchedule taskSchedule in taskSchedules)
            {
                Project project = null;
                try
                {
                    // SingleOrDefault gives null when no loaded project has this id and throws
                    // when more than one does; the throw is logged and the schedule is left
                    // without a project.
                    project = projects.SingleOrDefault(p => p.Id == taskSchedule.ProjectId);
                }
                catch (Exception ex)
                {
                    _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule Project.", ex);
                }

                // A schedule whose project was not found keeps its current Project and ProjectName
                // instead of having them cleared.
                if (project != null)
                {
                    taskSchedule.Project = project;
                    taskSchedule.ProjectName = project.Name;
                }
            }

            return taskSchedules;
        }

        /// <summary>
        /// This method retrieves TaskSchedules given a collection of Project IDs
        /// </summary>
        /// <param name="projectIds">List of project IDs</param>
        /// <returns></returns>
        public List<TaskSchedule> GetAllProjectTaskSchedules(IList<int> projectIds)
        {
            List<TaskSchedule> taskSchedules = new List<TaskSchedule>();
            try
            {
                // Matches on ProjectId alone: unlike the single-project overload this keeps
                // template rows, applies no ordering and attaches no projects.
                taskSchedules =
                  _dbContext.TaskSchedules.Where(ts => projectIds.ToList().Contains(ts.ProjectId)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(" + string.Join(",", projectIds) + "): An exception occured retrieving Task Schedules.", ex);
                return new List<TaskSchedule>();
            }

            return taskSchedules;
        }

        /// <summary>
        /// This method retrieves the non-template TaskSchedules of a single project
        /// </summary>
        /// <param name="projectId">The project ID</param>
        /// <returns></returns>
        public List<TaskSchedule> GetAllProjectTaskSchedules(int projectId)
        {
            try
            {
                // Returns this project's non-template schedules, newest NextRunTime first, without
                // attaching projects.
                return _dbContext.TaskSchedules.Where(ts => ts.ProjectId == projectId && ts.IsTemplate == false)
                   .OrderByDescending(ts => ts.NextRunTime).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(" + projectId + "): An exception occured retrieving Task Schedules.", ex);
                return new List<TaskSchedule>();
            }
        }


        public TaskSchedule GetTaskSchedule(
            int taskScheduleId
            )
        {
            try
            {
                // SingleOrDefault yields null for an unknown id and throws when several rows share
                // it; the caller sees null in both cases, the second after a logged error.
                return _dbContext.TaskSchedules.SingleOrDefault(s => s.Id == taskScheduleId);
            }
            catch (Exception ex)
            {
                _Log.Error("GetTaskSchedule(" + taskScheduleId + "): An exception occured retrieving Task Schedule.", ex);
                return null;
            }
        }

        /// <summary>
        /// This method returns the TaskSchedules matching a given set of schedule IDs
        /// </summary>
        /// <param name="scheduleIds"></param>
        /// <returns></returns>
        public IList<TaskSchedule> GetMatchingTaskSchedules(IList<int> scheduleIds)
        {
            try
            {
                // The first ToList loads every schedule row into memory and only then filters
                // against scheduleIds, so the work grows with the whole table rather than with the
                // size of the id list.
                return _dbContext.TaskSchedules.ToList().Where(s => scheduleIds.Contains(s.Id)).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetTaskSchedules(" + string.Join(",", scheduleIds) + "): An exception occured retrieving Task Schedules.", ex);
                return new List<TaskSchedule>();
            }
        }

        #endregion All Task Schedule Access Methods

        #region Insert Methods

        /// <summary>
        /// This method inserts a single Task Schedule entry into the TaskSchedules table.
        /// </summary>
        /// <param name="taskSchedule"></param>
        /// <returns></returns>
        public TaskSchedule Insert(TaskSchedule taskSchedule)
        {
            // The row is queued and committed at once through Save, and the same instance passed
            // in is returned; a failed submit is logged and rethrown by Save.
            _dbContext.TaskSchedules.InsertOnSubmit(taskSchedule);
            Save();
            return taskSchedule;
        }

        /// <summary>
        /// This method inserts a single Task Schedule Parameter into the scheduleParameters table.
        /// </summary>
        /// <param name="scheduleParameter">A complete scheduleParameter </param>
        public void Insert(TaskScheduleParameter scheduleParameter)
        {
            // Save commits this parameter together with anything else already queued on the
            // context.
            _dbContext.TaskScheduleParameters.InsertOnSubmit(scheduleParameter);
            Save();
        }

        #endregion Insert Methods

        #region Delete

        /// <summary>
        /// This method deletes a single TaskSchedule given its id and any time summaries 
        /// connected to it.
        /// </summary>
        /// <param name="taskScheduleId"></param>
        public void DeleteTaskSchedule(int taskScheduleId)
        {
            // An unknown id does nothing: no rows are queued, no Save runs and the cache is left
            // alone.
            TaskSchedule taskSchedule = _dbContext.TaskSchedules.SingleOrDefault(ts => ts.Id == taskScheduleId);
            if (taskSchedule != null)
            {
                // Queues deletion of the schedule's time summaries first, then its child rows in
                // the other tables, all in the same pending change set.
                var timeSummaries =
                    _dbContext.TaskScheduleTimeSummaries.Where(tts => tts.TaskScheduleId == taskSchedule.Id);
                foreach (TaskScheduleTimeSummary summary in timeSummaries)
                {
                    _dbContext.TaskScheduleTimeSummaries.DeleteOnSubmit(summary);
                }
                // Only sequence rows naming this schedule as ParentId are removed; rows naming it
                // as ChildId are left in place.
                var seqs = _dbContext.TaskSequences.Where(ts => ts.ParentId == taskSchedule.Id);
                foreach (TaskSequence seq in seqs)
                {
                    _dbContext.TaskSequences.DeleteOnSubmit(seq);
                }
                // Action and schedule parameters are reached through the schedule's own navigation
                // collections rather than by a separate query.
                foreach (TaskActionParameter postTaskParam in taskSchedule.TaskActionParameters)
                {
                    _dbContext.TaskActionParameters.DeleteOnSubmit(postTaskParam);
                }
                foreach (TaskScheduleParameter scheduleParam in taskSchedule.TaskScheduleParameters)
                {
                    _dbContext.TaskScheduleParameters.DeleteOnSubmit(scheduleParam);
                }

                // Child rows are submitted in their own Save before the schedule itself is
                // removed, so they are gone before the parent row is deleted. Save logs and
                // rethrows any failure, so the schedule is kept when its child rows could not be
                // removed.
                Save();

                _dbContext.TaskSchedules.DeleteOnSubmit(taskSchedule);
                Save();
            }
        }

        /// <summary>
        /// This method deletes all TaskScheduleParameters of a Task schedule
        /// </summary>
        /// <param name="taskScheduleId"></param>
        public void DeleteTaskScheduleParameters(int taskScheduleId)
        {
            // Deletes every parameter row of the schedule; when there are none, Save still runs
            // and still clears the cache entries.
            var taskScheduleParameters = _dbContext.TaskScheduleParameters.Where(tsp => tsp.TaskScheduleId == taskScheduleId);

            foreach (var taskScheduleParameter in taskScheduleParameters)
            {
                _dbContext.TaskScheduleParameters.DeleteOnSubmit(taskScheduleParameter);
            }
            Save();
        }

        /// <summary>
        /// This method deletes all task schedules connected to the given project.
        /// </summary>
        /// <param name="projectId"></param>
        public void DeleteProjectTaskSchedules(int projectId)
        {
            // The ids are read into a list before any deletion starts, then each schedule goes
            // through DeleteTaskSchedule, which submits twice per schedule. If a Save throws, the
            // loop stops and schedules deleted earlier stay deleted.
            List<int> taskSchedules =
                _dbContext.TaskSchedules.Where(ts => ts.ProjectId == projectId).Select(ts => ts.Id).ToList();

            foreach (int id in taskSchedules)
            {
                DeleteTaskSchedule(id);
            }
        }

        #endregion Delete

        #region Utility Methods

        /// <summary>
        /// Checks to see if the task is expected to run on the data given the tasks schedule.
        /// </summary>
        /// <param name="sched">The tasks schedule.</param>
        /// <param name="date">The date to check.</param>
        /// <returns>true if the task is expected to run on the date; otherwise false</returns>
        public bool WillTaskExecuteOnDay(TaskSchedule sched, DateTime date)
        {
            // Only a ScheduleOption equal to "TIMED", compared case-sensitively, can run on a day;
            // TimedScheduleType, by contrast, is compared in lower case below.
            if (sched.ScheduleOption != "TIMED")
            {
                return false;
            }
            if (sched.TimedScheduleType == null)
            {
                return false;
            }
            // Weekly: an empty DaysOfWeek means every day. Otherwise, for "Mon,Wed" and a date
            // falling on a Wednesday, "Wed" maps to 3, which equals (int)DayOfWeek.Wednesday, so
            // the result is true.
            if (sched.TimedScheduleType.ToLower() == "weekly")
            {
                if (string.IsNullOrEmpty(sched.DaysOfWeek))
                {
                    return true;
                }
                string[] days = sched.DaysOfWeek.Split(',');
                foreach (string day in days)
                {
                    if (_DaysOfWeek.ContainsKey(day))
                    {
                        if (_DaysOfWeek[day] == (int)date.DayOfWeek)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else if (sched.TimedScheduleType.ToLower() == "2weeks")
            {
                // Without a Starting value the two-week cycle has no anchor, so the day is never a
                // run day.
                if (sched.Starting == null)
                {
                    return false;
                }
                // Delta.Days counts whole days and the integer division truncates toward zero. A
                // date 15 or 20 days after Starting gives week 2, even, so it may run; 8 days
                // gives week 1 and does not. A date 3 days before Starting gives week 0 and may
                // run, while 8 days before gives -1, whose remainder -1 is not 0.
                TimeSpan delta = date - sched.Starting.Value;
                int deltaWeeks = delta.Days / 7;
                // In a qualifying week the same day-of-week test as the weekly case applies, with
                // an empty DaysOfWeek meaning any day.
                if ((deltaWeeks % 2) == 0)
                {
                    if (string.IsNullOrEmpty(sched.DaysOfWeek))
                    {
                        return true;
                    }
                    string[] days = sched.DaysOfWeek.Split(',');
                    foreach (string day in days)
                    {
                        if (_DaysOfWeek.ContainsKey(day))
                        {
                            if (_DaysOfWeek[day] == (int)date.DayOfWeek)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            else if (sched.TimedScheduleType.ToLower() == "3weeks")
            {
                // As with the two-week case, a missing Starting value makes every day a non-run
                // day.
                if (sched.Starting == null)
                {
                    return false;
                }
                TimeSpan delta = date - sched.Starting.Value;
                // With a three-week cycle, 21 days after Starting gives week 3, remainder 0, so it
                // may run; 10 days gives week 1 and 45 days gives week 6, which also qualifies.
                int deltaWeeks = delta.Days / 7;
                if ((deltaWeeks % 3) == 0)
                {
                    if (string.IsNullOrEmpty(sched.DaysOfWeek))
                    {
                        return true;
                    }
                    string[] days = sched.DaysOfWeek.Split(',');
                    foreach (string day in days)
                    {
                        if (_DaysOfWeek.ContainsKey(day))
                        {
                            if (_DaysOfWeek[day] == (int)date.DayOfWeek)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            else if (sched.TimedScheduleType.ToLower() == "monthly")
            {
                // Monthly: an empty DaysOfMonth means every day. Otherwise each comma-separated
                // entry is parsed as a day number, so "1,15" runs on the 1st and 15th, entries
                // that do not parse are skipped, and 31 never matches in a 30-day month.
                if (string.IsNullOrEmpty(sched.DaysOfMonth))
                {
                    return true;
                }
                string[] dates = sched.DaysOfMonth.Split(',');
                foreach (string strDay in dates)
                {
                    int day = -1;
                    if (int.TryParse(strDay, out day))
                    {
                        if (date.Day == day)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else
            {
                // Any other TimedScheduleType is logged and treated as not running.
                _Log.Error("Unexpected ScheduleType: " + sched.TimedScheduleType);
                return false;
            }
        }

        #endregion Utility Methods

        #region Reporting Queries

        /// <summary>
        /// Builds a reporting query of non-template schedules limited to what this user may see.
        /// The returned query is deferred, so the try below only covers building it; a failure
        /// while the caller enumerates it surfaces at the caller.
        /// </summary>
        public IQueryable<TaskScheduleOdata> GetAllTaskSchedulesForReporting(int userId)
        {
            try
            {
                // An unknown user gets an empty query rather than an error.
                var user = _dbContext.RevitUsers.FirstOrDefault(ru => ru.Id == userId);
                if (user == null)
                {
                    // user doesn't exist
                    return Enumerable.Empty<TaskScheduleOdata>().AsQueryable();
                }

                // if the user is an administrator just return all task schedules
                if (user.IsAdministrator)
                {
                    // Administrators see every non-template schedule, whatever its project,
                    // including those with no project.
                    return _dbContext.TaskSchedules.Where(ts => ts.IsTemplate == false).Select(ts => new TaskScheduleOdata
                    {
                        Id = ts.Id,
                        Name = ts.Name,
                        Enabled = ts.Enabled,
                        TaskType = ts.TaskType,
                        Scope = ts.Scope,
                        Target = ts.Target,
                        ProjectId = ts.ProjectId,
                        ScheduleOption = ts.ScheduleOption,
                        ScheduleTime = ts.ScheduleTime,
                        LastRunTime = ts.LastRunTime,
                        NextRunTime = ts.NextRunTime,
                        ManualLaunchable = ts.ManualLaunchable,
                        EmailNotification = ts.EmailNotification,
                        AdministratorRequired = ts.AdministratorRequired,
                        Notes = ts.Notes,
                        Priority = ts.Priority,
                        DaysOfWeek = ts.DaysOfWeek,
                        PostTaskActionType = ts.PostTaskActionType,
                        OnlyOnChange = ts.OnlyOnChange,
                        LastModified = ts.LastModified,
                        TimedScheduleType = ts.TimedScheduleType,
                        DaysOfMonth = ts.DaysOfMonth,
                        TaskTemplateId = ts.TaskTemplateId,
                        IsTemplate = ts.IsTemplate,
                        Starting = ts.Starting,
                        SpecificUserCredentials = ts.SpecificUserCredentials,
                        Username = ts.Username,
                        Password = ts.Password,
                        ManualTarget = ts.ManualTarget,
                        WebTriggerId = ts.WebTriggerId,
                        TriggerType = ts.TriggerType,
                        CreatedBy = ts.CreatedBy,
                        CreatedOn = ts.CreatedOn,
                        LastModifiedBy = ts.LastModifiedBy,
                        Ending = ts.Ending
                    });
                }

                // Project coordinators also reach every active project not marked secure; other
                // users start from an empty set.
                var projects = user.IsProjectCoordinator ? _dbContext.Projects.Where(p => !p.IsSecure && p.Active) : Enumerable.Empty<Project>().AsQueryable();

                // Adds active projects where the user has a direct project membership row.
                var accessibleThroughProjectAccounts = _dbContext.ProjectRevitUsers
                    .Where(pru => pru.RevitUserId == userId && pru.Project.Active).Select(pru => pru.Project);

                // Projects reached through the user's groups come from loaded navigation
                // collections and are filtered in memory, keeping active projects only and
                // skipping group links with no project.
                var accessibleThroughProjectGroup = user.UserGroupRevitUsers
                    .SelectMany(ugru => ugru.UserGroup.UserGroupProjects).Where(ugp => ugp.Project != null && ugp.Project.Active).Select(ugp => ugp.Project);

                // AsEnumerable switches to in-memory evaluation so the database results can be
                // combined with the group projects; the result is a distinct list of project ids.
                var accessibleProjectIds = projects
                    .Union(accessibleThroughProjectAccounts).AsEnumerable()
                    .Union(accessibleThroughProjectGroup)
                    .Select(p => p.Id).Distinct().ToList();

                // Non-administrators see only non-template schedules whose ProjectId is in the
                // reachable id list, mapped field by field into the reporting shape.
                return _dbContext.TaskSchedules.Where(ts => ts.IsTemplate == false && accessibleProjectIds.Contains(ts.ProjectId)).Select(ts => new TaskScheduleOdata
                {
                    Id = ts.Id,
                    Name = ts.Name,
                    Enabled = ts.Enabled,
                    TaskType = ts.TaskType,
                    Scope = ts.Scope,
                    Target = ts.Target,
                    ProjectId = ts.ProjectId,
                    ScheduleOption = ts.ScheduleOption,
                    ScheduleTime = ts.ScheduleTime,
                    LastRunTime = ts.LastRunTime,
                    NextRunTime = ts.NextRunTime,
                    ManualLaunchable = ts.ManualLaunchable,
                    EmailNotification = ts.EmailNotification,
                    AdministratorRequired = ts.AdministratorRequired,
                    Notes = ts.Notes,
                    Priority = ts.Priority,
                    DaysOfWeek = ts.DaysOfWeek,
                    PostTaskActionType = ts.PostTaskActionType,
                    OnlyOnChange = ts.OnlyOnChange,
                    LastModified = ts.LastModified,
                    TimedScheduleType = ts.TimedScheduleType,
                    DaysOfMonth = ts.DaysOfMonth,
                    TaskTemplateId = ts.TaskTemplateId,
                    IsTemplate = ts.IsTemplate,
                    Starting = ts.Starting,
                    SpecificUserCredentials = ts.SpecificUserCredentials,
                    Username = ts.Username,
                    Password = ts.Password,
                    ManualTarget = ts.ManualTarget,
                    WebTriggerId = ts.WebTriggerId,
                    TriggerType = ts.TriggerType,
                    CreatedBy = ts.CreatedBy,
                    CreatedOn = ts.CreatedOn,
                    LastModifiedBy = ts.LastModifiedBy,
                    Ending = ts.Ending
                });
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule.", ex);
                return Enumerable.Empty<TaskScheduleOdata>().AsQueryable();
            }
        }

        /// <summary>
        /// Builds a per-user reporting query of task rows, using the same user lookup and project
        /// reach as the schedule report, and returns it deferred in the same way.
        /// </summary>
        public IQueryable<TaskOdata> GetAllTasksForReporting(int userId)
        {
            try
            {
                var user = _dbContext.RevitUsers.FirstOrDefault(ru => ru.Id == userId);
                if (user == null)
                {
                    // user doesn't exist
                    return Enumerable.Empty<TaskOdata>().AsQueryable();
                }

                // if the user is an administrator just return all tasks
                if (user.IsAdministrator)
                {
                    // Administrators see every task row, with no filter on schedule or project.
                    return _dbContext.Tasks.Select(task => new TaskOdata
                    {
                        Id = task.Id,
                        RevitUserId = task.RevitUserId,
                        TypeName = task.TypeName,
                        Scope = task.Scope,
                        Target = task.Target,
                        Status = task.Status,
                        DateCreated = task.DateCreated,
                        DateCompleted = task.DateCompleted,
                        Priority = task.Priority,
                        Processor = task.Processor,
                        ErrorMessage = task.ErrorMessage,
                        Server = task.Server,
                        DefinitionId = task.DefinitionId,
                        StartDate = task.StartDate,
                        Name = task.Name,
                        ProjectId = task.ProjectId,
                        LogFile = task.LogFile,
                        TaskProcessId = task.TaskProcessId,
                        FileLoadTime = task.FileLoadTime,
                        ErrorType = task.ErrorType,
                        OutputFileCount = task.OutputFileCount,
                        ParentId = task.ParentId,
                        ProcessingApplication = task.ProcessingApplication,
                        ExternalJobTime = task.ExternalJobTime,
                        ExternalJobData = task.ExternalJobData,
                        SpecificUserCredentials = task.SpecificUserCredentials,
                        Username = task.Username,
                        Password = task.Password,
                        OutputRootFolder = task.OutputRootFolder,
                        IsLocal = task.IsLocal,
                        ErrorNumber = task.ErrorNumber,
                        DateClaimed = task.DateClaimed,
                        LaunchedByType = task.LaunchedByType,
                        RetryCount = task.RetryCount
                    });
                }

                // Project reach is computed exactly as in GetAllTaskSchedulesForReporting:
                // coordinator projects, direct memberships and group projects, active only.
                var projects = user.IsProjectCoordinator ? _dbContext.Projects.Where(p => !p.IsSecure && p.Active) : Enumerable.Empty<Project>().AsQueryable();

                var accessibleThroughProjectAccounts = _dbContext.ProjectRevitUsers
                    .Where(pru => pru.RevitUserId == userId && pru.Project.Active).Select(pru => pru.Project);

                var accessibleThroughProjectGroup = user.UserGroupRevitUsers
                    .SelectMany(ugru => ugru.UserGroup.UserGroupProjects).Where(ugp => ugp.Project != null && ugp.Project.Active).Select(ugp => ugp.Project);

                var accessibleProjectIds = projects
                    .Union(accessibleThroughProjectAccounts).AsEnumerable()
                    .Union(accessibleThroughProjectGroup)
                    .Select(p => p.Id).Distinct().ToList();

                // The reachable projects are first turned into the ids of their non-template
                // schedules, read into memory.
                var taskSchedules = _dbContext.TaskSchedules.Where(ts => ts.IsTemplate == false && accessibleProjectIds.Contains(ts.ProjectId))
                    .Select(ts => ts.Id).Distinct().ToList();

                // A task is visible when its DefinitionId is one of those schedule ids, so tasks
                // are linked to projects only through their defining schedule.
                return _dbContext.Tasks.Where(t => taskSchedules.Contains(t.DefinitionId)).Select(task => new TaskOdata
                {
                    Id = task.Id,
                    RevitUserId = task.RevitUserId,
                    TypeName = task.TypeName,
                    Scope = task.Scope,
                    Target = task.Target,
                    Status = task.Status,
                    DateCreated = task.DateCreated,
                    DateCompleted = task.DateCompleted,
                    Priority = task.Priority,
                    Processor = task.Processor,
                    ErrorMessage = task.ErrorMessage,
                    Server = task.Server,
                    DefinitionId = task.DefinitionId,
                    StartDate = task.StartDate,
                    Name = task.Name,
                    ProjectId = task.ProjectId,
                    LogFile = task.LogFile,
                    TaskProcessId = task.TaskProcessId,
                    FileLoadTime = task.FileLoadTime,
                    ErrorType = task.ErrorType,
                    OutputFileCount = task.OutputFileCount,
                    ParentId = task.ParentId,
                    ProcessingApplication = task.ProcessingApplication,
                    ExternalJobTime = task.ExternalJobTime,
                    ExternalJobData = task.ExternalJobData,
                    SpecificUserCredentials = task.SpecificUserCredentials,
                    Username = task.Username,
                    Password = task.Password,
                    OutputRootFolder = task.OutputRootFolder,
                    IsLocal = task.IsLocal,
                    ErrorNumber = task.ErrorNumber,
                    DateClaimed = task.DateClaimed,
                    LaunchedByType = task.LaunchedByType,
                    RetryCount = task.RetryCount
                });
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskSchedules(): An exception occured retrieving Task Schedule.", ex);
                return Enumerable.Empty<TaskOdata>().AsQueryable();
            }
        }

        #endregion Reporting Queries

        #region Cache

        /// <summary>
        /// After every successful submit, all cache entries whose key contains
        /// "TaskManagementViewModel_userID_" are removed. Errors are logged and rethrown, so
        /// callers learn that the save failed.
        /// </summary>
        public void Save()
        {
            try
            {
                // The cache entries are removed only after SubmitChanges succeeds; when it throws,
                // they stay and the exception is logged and rethrown.
                _dbContext.SubmitChanges();
                _memoryCache.DeleteItemsWithPartialKey("TaskManagementViewModel_userID_");
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating the database", ex);
                throw;
            }
        }

        public void Dispose()
        {
            // Disposes the context in both construction paths, including a context the caller
            // passed in.
            _dbContext.Dispose();
        }
        #endregion
        #region Bulk Operations

        /// <summary>
        /// Counts how many of the given schedule ids appear as ChildId in TaskSequence, counting
        /// each id once however many sequences name it; these are the ids DeleteTaskSchedules would
        /// leave in place.
        /// </summary>
        public int CountTaskScheduleReferences(IEnumerable<int> taskSchedules)
        {
            // The ids are joined with ", " to form the body of the SQL IN list, so ids 4, 9 and 12
            // give "4, 9, 12".
            string taskScheduleString = string.Join(", ", taskSchedules);

            string query =
                "SELECT COUNT(DISTINCT ChildId) FROM TaskSequence WHERE ChildId IN (" + taskScheduleString + ")";
            string connString = DatabaseConnectionStrings.DatabaseConnectionString;
            DataRow singleRow = DatabaseHelper.ExecuteSingleGetQuery(connString, query, true);

            int childrenCount = 0;

            // COUNT returns a number; the result defaults to 0 when the column value is null.
            if (singleRow[0] != null)
            {
                childrenCount = Convert.ToInt32(singleRow[0]);
            }

            return childrenCount;
        }

        /// <summary>
        /// Deletes schedules and their time summaries, action parameters and schedule parameters in
        /// one SQL transaction, child tables first and the schedule rows last.
        /// </summary>
        public void DeleteTaskSchedules(IEnumerable<int> taskSchedules)
        {
            string taskScheduleString = string.Join(", ", taskSchedules);

            // Every statement excludes ids that appear as any ChildId in TaskSequence, so a
            // schedule used as a sequence child keeps its own row and all its child rows, while
            // the other ids are deleted.
            string query = @"
                BEGIN TRANSACTION

                DELETE FROM TaskScheduleTimeSummary 
                WHERE TaskScheduleId IN (" + taskScheduleString + @")
                AND TaskScheduleId NOT IN (SELECT ChildId from TaskSequence);

                DELETE FROM TaskActionParameter 
                WHERE TaskScheduleId IN (" + taskScheduleString + @")
                AND TaskScheduleId NOT IN (SELECT ChildId from TaskSequence);

                DELETE FROM TaskScheduleParameter 
                WHERE TaskScheduleId IN (" + taskScheduleString + @")
                AND TaskScheduleId NOT IN (SELECT ChildId from TaskSequence);

                DELETE FROM TaskSchedules 
                WHERE Id IN (" + taskScheduleString + @")
                AND Id NOT IN (SELECT ChildId from TaskSequence);

                COMMIT;
            ";

            string connString = DatabaseConnectionStrings.DatabaseConnectionString;

            DatabaseHelper.ExecuteWriteQuery(connString, query);

            // The context is bypassed here, so the cache entries are removed explicitly after the
            // write.
            _memoryCache.DeleteItemsWithPartialKey("TaskManagementViewModel_userID_");

        }

        public void SearchAndReplaceParameterValue(IEnumerable<int> taskScheduleParameterIds, string searchFor,
            string replaceWith)
        {
            // Uses SQL REPLACE to swap every occurrence of searchFor inside Value, only in the
            // listed parameter rows.
            string taskParameterString = string.Join(", ", taskScheduleParameterIds);
            // A null search or replace text becomes empty, and each single quote is doubled so the
            // text fits inside its SQL string literal; for example it's becomes it''s.
            string safeSearchFor = (searchFor ?? string.Empty).Replace("'", "''");
            string safeReplaceWith = (replaceWith ?? string.Empty).Replace("'", "''");

            string query = @"
                UPDATE TaskScheduleParameter
                    SET Value = REPLACE(Value, '" + safeSearchFor + @"', '" + safeReplaceWith + @"')
                WHERE Id IN (" + taskParameterString + @")
            ";

            string connString = DatabaseConnectionStrings.DatabaseConnectionString;

            DatabaseHelper.ExecuteWriteQuery(connString, query);

            // The context is bypassed, so the cache entries are removed explicitly once the write
            // returns.
            _memoryCache.DeleteItemsWithPartialKey("TaskManagementViewModel_userID_");

        }

        /// <summary>
        /// Overwrites the whole Value of each listed parameter row with replaceWith, where null
        /// becomes an empty string and single quotes are doubled as above.
        /// </summary>
        public void ReplaceParameterValue(IEnumerable<int> taskScheduleParameterIds, string replaceWith)
        {
            string taskParameterString = string.Join(", ", taskScheduleParameterIds);
            string safeReplaceWith = (replaceWith ?? string.Empty).Replace("'", "''");

            string query = @"
                UPDATE TaskScheduleParameter
                    SET Value = '" + safeReplaceWith + @"'
                WHERE Id IN (" + taskParameterString + @"); 
            ";

            string connString = DatabaseConnectionStrings.DatabaseConnectionString;

            DatabaseHelper.ExecuteWriteQuery(connString, query);

            // As with the other bulk writes, the cache entries are cleared only after
            // ExecuteWriteQuery returns.
            _memoryCache.DeleteItemsWithPartialKey("TaskManagementViewModel_userID_");

        }

        /// <summary>
        /// Removes a schedule's post-task action: the type is cleared and every action parameter
        /// row is deleted, all committed in one Save.
        /// </summary>
        public void ClearPostTaskActions(int taskScheduleId)
        {
            TaskSchedule taskSchedule =
                _dbContext.TaskSchedules.FirstOrDefault(ts => ts.Id == taskScheduleId);
            if (taskSchedule == null)
            {
                // An unknown id raises ApplicationException instead of returning quietly.
                throw new ApplicationException("Task Schedule Id " + taskScheduleId + " was not found!");
            }

            taskSchedule.PostTaskActionType = null;
            foreach (var taskParameter in taskSchedule.TaskActionParameters)
            {
                _dbContext.TaskActionParameters.DeleteOnSubmit(taskParameter);
            }

            Save();

        }

        /// <summary>
        /// This method searches for an existing post task action of the correct type
        /// then updates the parameter values accordingly
        /// </summary>
        /// <param name="taskScheduleId"></param>
        /// <param name="postTaskAction"></param>
        /// <param name="paramVals">Dictionary of Parameters and their associated values</param>
        public void UpdatePostTaskActions(int taskScheduleId, string postTaskAction, IDictionary<string, string> paramVals)
        {
            // Sets the post-task action type and merges paramVals into the schedule's action
            // parameters. Parameters not named in paramVals are kept unchanged, and all changes
            // commit together in the single Save at the end.
            TaskSchedule taskSchedule =
                _dbContext.TaskSchedules.FirstOrDefault(ts => ts.Id == taskScheduleId);

            if (taskSchedule == null)
            {
                // An unknown id raises ApplicationException before anything is changed.
                throw new ApplicationException("Task Schedule Id " + taskScheduleId + " was not found!");
            }

            taskSchedule.PostTaskActionType = postTaskAction;

            // A snapshot of the existing parameters is matched against, so rows inserted during
            // this loop are not in it.
            List<TaskActionParameter> taskParams = taskSchedule.TaskActionParameters.ToList();

            foreach (var keyVal in paramVals)
            {
                // Names are matched case-insensitively through ToUpper, so a key "Path" updates an
                // existing "PATH" row.
                TaskActionParameter taskParam = taskParams.FirstOrDefault(p => p.ParameterName.ToUpper() == keyVal.Key.ToUpper());

                if (taskParam != null)
                {
                    // An existing row gets only its value changed and keeps its stored ActionType.
                    taskParam.ParameterValue = keyVal.Value;
                }
                else
                {
                    // A name with no existing row becomes a new parameter tagged with the new
                    // action type.
                    var newTaskParam = new TaskActionParameter()
                    {
                        TaskScheduleId = taskScheduleId,
                        ActionType = postTaskAction,
                        ParameterName = keyVal.Key,
                        ParameterValue = keyVal.Value
                    };

                    _dbContext.TaskActionParameters.InsertOnSubmit(newTaskParam);
                }
            }

            Save();

        }

        /// <summary>
        /// Bulk updates the OnlyOnChange property for all task schedules
        /// </summary>
        /// <param name="onlyOnChange">The value to set for all task schedules</param>
        /// <returns>Number of task schedules updated</returns>
        public int BulkUpdateOnlyOnChange(bool onlyOnChange)
        {
            // Sets OnlyOnChange on every schedule whose ScheduleOption equals "Timed" and whose
            // current value differs, then returns how many were changed.
            try
            {
                // Get task schedules that need updating
                var taskSchedulesToUpdate = _dbContext.TaskSchedules
                    .Where(ts => ts.ScheduleOption != null
                                 && ts.ScheduleOption == "Timed"
                                 && ts.OnlyOnChange != onlyOnChange)
                    .ToList();

                // When no schedule differs, nothing is submitted and 0 is returned.
                if (taskSchedulesToUpdate.Count == 0)
                {
                    _Log.Debug("BulkUpdateOnlyOnChange: No task schedules need to be updated");
                    return 0;
                }

                _Log.Debug($"BulkUpdateOnlyOnChange: Updating {taskSchedulesToUpdate.Count} task schedule(s)");

                // Update all task schedules
                foreach (var taskSchedule in taskSchedulesToUpdate)
                {
                    // Only rows that differ were loaded, so the returned count equals the number
                    // of rows this call changes.
                    taskSchedule.OnlyOnChange = onlyOnChange;
                }

                // Commit changes to database
                _dbContext.SubmitChanges();

                _Log.Debug($"BulkUpdateOnlyOnChange: Successfully committed {taskSchedulesToUpdate.Count} update(s)");

                return taskSchedulesToUpdate.Count;
            }
            catch (Exception ex)
            {
                _Log.Error($"BulkUpdateOnlyOnChange: Error updating task schedules to OnlyOnChange = {onlyOnChange}", ex);
                // Any failure, including one from SubmitChanges, is logged with the requested
                // value and rethrown to the caller.
                throw;
            }
        }
    }
    #endregion
}
