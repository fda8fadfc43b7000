/*
 * SOAP web methods let a task processor fetch its pending tasks and then claim them.
 * RequestMyTasks checks the license and service token and resolves the processor by server and
 * name, or every processor on the server when no name is given. If that lookup throws, it cleans
 * the task servers and retries once. It then loads each processor's current tasks, batch-loads
 * their projects, schedules, children and parameters, and builds one WebTask per task. ClaimTasks
 * and ClaimTasks2 mark each available top-level task and its children as Processing under
 * "server\name" and the caller's process id, and return the claimed ids. The private helpers keep
 * office fallback rules and the ids of fallback-enabled projects in the process-wide MemoryCache
 * for five minutes, and CheckForAFallbackOffice uses those rules to decide whether a task has
 * waited long enough.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using CentralServerWebServices.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Globals;
using System.Web.Services.Protocols;
using CentralServerWebServices.Models.SOAP;
using System.Xml;
using AdministratorConsole.Core.Helpers;
using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using System.Runtime.Caching;

namespace CentralServerWebServices
{
    public partial class TaskService : System.Web.Services.WebService
    {
        /// <summary>
        /// Gets a Dictionary of MainOfficeId, OfficeFallbacks for a MainOffice.
        /// This function will cache Fallbacks for 5 minutes.
        /// </summary>
        private Dictionary<int?, List<OfficeFallback>> GetFallbacksPerOffice(OfficeFallbackRepository officeFallbackRepository)
        {
            // MemoryCache.Default is shared by the whole process, so one cached map serves every
            // request until it expires. Two requests that miss at the same moment both query the
            // repository, and the later Set replaces the earlier entry.
            ObjectCache cache = MemoryCache.Default;
            // The "as" cast yields null both when the key is absent or expired and when the entry
            // is of another type, so either case reloads from the repository.
            Dictionary<int?, List<OfficeFallback>> allFallbacks = cache["office-fallbacks"] as Dictionary<int?, List<OfficeFallback>>;
            if (allFallbacks == null)
            {
                _Log.Info("Cache was empty querying for office fallbacks.");

                // The expiration is absolute, five minutes after the reload, and reads do not
                // extend it. Changed fallback rows therefore show up within five minutes at most.
                CacheItemPolicy policy = new CacheItemPolicy()
                {
                    AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(5.0))
                };

                // Materializing the rows once lets the grouping and the null-office filter below
                // work on the same snapshot with a single repository call.
                var officeFallbacks = officeFallbackRepository.GetAll().ToList();

                // Rows are grouped into one list per main office, and rows without a main office
                // are left out here. Example: rows A(main 3), B(main 3), C(main null) give {3: [A,
                // B]}, and C goes into the -1 entry added next.
                allFallbacks = officeFallbacks
                        .Where(of => of.MainOfficeId != null)
                        .GroupBy(of => of.MainOfficeId)
                        .ToDictionary(of => of.Key, of => of.ToList());

                // Rules with no main office are stored under key -1, which is the key
                // CheckForAFallbackOffice uses for projects without an OfficeId. The entry is
                // added even when its list is empty.
                allFallbacks.Add(-1, officeFallbacks.Where(of => of.MainOfficeId == null).ToList());

                // The cache holds the same dictionary instance that every caller gets back, so
                // callers must not modify it.
                cache.Set("office-fallbacks", allFallbacks, policy);
            }

            return allFallbacks;
        }

        /// <summary>
        /// Returns a HashSet with the ProjectIds of the Projects that have the UseOfficeFallbacks property set to "true".
        /// </summary>
        /// <returns>Returns a HashSet with the ProjectIds of the Projects that have the UseOfficeFallbacks property set to "true".</returns>
        private HashSet<int> GetProjectsWithFallbacksEnabled()
        {
            ObjectCache cache = MemoryCache.Default;
            // This follows the same cache pattern as the fallback map: a missing, expired or
            // wrongly typed entry triggers a reload.
            HashSet<int> projectIds = cache["projects-with-fallbacks"] as HashSet<int>;

            if (projectIds == null)
            {
                _Log.Info("Cache was empty querying for projects with fallbacks enabled.");

                CacheItemPolicy policy = new CacheItemPolicy()
                {
                    AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(5.0))
                };

                // The query selects projects whose UseOfficeFallbacks setting equals the string
                // 'true'. Any other value, or a project with no such row, leaves the project out
                // of the set.
                string query = "SELECT [ProjectId] FROM [SelvaTia].[dbo].[ProjectSetting] WHERE [Name] = 'UseOfficeFallbacks' AND [Value] = 'true'";

                // Field<int> throws on a DBNull ProjectId. The HashSet collapses duplicate rows
                // and gives constant-time membership tests to callers.
                projectIds = new HashSet<int>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, query).AsEnumerable().Select(p => p.Field<int>("ProjectId")));
                
                // This entry also expires five minutes after the reload, independent of the
                // fallback map's expiry.
                cache.Set("projects-with-fallbacks", projectIds, policy);
            }

            return projectIds;
        }

        /// <summary>
        /// Checks for MinutesToWait to assign the Task to another Office.
        /// </summary>
        private bool CheckForAFallbackOffice(Task task, Project proj, TaskProcessor taskProcessor, Dictionary<int?, List<OfficeFallback>> allFallbacks)
        {
            // Key selection: a project with OfficeId 7 looks up key 7, and one without an office
            // looks up the -1 bucket built by GetFallbacksPerOffice. proj must be non-null,
            // because OfficeId is read directly.
            int? projOfficeId;
            projOfficeId = null;
            if (proj.OfficeId != null)
            {
                projOfficeId = new int?((proj.OfficeId.Value));
            }
            else
            {
                projOfficeId = new int?(-1);
            }
            // Without an entry for this office there are no fallback rules, and the task is not
            // brought.
            if (projOfficeId != null && allFallbacks.ContainsKey(new int?((projOfficeId.Value))))
            {
                // Only the first matching rule in list order counts. A rule with a null
                // FallbackOfficeId matches any processor; any other rule must name this
                // processor's office.
                var fallback = allFallbacks[new int?((projOfficeId.Value))].FirstOrDefault(f => (f.FallbackOfficeId == null) || (f.FallbackOfficeId == taskProcessor.OfficeId));
                // If no fallback is found return false.
                if (fallback == null)
                {
                    return false;
                }
                // Example: a task created at 10:00 with MinutesToWait 30 is brought at 10:31
                // (10:30 < 10:31) but not at exactly 10:30, because the comparison is strict.
                // DateTime.Now is local time, so DateCreated must be local too.
                if (task.DateCreated.AddMinutes(fallback.MinutesToWait) < DateTime.Now)
                {
                    // bring the task. Enough time has passed.
                    return true;
                }
                // do not bring the task. Enough time has not passed.
                return false;
            }
            else
            {
                // do not bring the task.
                return false;
            }
        }
        

        /// <summary>
        /// Returns the built WebTasks of one named processor, or of all processors on the server.
        /// It returns null, not an empty array, when both the processor lookup and its cleanup
        /// retry fail.
        /// </summary>
        [WebMethod]
        public WebTask[] RequestMyTasks(string serviceToken, string server, string name)
        {            
            // check to see if license is valid
            if (!LicensingHelper.LicenseAvailable)
            {
                // The license is checked before the token, so an unlicensed server answers with
                // InvalidLicense whatever token is sent.
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            // check to see if this service token can call into the datasercie
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            // The repositories are created before the try so that the finally block disposes every
            // one on each exit path, including the null return and thrown faults.
            SkyscraperProjectService skyscraperService = new SkyscraperProjectService(DatabaseConnectionStrings.DatabaseConnectionString);
            TaskProcessorDataRepository taskProcessorRepo = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            TaskScheduleDataRepository scheduleRepo = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            TasksDataRepository taskRepo = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            TaskParameterDataRepository parameterRepo = new TaskParameterDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            ProjectDataRepository projRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            TaskLogDataRepository taskLogRepo = new TaskLogDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            try
            {
                _Log.Debug("Retrieving task processor");
                // A mutable empty list lets the named branch Add one processor, while the unnamed
                // branch replaces the list entirely.
                IList<TaskProcessor> taskProcessors = new List<TaskProcessor>();
                try
                {
                    if (!string.IsNullOrEmpty(name)) // SharedTaskProcessorInstancesPlugin class instances do not have a name.
                    {
                        // GetTaskProcessor may return null. Nulls are filtered out below rather
                        // than treated as errors here.
                        taskProcessors.Add(taskProcessorRepo.GetTaskProcessor(server, name));
                    }
                    else
                    {
                        taskProcessors = taskProcessorRepo.GetAllTaskProcessors(server);
                    }
                }
                catch (Exception exception)
                {
                    _Log.Error($"RequestMyTasks({server}, {name}): An exception occured retrieving the processor", exception);
                    // Recovery step: CleanTaskServers runs for this server and name, then the
                    // lookup is retried exactly once. Because the first attempt threw, nothing had
                    // been added to the list yet.
                    TaskProcessorService taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    try
                    {
                        taskProcessorService.CleanTaskServers(server, name);
                        if (!string.IsNullOrEmpty(name)) // SharedTaskProcessorInstancesPlugin class instances do not have a name.
                        {
                            taskProcessors.Add(taskProcessorRepo.GetTaskProcessor(server, name));
                        }
                        else
                        {
                            taskProcessors = taskProcessorRepo.GetAllTaskProcessors(server);
                        }
                    }
                    catch (Exception ex)
                    {
                        _Log.Error($"RequestMyTasks({server}, {name}): An exception occured cleaning task processors", ex);
                        // A failed retry ends the request with null. The finally block still
                        // disposes the repositories.
                        return null;
                    }
                }

                _Log.Debug("Removing null task processor");
                // Once nulls are removed, an empty list means no usable processor, which leads to
                // the TaskProcessorUnavailable fault below.
                taskProcessors = taskProcessors.Where(tp => tp != null).ToList();

                List<WebTask> tasks = new List<WebTask>();
                if (taskProcessors.Count > 0)
                {
                    _Log.Debug("Task processor retrieved");
                    foreach (var tp in taskProcessors)
                    {

                        _Log.Debug($"Retrieving webTasks for processor: {tp.Name}");
                        // Tasks are fetched per processor using that processor's own server and
                        // name, so with several processors the results are concatenated.
                        Task[] availableTasks = taskRepo.GetMyCurrentTasks(tp.Server, tp.Name);
                        if (availableTasks != null && availableTasks.Length > 0)
                        {
                            _Log.Debug($"{availableTasks.Length} webTasks retrieved");
                            // Example: tasks with ProjectId 5, 5, null and 8 give [5, 8], so each
                            // project is loaded once.
                            List<int> projIds = availableTasks.Select(t => t.ProjectId).Where(t => t.HasValue).Distinct().Select(t => t.Value).ToList();
                            // Projects that are not returned are just missing from the map; the
                            // lookup below leaves proj null for them.
                            Dictionary<int, Project> projects = projRepo.GetAllProjects(projIds, false).ToDictionary(p => p.Id, p => p);

                            List<int> taskTypeIds = availableTasks.Select(t => t.DefinitionId).Distinct().ToList();
                            // Schedules, children and parameters are each loaded in one batch for
                            // all tasks of this processor, then filtered per task inside the loop
                            // instead of queried per task.
                            IList<TaskSchedule> allSchedules = scheduleRepo.GetMatchingTaskSchedules(taskTypeIds);

                            var plugins = tp.TaskPlugins.ToList();
                            var allChildren = taskRepo.GetAllChildTasks(availableTasks);
                            var allParametersForBigLoop = parameterRepo.GetAll(availableTasks.Select(t => t.Id).ToList());

                            _Log.Debug("Buidling web webTasks");

                            foreach (var task in availableTasks)
                            {
                                // if the task scopt is for server only - make sure this task processor can use it 
                                if (task.Scope.ToUpper() == "SERVER" && !task.CanBeProcessedByTaskServer(tp.Server)) continue;

                                // proj stays null when the task has no project or its project was
                                // not loaded, and BuildTask then receives null.
                                Project proj = null;
                                if (task.ProjectId != null)
                                {
                                    if (projects.ContainsKey(task.ProjectId.Value))
                                    {
                                        proj = projects[task.ProjectId.Value];
                                    }
                                }

                                WebTask webTask;
                                try
                                {
                                    // Each task gets only the ids of children whose ParentId is
                                    // its Id, and only parameters with its TaskId. Each filter
                                    // scans the whole batch list once per task.
                                    webTask = WebTaskHelper.BuildTask(
                                        skyscraperService,
                                        taskRepo,
                                        taskLogRepo,
                                        task,
                                        proj,
                                        Properties.Settings.Default.RevitFileFallbackVersion,
                                        allSchedules,
                                        plugins,
                                        allChildren.Where(t => t.ParentId == task.Id).Select(t => t.Id).ToList(),
                                        allParametersForBigLoop.Where(tparam => tparam.TaskId == task.Id).ToList());
                                }
                                catch (Exception ex)
                                {
                                    _Log.Error("BuildTask(): Exception while building task", ex);
                                    // One task that fails to build aborts the whole request with a
                                    // DataError fault. Because it is a SoapException, the outer
                                    // catch rethrows it unchanged.
                                    throw new SoapException("Error Building. See Server Logs for more details.", new XmlQualifiedName("DataError"));
                                }

                                // A null build result is left out of the array without any error.
                                if (webTask != null)
                                {
                                    tasks.Add(webTask);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This fault is thrown inside the try and passes through the SoapException
                    // catch with its fault code intact.
                    throw new SoapException($"RequestMyTasks({server}, {name}): Task Processor Unavailable", new XmlQualifiedName("TaskProcessorUnavailable"));
                }

                return tasks.ToArray();
            }
            catch (SoapException)
            {
                // Rethrowing keeps the specific fault codes (InvalidToken, DataError,
                // TaskProcessorUnavailable) that were set earlier.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its details and replaced by a generic
                // DataError fault, so the client sees only the summary message.
                _Log.Warn($"RequestMyTasks({server}, {name}): An exception occured retrieving the Web Tasks", ex);
                throw new SoapException("Error Requesting Tasks. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
            finally
            {
                // Disposal runs after every outcome, including the null return and each fault.
                skyscraperService.Dispose();
                taskProcessorRepo.Dispose();
                scheduleRepo.Dispose();
                taskRepo.Dispose();
                parameterRepo.Dispose();
                projRepo.Dispose();
                taskLogRepo.Dispose();
            }
        }

        /// <summary>
        /// Claims the requested top-level tasks and all of their children for one named processor.
        /// It returns every claimed id, or an empty array when the processor lookup and its cleanup
        /// retry both fail.
        /// </summary>
        [WebMethod]
        public int[] ClaimTasks(string serviceToken, string server, string name, int processId, int[] taskIds)
        {
            try
            {
                TaskProcessorDataRepository taskProcessorRepo = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TasksDataRepository taskRepo = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                // Validate(serviceToken) runs before any lookup or write in this method.
                Validate(serviceToken);

                TaskProcessor taskProcessor = null;
                try
                {
                    // Unlike RequestMyTasks, this method always needs a single named processor;
                    // there is no all-processors branch.
                    taskProcessor = taskProcessorRepo.GetTaskProcessor(server, name);
                }
                catch (Exception ex)
                {
                    _Log.Error($"ClaimTasks({server}, {name}): An exception occured retrieving the processor", ex);
                    TaskProcessorService taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    try
                    {
                        taskProcessorService.CleanTaskServers(server, name);
                        taskProcessor = taskProcessorRepo.GetTaskProcessor(server, name);
                    }
                    catch (Exception exception)
                    {
                        _Log.Error($"ClaimTasks({server}, {name}): An exception occured cleaning task processors", exception);
                        // A failed cleanup retry returns an empty array here, where RequestMyTasks
                        // returns null.
                        return new int[] { };
                    }
                }

                if (taskProcessor != null)
                {
                    // update the last update property
                    taskProcessor.DateLastUpdated = DateTime.Now;
                    // The processor's DateLastUpdated is saved first, so the heartbeat is recorded
                    // even when none of the requested tasks can be claimed.
                    taskProcessorRepo.Save();

                    List<int> tasksClaimed = new List<int>();
                    foreach (var taskId in taskIds)
                    {
                        // A null result means the id is not available. It is skipped silently and
                        // left out of the returned array.
                        Task parent = taskRepo.GetAvailableTask(taskId);
                        if (parent != null)
                        {
                            if (parent.ParentId != null)
                            {
                                // A ParentId greater than 0 marks a subtask, and subtasks are
                                // claimed only through their parent. A ParentId that is null, 0 or
                                // negative counts as top-level.
                                if (parent.ParentId.Value > 0)
                                {
                                    _Log.Info($"Unable to claim subtask: {parent.Id.ToString()}: for server: {server}");
                                    continue;
                                }
                            }
                            parent.Status = TaskStatus.Processing.ToString();
                            parent.DateClaimed = DateTime.Now;
                            // Example: server "NODE1" and name "P2" give the processor string
                            // "NODE1\P2". The same value is stamped on the children below.
                            parent.Processor = server + "\\" + name;
                            parent.TaskProcessId = processId;
                            // The parent is saved before its children are loaded, so the parent's
                            // claim is stored even if the child step later throws.
                            taskRepo.Save();

                            // Children receive the same status, claim time, processor and process
                            // id. Their own availability is not checked, and the second Save
                            // stores them.
                            var children = taskRepo.GetAllChildTasks(parent);
                            if (children.Count > 0)
                            {
                                foreach (Task child in children)
                                {
                                    child.Status = TaskStatus.Processing.ToString();
                                    child.DateClaimed = DateTime.Now;
                                    child.Processor = server + "\\" + name;
                                    child.TaskProcessId = processId;
                                }
                            }
                            taskRepo.Save();
                            // Result order follows the request: each parent id, then its children.
                            // Example: request [10] with children 11 and 12 returns [10, 11, 12].
                            // A null taskIds array makes the foreach throw, which ends in a
                            // DataError fault.
                            tasksClaimed.Add(taskId);
                            if (children.Count > 0)
                            {
                                tasksClaimed.AddRange(children.Select(t => t.Id));
                            }
                        }
                    }

                    return tasksClaimed.ToArray();
                }
                else
                {
                    // A null processor, whether from the first lookup or from the retry, produces
                    // this fault.
                    throw new SoapException("Task Processor Unavailable", new XmlQualifiedName("TaskProcessorUnavailable"));
                }
            }
            catch (SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged in full and replaced by a generic DataError fault.
                _Log.Error($"ClaimTasks({server}, {name}): An exception occured retrieving the Web Tasks", ex);
                throw new SoapException("Error Claiming Tasks. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Works like ClaimTasks, but also stores journalFile as the parent's LogFile and logs each
        /// step. taskIds must not be null, because string.Join below runs before the try and its
        /// exception would escape without becoming a fault.
        /// </summary>
        [WebMethod]
        public int[] ClaimTasks2(string serviceToken, string server, string name, int processId, string journalFile, int[] taskIds)
        {
            string MethodName = nameof(ClaimTasks2) + "()";
            // The logged parameters leave out the service token value.
            string MethodParams = $"(serviceToken, server:{server}, task processor:{name}, processId:{processId}, journalFile:{journalFile}, taskIds: {string.Join(",", taskIds)})";
            try
            {
                _Log.Info($"{MethodName} {MethodParams}");

                TaskProcessorDataRepository taskProcessorRepo = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TasksDataRepository taskRepo = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                Validate(serviceToken);

                TaskProcessor taskProcessor = null;                

                try
                {
                    taskProcessor = taskProcessorRepo.GetTaskProcessor(server, name);
                }
                catch (Exception ex)
                {
                    _Log.Error($"{MethodName}. There was an error getting the task processor. Server name: {server}, task processor name: {name}, error: {ex.Message}.", ex);
                    TaskProcessorService taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    try
                    {
                        _Log.Info($"{MethodName}. Cleaning task processors for server: {server}, task processor: {name}.");
                        taskProcessorService.CleanTaskServers(server, name);
                        taskProcessor = taskProcessorRepo.GetTaskProcessor(server, name);
                    }
                    catch (Exception exception)
                    {
                        _Log.Fatal($"{MethodName}. There was an error after cleaning and getting the task processors. Server name: {server}, task processor name: {name}, error: {exception.Message}.", exception);
                        // Here a failed cleanup retry is logged at Fatal level and still returns
                        // an empty array, as in ClaimTasks.
                        return new int[] { };
                    }
                }

                if (taskProcessor != null)
                {
                    // update the last update property
                    taskProcessor.DateLastUpdated = DateTime.Now;
                    _Log.Info($"{MethodName}. Task processor found for server: {server}, task processor: {name}. Updating the last update property from task processor.");
                    // As in ClaimTasks, the heartbeat is saved before any task is claimed.
                    taskProcessorRepo.Save();

                    List<int> tasksClaimed = new List<int>();
                    _Log.Info($"{MethodName}. Iterating over the following task IDs: {string.Join(",", taskIds)}.");
                    foreach (var taskId in taskIds)
                    {
                        Task parent = taskRepo.GetAvailableTask(taskId);
                        if (parent != null)
                        {
                            if (parent.ParentId != null)
                            {
                                if (parent.ParentId.Value > 0)
                                {
                                    // Subtasks with a positive ParentId are skipped with a warning
                                    // instead of being claimed directly.
                                    _Log.Warn($"{MethodName}. Unable to claim subtask: {parent.Id} for server: {server} task parent ID {parent.ParentId}. Moving to the next task ID.");
                                    continue;
                                }
                            }
                            parent.Status = TaskStatus.Processing.ToString();
                            parent.DateClaimed = DateTime.Now;
                            parent.Processor = server + "\\" + name;
                            parent.TaskProcessId = processId;
                            // Only the parent gets the journal file; the children's LogFile is not
                            // set here.
                            parent.LogFile = journalFile;
                            _Log.Info($"{MethodName}. Updating task with ID: {taskId} to claimed status. Task processor: {server}, task processor: {name}.");
                            taskRepo.Save();

                            var children = taskRepo.GetAllChildTasks(parent);
                            // The children ids are logged before they are changed, so the log
                            // shows which tasks the claim covers.
                            _Log.Info($"{MethodName}. Found {children.Count} children webTasks for task with ID: {parent.Id}. Child Task Ids: [{string.Join(",", children.Select(x => x.Id).ToList())}]");
                            if (children.Count > 0)
                            {
                                foreach (Task child in children)
                                {
                                    child.Status = TaskStatus.Processing.ToString();
                                    child.DateClaimed = DateTime.Now;
                                    child.Processor = server + "\\" + name;
                                    child.TaskProcessId = processId;
                                }
                            }
                            _Log.Info($"{MethodName}. Updating {children.Count} children webTasks for task with ID: {parent.Id} to claimed status.");
                            // The second Save stores the child updates, as in ClaimTasks.
                            taskRepo.Save();

                            _Log.Info($"{MethodName}. Adding taskId {taskId} to the tasksClaimed list.");
                            tasksClaimed.Add(taskId);
                            if (children.Count > 0)
                            {
                                tasksClaimed.AddRange(children.Select(t => t.Id));
                                _Log.Info($"{MethodName}, {children.Count} childs added to tasksClaimed list. Now task claimed contains [{string.Join(",", tasksClaimed)}].");
                            }
                        }
                        else
                        {
                            // Unlike ClaimTasks, an id with no available task is logged as a
                            // warning.
                            _Log.Warn($"{MethodName}. Task with ID: {taskId} not found.");
                        }
                    }
                    _Log.Info($"{MethodName}. Returning [{string.Join(",", tasksClaimed)}] webTasks claimed.");
                    return tasksClaimed.ToArray();
                }
                else
                {
                    _Log.Warn($"{MethodName}. Task Processor Unavailable. {MethodParams}");
                    throw new SoapException("Task Processor Unavailable", new XmlQualifiedName("TaskProcessorUnavailable"));
                }
            }
            catch (SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged at Info level here and become the same generic
                // DataError fault as in ClaimTasks.
                _Log.Info($"{MethodName}. There was an unexpected error: {ex.Message} server: {server}, task processor: {name}.", ex);
                throw new SoapException("Error Claiming Tasks. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }
    }
}
