/*
 * Serves task requests from a task processor, identified by server and name, over SOAP. The
 * request must pass a license check and a service token check. It then loads the processor and the
 * tasks available for its plugins, with their projects, schedules, child tasks and parameters.
 * Each task is filtered by scope, project type license and the project's preferred processor or
 * office rules, with fallback offices as a second chance, and is then built into a WebTask.
 * RequestTasksWithSecurityContext runs the same pipeline and keeps only tasks whose project
 * security manifest matches a named context. Repositories live for one call and are disposed in
 * finally blocks.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using log4net;
using System.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web.Services;
using AdministratorConsole.ProjectType.SpacePlanning;
using CentralServerWebServices.Helpers;
using System.Web.Services.Protocols;
using System.Xml;
using CentralServerWebServices.Models.SOAP;
using WebTask = CentralServerWebServices.Models.SOAP.WebTask;

namespace CentralServerWebServices
{
    public partial class TaskService : System.Web.Services.WebService
    {
        [WebMethod]
        public WebTask[] RequestTasks(string serviceToken, string server, string name)
        {
            // Prefix for every log line of this request; it holds the server and name values, but
            // only the literal word serviceToken, not the token itself.
            string webMethod = $"RequestTasks(serviceToken, server, name) with server: {server} and name: {name}";

            //Verify license is available
            if (!LicensingHelper.LicenseAvailable)
            {
                // The license and token checks run before any repository is constructed, so
                // throwing here leaves nothing to dispose and skips the outer catch blocks.
                _Log.Error(webMethod + ". A valid Dalrafen license is unavailable.");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Error(webMethod + ". Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            var databaseConnectionString = DatabaseConnectionStrings.DatabaseConnectionString;
            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString;

            // These services and repositories share the two connection strings for one request;
            // most of them are disposed in the finally block at the end of this method.
            var skyscraperProjectService = new SkyscraperProjectService(databaseConnectionString);
            var taskProcessorRepo = new TaskProcessorDataRepository(databaseConnectionString);
            var tasksRepo = new TasksDataRepository(databaseConnectionString, projectConnectionString);
            var taskParameterRepo = new TaskParameterDataRepository(databaseConnectionString, projectConnectionString);
            var taskScheduleRepo = new TaskScheduleDataRepository(databaseConnectionString);
            var projectRepo = new ProjectDataRepository(databaseConnectionString, projectConnectionString);
            var taskLogRepo = new TaskLogDataRepository(databaseConnectionString);
            var officeFallbackRepo = new OfficeFallbackRepository(databaseConnectionString);
            var projectSettingsRepo = new ProjectSettingsDataRepository(databaseConnectionString);

            var dateTime = DateTime.UtcNow;

            // Times the whole request for the summary log line. It is only reported when the
            // method returns normally.
            var totalTimer = new Stopwatch();
            totalTimer.Start();
            try
            {
                //Find the task processor
                TaskProcessor taskProcessor = null;
                
                try
                {
                    // On a first failure, the processor records for this server and name are
                    // cleaned and the lookup is tried once more. If the clean-up or the retry also
                    // throws, an empty array is returned rather than a SOAP fault.
                    taskProcessor = taskProcessorRepo.GetTaskProcessor(server,name);
                }
                catch (Exception ex)
                {
                    _Log.Error(webMethod + ". An exception occured retrieving the task processor with message: " + ex.Message, ex);
                    
                    var taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString,DatabaseConnectionStrings.ProjectConnectionString);

                    try
                    {
                        _Log.Info(webMethod + ". Cleaning task processors and calling again to get taks processor.");
                        taskProcessorService.CleanTaskServers(server, name);
                        taskProcessor = taskProcessorRepo.GetTaskProcessor(server, name);
                    }
                    catch (Exception e)
                    {

                        _Log.Fatal(webMethod + ". An exception occured cleaning task processors with message: " + e.Message, e);
                        return new WebTask[0];
                    }
                }

                // A missing processor becomes a TaskProcessorUnavailable fault. The SoapException
                // catch below logs it and rethrows it unchanged.
                if (taskProcessor == null)
                {
                    _Log.Fatal(webMethod + ". The task processor was not found.");
                    throw new SoapException($"RequestTasks({server}, {name}): Task Processor Unavailable",
                        new XmlQualifiedName("TaskProcessorUnavailable"));
                }

                // A paused processor gets no work; an empty array tells it there is nothing to do
                // without raising a fault.
                if (taskProcessor.IsPaused)
                {
                    _Log.Warn(String.Format("{0}. Task server with ID:{1} is paused", webMethod, taskProcessor.Id));
                    return new WebTask[0];
                }
                
                // Check if task processor was checked in more than 2 minutes
                if (!taskProcessor.DateLastCheckedIn.HasValue || ((DateTime.Now) - taskProcessor.DateLastCheckedIn.Value).TotalMinutes > 2)
                {
                    // The check-in time is written only when it is unset or more than two minutes
                    // old. This limits database writes for processors that poll often. For
                    // example, a check-in 90 seconds ago is left as it is.
                    taskProcessor.DateLastCheckedIn = DateTime.Now;
                    _Log.Info(String.Format("{0}. Updating last checked in time for task processor with ID:{1}", webMethod, taskProcessor.Id));
                    taskProcessorRepo.Save();
                }

                _Log.Info(webMethod + ". Looking for task plugins.");
                //Look for all of the task plugins this processor supports
                var taskPlugins = taskProcessor.TaskPlugins.ToList();

                //Convert task plugins into a simple string array
                var plugins = taskPlugins.Select(tp => tp.TaskType.Trim().ToLower()).ToList();

                var webTasks = new List<WebTask>();

                // Specify how many tasks (if more than zero) should be retrieved from DB and processed at once
                // It is mainly a safety setting to avoid memory errors when loading lots of tasks
                int? maxTasksToRetrieve = GetIntNullableSettingFromConfig("MaxTasksToRetrieve");
                // Specify how many tasks can be retrieved from DB without using ReadCommitted isolation 
                // Should be 'false' unless there is memory pressure inside SQL Server. Will add potential timeout if the table is locked.
                var readTasksWithoutLocks = GetBoolSettingFromConfig("ReadTasksWithoutLocks");
                // Send tasks to the call as long as the number of tasks does not exceed specified limit
                
                _Log.Info($"{webMethod}.GetAvailableTasks(plugins, maxTasks, readTasksWithoutLocks) with plugins: {string.Join(",", plugins)}  maxTasks: {maxTasksToRetrieve}, readTasksWithoutLocks: {readTasksWithoutLocks}");
                // A null maxTasksToRetrieve means the setting was missing or not an integer, and
                // the null is passed on unchanged.
                var tasks = tasksRepo.GetAvailableTasks(plugins, maxTasksToRetrieve, readTasksWithoutLocks);

                // Tasks without a ProjectId are left out here. They later take the no-project
                // branch, where only server-scoped tasks are built.
                var projectIds = tasks.Select(t => t.ProjectId).Where(t => t != null).Distinct().Select(t => t.Value).ToList();
                _Log.Info($"{webMethod}. It was found {tasks.Count()} available tasks. Looking for the projects for those tasks.");
                var projects = projectRepo.GetAllProjects(projectIds,false);
                var projectsDict = projects.ToDictionary(p => p.Id, p => p);

                //get all of the task ids and query all the task schedules
                var taskIds = tasks.Select(t => t.DefinitionId).Distinct().ToList();
                _Log.Info($"{webMethod}. Looking for the schedules for the tasks for the following IDs: {string.Join(",", taskIds)}.");
                // Schedules are loaded once for all distinct definition ids and handed to every
                // BuildTask call.
                var schedules = taskScheduleRepo.GetMatchingTaskSchedules(taskIds);

                // Holds, per project id, whether this processor passes the project's standard
                // placement rules. Every loaded project gets an entry, so the per-task lookup
                // below always finds its key.
                var projectValidityChecks = new Dictionary<int, bool>();
                // Validate projects task processors and office
                _Log.Info(webMethod + ". Validating projects for the given task processor.");
                
                foreach (var p in projects)
                {
                    // Preferred processors take precedence over preferred offices: if any are
                    // listed, only a listed processor id passes.
                    if (p.PreferredTaskProcessors.Count > 0)
                    {
                        projectValidityChecks[p.Id] = p.PreferredTaskProcessors.Any(tp => tp.TaskProcessorId == taskProcessor.Id);
                    }
                    else if (p.PreferredTaskProcessorOffices.Count > 0)
                    {
                        // A single office preference with a null OfficeId means the processor must
                        // be in the project's own office. For example, project office 5 and
                        // processor office 5 pass, but a processor with no office fails.
                        if (p.PreferredTaskProcessorOffices.Count == 1 && p.PreferredTaskProcessorOffices[0].OfficeId == null)
                        {
                            // Null offices on either side never count as a match.
                            projectValidityChecks[p.Id] = p.OfficeId != null && taskProcessor.OfficeId != null && p.OfficeId == taskProcessor.OfficeId;
                        }
                        else
                            projectValidityChecks[p.Id] = p.PreferredTaskProcessorOffices.Any(tp => tp.OfficeId != null && taskProcessor.OfficeId != null && tp.OfficeId == taskProcessor.OfficeId);
                    }
                    else
                    {
                        // A project with no processor or office preferences can run on any
                        // processor.
                        projectValidityChecks[p.Id] = true;
                    }
                }

                
                // Fallback offices and the set of projects with fallbacks enabled are loaded once
                // and consulted for each project that fails the standard check.
                var fallBacks = GetFallbacksPerOffice(officeFallbackRepo);
                var projectsWithFallbacks = GetProjectsWithFallbacksEnabled();

                _Log.Info(webMethod +". Getting all child tasks for the available tasks.");
                // Child tasks and parameters are fetched in bulk for all available tasks. The loop
                // then filters them in memory by ParentId and TaskId instead of querying once per
                // task.
                var childTasks = tasksRepo.GetAllChildTasks(tasks);
                //get all the task parameters and save time
                _Log.Info(webMethod + ". Getting the task parameters for the available tasks.");
                var taskParameters = taskParameterRepo.GetAll(tasks.Select(t => t.Id).ToList());

                //for each task, determine if the task processor can process the project, build the web task, and put it in our list
                foreach (var task in tasks)
                {
                    // Tasks with another scope always pass. A SERVER-scoped task passes only if it
                    // can be processed by this processor's server.
                    if (task.Scope.ToUpper() != "SERVER" || task.CanBeProcessedByTaskServer(taskProcessor.Server))
                    {
                        Project project = null;
                        // A task whose ProjectId is not among the loaded projects is treated the
                        // same as one with no project.
                        if (task.ProjectId != null && projectsDict.ContainsKey(task.ProjectId.Value))
                            project = projectsDict[task.ProjectId.Value];
                        if (project != null)
                        {
                            //Determine if this is the correct task processor for the project's rvt server version.
                            var isValidForProcessor = false;
                            // Projects whose server version is recognised by
                            // GetIsRevitServerProject need no license lookup. Other versions are
                            // looked up, lower-cased, in the licensed project types.
                            if (ProjectTypeHelper.GetIsRevitServerProject(project.RevitServerVersion))
                            {
                                isValidForProcessor = true;
                            }
                            else if (Bootstrapper.ProjectTypeLicensed.ContainsKey(
                                         project.RevitServerVersion.ToLower()))
                            {
                                isValidForProcessor =
                                    Bootstrapper.ProjectTypeLicensed[project.RevitServerVersion.ToLower()];
                            }
                            else
                            {
                                // An unknown version leaves isValidForProcessor false, so the task
                                // is marked as failed in the else branch below.
                                _Log.Error(webMethod + ". Unable to find a license type for " +
                                           project.RevitServerVersion);
                            }


                            if (isValidForProcessor)
                            {
                                var taskOkToRun = false;
                                // Overriding default server validation process (the second condition)
                                // Perform additional checks only when the task passes other validations. Checks access across different models
                                if (projectValidityChecks[project.Id] || projectsWithFallbacks.Contains(project.Id))
                                {
                                    // Check for a fallback under the recovery version that does not satisfy standard server validity (can have fallback disabled or preferred processors set )
                                    taskOkToRun = projectValidityChecks[project.Id] ||
                                                  CheckForAFallbackOffice(task, project, taskProcessor, fallBacks);
                                }
                                if (taskOkToRun)
                                {
                                    WebTask webTask = null;
                                    try
                                    {
                                        var recoveryRevitVersion = CentralServerWebServices.Properties.Settings.Default.RevitFileFallbackVersion;
                                        // Only the ids of child tasks whose ParentId is this task
                                        // are passed to BuildTask.
                                        var wtChildTaskIds = childTasks.Where(t => t.ParentId == task.Id)
                                            .Select(t => t.Id).ToList();
                                        var wtTaskParameters = taskParameters.Where(tp => tp.TaskId == task.Id).ToList();

                                        // Override the task parameter
                                        if (ShouldOverrideTaskParameterUseWorkingCopyInBim360(project, DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString, wtTaskParameters))
                                        {
                                            _Log.Info($"{webMethod}. Overriding 'Use Working Copy in BIM360' task parameter to false for project [{project.Id}-{project.Name}].");
                                            // The Select assigns Value as a side effect, and
                                            // ToList forces the lazy query to run. Without ToList,
                                            // no parameter would change.
                                            wtTaskParameters
                                              .Where(x => x.Name == "Use Working Copy in BIM360")
                                              .Select(x => x.Value = "false").ToList();
                                        }

                                        // Any exception while building one task aborts the whole
                                        // request with a DataError fault, so none of the tasks
                                        // found so far are returned.
                                        webTask = WebTaskHelper.BuildTask(skyscraperProjectService, tasksRepo, taskLogRepo, task, project,
                                            recoveryRevitVersion, schedules, taskPlugins, wtChildTaskIds, wtTaskParameters);
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error(
                                            $"{webMethod}. There was an error with taskId: {task.Id} in BuildTask(): {e.Message}", e);
                                        throw new SoapException("Error Building. See Server Logs for more details.",
                                            new XmlQualifiedName("DataError"));
                                    }
                                    
                                    // A null result from BuildTask is skipped without logging.
                                    if (webTask != null)
                                    {
                                        // The full task is serialized only for debug logging.
                                        _Log.Debug(webMethod + ". Task:\r\n" + SerializeToJson(webTask));
                                        webTasks.Add(webTask);
                                    }
                                }
                                else
                                {
                                    _Log.Warn(String.Format("{0}. The task  with ID: {1} is not OK for the project {2}",webMethod,task.Id,project.Name));
                                }
                            }
                            else
                            {
                                _Log.Warn(String.Format("{0}. The task with ID: {1} does not have a license available for {2}.",webMethod,task.Id,project.RevitServerVersion));
                                // A task whose project type has no license is reloaded and marked
                                // Error with a completion time and message. Saving it keeps the
                                // task from being offered again as available, if GetAvailableTasks
                                // filters on status.
                                var taskWithProblem = tasksRepo.Get(task.Id);
                                taskWithProblem.Status = TaskStatus.Error.ToString();
                                taskWithProblem.ErrorMessage = "A valid license could not be found";
                                taskWithProblem.DateCompleted = DateTime.Now;
                                _Log.Info(String.Format("{0}. Updating the task with ID: {1} with error message {2}.",webMethod, taskWithProblem.Id, taskWithProblem.ErrorMessage));
                                tasksRepo.Save();
                            }
                        }
                        else
                        {
                            // Without a project, only server-scoped tasks are built, with a null
                            // project. Any other scope is just logged and skipped.
                            if (task.Scope.ToUpper() == "SERVER")
                            {
                                //get the child tasks if they are available, and the task parameters.
                                WebTask webTask = null;
                                try
                                {
                                    var recoveryRevitVersion =
                                        CentralServerWebServices.Properties.Settings.Default.RevitFileFallbackVersion;
                                    var wtChildTaskIds = childTasks.Where(t => t.ParentId == task.Id).Select(t => t.Id).ToList();
                                    var wtTaskParameters = taskParameters.Where(tp => tp.TaskId == task.Id).ToList();

                                    webTask = WebTaskHelper.BuildTask(skyscraperProjectService, tasksRepo, taskLogRepo, task, null,
                                        recoveryRevitVersion, schedules, taskPlugins, wtChildTaskIds, wtTaskParameters);
                                }
                                catch (Exception e)
                                {
                                    _Log.Error(webMethod + $". There was an error: {e.Message} while building task with ID {task.Id}.",e);
                                    throw new SoapException("Error Building. See Server Logs for more details.",
                                        new XmlQualifiedName("DataError"));
                                }

                                if (webTask != null)
                                {
                                    webTasks.Add(webTask);
                                }
                            }
                            else
                            {
                                _Log.Warn($"{webMethod}. Potential problem, the task with ID: {task.Id} does not have a project?");
                            }
                        }
                    }
                }

                // The send cap is applied after all tasks are built. For example, with 10 built
                // tasks and MaxTasksToSend set to 3, the first 3 in list order are returned. A
                // missing or non-numeric setting returns all of them.
                int? maxTasksToSend = GetIntNullableSettingFromConfig("MaxTasksToSend");

                var finalResultArray = maxTasksToSend.HasValue ?
                    webTasks.Take(maxTasksToSend.Value).ToArray() :
                    webTasks.ToArray();

                totalTimer.Stop();

                _Log.Info($"{webMethod}. Returning {finalResultArray.Length} webTasks for {server}({name}) Request Length: {totalTimer.ElapsedMilliseconds}ms");

                return finalResultArray;
            }
            catch (SoapException e)
            {

                _Log.Error(webMethod + ". There was an unexpected error: " + e.Message, e);
                throw;
            }
            catch (Exception ex)
            {
                _Log.Error(webMethod + ". There was an unexpected error " + ex.Message, ex);
                throw new SoapException("Error Getting Project Tasks. See Server Logs for more details.",
                    new XmlQualifiedName("DataError"));
            }
            finally
            {
                // Runs on every path out of the try, including the early empty returns.
                skyscraperProjectService.Dispose();
                projectRepo.Dispose();
                tasksRepo.Dispose();
                taskParameterRepo.Dispose();
                taskScheduleRepo.Dispose();
                taskProcessorRepo.Dispose();
                taskLogRepo.Dispose();
            }
        }

        /// <summary>
        /// Get an integer setting from the config file
        /// </summary>
        /// <param name="settingName">The setting name</param>
        /// <returns>The setting value if the parsing is successegful. Null otherwise</returns>
        private int? GetIntNullableSettingFromConfig(string settingName)
        {
            int settingValue;
            // A missing key gives a null string, which fails TryParse and yields null. For
            // example, "25" returns 25 and "abc" returns null.
            if (int.TryParse(ConfigurationManager.AppSettings[settingName], out settingValue))
                return settingValue;
            return null;
        }

        /// <summary>
        /// Get a boolean setting from the config file
        /// </summary>
        /// <param name="settingName">The setting name</param>
        /// <param name="defaultValue">The default value (default = false)</param>
        /// <returns>The setting value if the parsing is successful. The provided default value otherwise</returns>
        private bool GetBoolSettingFromConfig(string settingName, bool defaultValue = false)
        {
            bool settingValue;
            // bool.TryParse accepts "true" or "false" in any letter case. A missing or unparsable
            // value returns defaultValue.
            if (bool.TryParse(ConfigurationManager.AppSettings[settingName], out settingValue))
                return settingValue;
            return defaultValue;
        }

        /// <summary>
        /// Filters the normal task list down to tasks whose project's security manifest is named
        /// securityContextName. Faults from RequestTasks pass through unchanged.
        /// </summary>
        [WebMethod]
        public WebTask[] RequestTasksWithSecurityContext(string serviceToken, string server, string processorName, string securityContextName, string userName)
        {
            // Declared outside the try so the finally block can dispose only what was actually
            // created; both stay null when RequestTasks throws or returns nothing.
            SecurityManifestService securityManifestService = null;
            ProjectDataRepository projectRepo = null;
            try
            {
                var webTasks = RequestTasks(serviceToken, server, processorName);
                // A null or empty result is returned as it is, so no security services are
                // created.
                if (webTasks == null || webTasks.Length == 0)
                {
                    return webTasks;
                }

                var startTime = DateTime.Now;
                securityManifestService = new SecurityManifestService(DatabaseConnectionStrings.DatabaseConnectionString);
                projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                // Manifests are fetched once per distinct project name rather than once per task.
                // A null or empty name appears at most once and is skipped.
                var projectNames = webTasks.Select(t => t.Project).Distinct().ToList();
                var securityManifests = new Dictionary<string, SecurityManifest>();

                foreach (var projectName in projectNames)
                {
                    if (string.IsNullOrEmpty(projectName))
                    {
                        _Log.Info("Note: Cannot check security context on a task with no project. Skipping");
                    }
                    else
                    {
                        var project = projectRepo.GetProjectByName(projectName);
                        // The manifest is looked up for the "Task" kind on this server and stored
                        // even when it is null, so the filter below must check for null.
                        var securityManifest = securityManifestService.GetSecurityManifest("Task", server, project);
                        securityManifests[projectName] = securityManifest;
                    }
                }

                var filteredTasks = new List<WebTask>();
                foreach (var webTask in webTasks)
                {
                    // A task is kept only if it has a project, a non-null manifest and an exactly
                    // equal, case-sensitive manifest name. For example, with manifests Alpha for
                    // project A and Beta for project B, context Alpha keeps only A's tasks. Tasks
                    // without a project are always dropped.
                    if (!string.IsNullOrEmpty(webTask.Project) && securityManifests.ContainsKey(webTask.Project) && securityManifests[webTask.Project] != null && securityContextName == securityManifests[webTask.Project].Name)
                    {
                        filteredTasks.Add(webTask);
                    }
                }

                var elapsed = DateTime.Now - startTime;
                // Logs how many tasks remained after filtering and how long the manifest lookups
                // and filtering took.
                _Log.Info($"SecurityContext: {securityContextName}: Reduced the available webTasks for {server} from {webTasks.Length} to {filteredTasks.Count} in {elapsed.TotalMilliseconds}ms");
                return filteredTasks.ToArray();
            }
            catch (SoapException e)
            {
                _Log.Error("RequestTasksWithSecurityContext: Error, but already SOAPException: " + e.Message);
                throw;
            }
            catch (Exception ex)
            {
                _Log.Error("RequestTasksWithSecurityContext Error: " + ex.GetType().Name + ": " + ex.Message, ex);
                // Non-SOAP errors become a TaskSecurity fault, which lets callers tell them apart
                // from the DataError faults raised by RequestTasks.
                throw new SoapException("Error Getting Project Tasks with Security Context. See Admin Web Server Logs for more details.",
                    new XmlQualifiedName("TaskSecurity"));
            }
            finally
            {
                // Null checks are needed because an early failure or empty result leaves these
                // services unassigned.
                if (securityManifestService != null)
                {
                    securityManifestService.Dispose();
                }
                if (projectRepo != null)
                {
                    projectRepo.Dispose();
                }
            }
        }
    }
}
