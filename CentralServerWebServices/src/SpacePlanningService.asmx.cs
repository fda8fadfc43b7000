/*
 * Web-service methods that task servers call to report a task's state as in progress, completed,
 * errored or killed. Each public method creates its repositories, calls Validate with the service
 * token, loads the task row by id, returns false if no row exists, and otherwise edits the row and
 * saves it. The completed and errored calls, and their cloud variants that add external job time
 * and data, each share one private method. Completion also notifies on top-level tasks, may run
 * post-task action plugins (optionally under an impersonated Windows token), and records action
 * failures through SetPostTaskActionFailed. Any other exception is logged and turned into a
 * generic SoapException with the DataError code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;
using TaskActionAPI;

using log4net;

namespace CentralServerWebServices
{
    public partial class TaskService : System.Web.Services.WebService
    {
        #region Task Status Updates

        /// <summary>
        /// Marks a known task as running and copies the caller's log file, file load time and
        /// process id onto the stored row. A null task fails at task.Id inside the try block, so it
        /// is logged as "(null)" and reported as the DataError SoapException.
        /// </summary>
        [System.Web.Services.WebMethod]
        public bool SetTaskInProgress(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task)
        {
            try
            {
                var projectService = new TasksService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var tasksDataRepository = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var taskScheduleRepository = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                // Validate runs before the task is read, so any exception it throws ends the call
                // before the database is touched.
                Validate(serviceToken);
                _Log.Info("Setting Task " + task.Id + " to InProgress");
                var taskDb = tasksDataRepository.Get(task.Id);

                if (taskDb == null)
                {
                    _Log.Warn("Attempted to update a non-existent task: " + task.Id);
                    return false;
                }

                // The status is written as a literal string here, while the other methods use
                // TaskStatus enum names.
                taskDb.Status = "InProgress";
                taskDb.LogFile = task.LogFile;
                taskDb.FileLoadTime = task.FileLoadTime;
                taskDb.TaskProcessId = task.TaskProcessId;
                // StartDate comes from this server's clock. SetTaskComplete only falls back to the
                // caller's DateStarted when this was never set, and its time summary subtracts
                // this value from DateCompleted.
                taskDb.StartDate = DateTime.Now;

                // Save takes no argument, so the edits reach the store only through the entity
                // that Get returned on this same repository instance.
                tasksDataRepository.Save();
                return true;
            }
            catch (System.Web.Services.Protocols.SoapException)
            {
                // SoapExceptions are rethrown unchanged so the general handler below does not wrap
                // them a second time.
                throw;
            }
            catch (Exception ex)
            {
                _Log.Error("SetTaskInProgress(): Exception while Updating Task: " + (task != null ? task.Id.ToString() : "(null)"), ex);
                // The caller only receives a generic message and the DataError code. The task id
                // and the exception are written to the server log.
                throw new System.Web.Services.Protocols.SoapException("Error Updating Task. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Passes no external job values, so the stored ExternalJobTime and ExternalJobData keep
        /// their current values.
        /// </summary>
        [System.Web.Services.WebMethod]
        public bool SetTaskCompleted(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task)
        {
            return SetTaskComplete(serviceToken, task);
        }

        /// <summary>
        /// externalJobTime is a non-nullable float here, so the cloud variant always overwrites the
        /// stored time, even with 0.
        /// </summary>
        [System.Web.Services.WebMethod]
        public bool SetCloudTaskCompleted(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task, float externalJobTime, string externalJobData)
        {
            return SetTaskComplete(serviceToken, task, externalJobTime, externalJobData);
        }

        /// <summary>
        /// Finalises a task and drives its follow-up work in a fixed order. First the outcome, the
        /// caller's fields and the times are saved. Next, a top-level task sends its completion
        /// notice. Then the post-task action, if one is configured and not already run, is started.
        /// Last, the processor's last-processed time and the schedule's time summary are updated.
        /// The optional externalJobTime and externalJobData are set only by the cloud entry point.
        /// </summary>
        private bool SetTaskComplete(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task, float? externalJobTime = null, string externalJobData = null)
        {
            try
            {
                var projectService = new TasksService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var taskDataAccess = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var taskScheduleRepository = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                Validate(serviceToken);
                _Log.Info("Setting Task " + task.Id + " to Completed");
                var existingTask = taskDataAccess.Get(task.Id);

                if (existingTask == null)
                {
                    _Log.Warn("Attempted to update a non-existent task: " + task.Id);
                    return false;
                }

                // Failure means a non-empty message or a positive error number. Examples: message
                // null and number 0 gives Completed; message empty and number -1 also gives
                // Completed, with the number reset to 0; message "x" and number null gives Failed
                // with number 1.
                if ((!string.IsNullOrEmpty(task.ErrorMessage) || (task.ErrorNumber.HasValue && task.ErrorNumber.Value > 0)))
                {                                       
                    existingTask.ErrorMessage = task.ErrorMessage;
                    // A missing error number is stored as 1. A supplied one, even 0, is kept as
                    // given.
                    existingTask.ErrorNumber = task.ErrorNumber.HasValue ? task.ErrorNumber : 1;
                    existingTask.Status = TaskStatus.Failed.ToString();
                }
                else
                {
                    existingTask.ErrorMessage = null;
                    existingTask.ErrorNumber = 0;
                    existingTask.Status = TaskStatus.Completed.ToString();
                }

                // DateCompleted uses the server clock. It is later passed to SetLastTaskProcessed
                // and used in the duration sent to the time summary.
                existingTask.DateCompleted = DateTime.Now;
                existingTask.CreateActivity = task.CreateActivity;
                existingTask.ActivityMessage = task.ActivityMessage;
                existingTask.ActivityURL = task.ActivityURL;
                existingTask.ThumbnailURL = task.ThumbnailURL;
                existingTask.LogFile = task.LogFile;
                existingTask.TaskProcessId = task.TaskProcessId;
                existingTask.FileLoadTime = task.FileLoadTime;
                // The stored password is moved onto the incoming task object before it is cleared
                // from the row. Post actions receive that object, so they can still read it, while
                // the saved row no longer holds it.
                task.Password = existingTask.Password;
                existingTask.Password = null;
                existingTask.OutputRootFolder = existingTask.OutputRootFolder;

                // ErrorType is stored as the name of the enum value. When the caller sends none,
                // any earlier value is replaced with an empty string.
                if(task.ErrorType.HasValue)
                {
                    existingTask.ErrorType = task.ErrorType.Value.ToString();
                } else
                {
                    existingTask.ErrorType = string.Empty;
                }
                // The caller's DateStarted is used only when SetTaskInProgress never stamped a
                // start time, so a server-side start time always wins.
                if (!existingTask.StartDate.HasValue)
                {
                    var startDate = task.DateStarted;
                    existingTask.StartDate = task.DateStarted;
                }

                // The external job values overwrite stored ones only when given. An empty
                // externalJobData string leaves the stored data as it was.
                if (externalJobTime.HasValue)
                {
                    existingTask.ExternalJobTime = externalJobTime.Value;
                }

                if (!string.IsNullOrEmpty(externalJobData))
                {
                    existingTask.ExternalJobData = externalJobData;
                }

                // A null OutputFiles list throws here, before anything is saved, and ends in the
                // DataError SoapException.
                existingTask.OutputFileCount = task.OutputFiles.Count;
                // The outcome is saved before notification and post actions run.
                // SetPostTaskActionFailed later reloads this row through the same repository and
                // saves again, turning a Completed task into Failed.
                taskDataAccess.Save();

                // Here the caller's ParentId decides whether the task is top-level. SetTaskError
                // and SetTaskKilled check the stored row's ParentId instead.
                if (!task.ParentId.HasValue)
                {
                    IList<int> childTaskIds = taskDataAccess.GetAllChildTaskIds(existingTask);
                    projectService.NotifyComplete(existingTask, childTaskIds);
                }

                // Post actions run for top-level tasks, and for child tasks only when
                // CheckSuperAllowsIndividualPost returns true for this row.
                if (!task.ParentId.HasValue || taskDataAccess.CheckSuperAllowsIndividualPost(existingTask))
                {
                    // A null or empty action name means no post action. The value "Multiple" means
                    // each key of the definition's parameter dictionary names its own action.
                    var postTaskAction = GetPostAction(taskScheduleRepository, existingTask.DefinitionId);
                    
                    if (!string.IsNullOrEmpty(postTaskAction))
                    {
                        // When the task server reports it already ran the post action, the action
                        // is only logged and is not repeated.
                        if (!task.ProcessedPostAction)
                        {
                            var projectServiceLocal = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                            var taskActionService = new TaskActionService(DatabaseConnectionStrings.DatabaseConnectionString);
                            var disabledPostTaskActionService = new DisabledPostTaskActionService(DatabaseConnectionStrings.DatabaseConnectionString);
                            var securityManifestService = new SecurityManifestService(DatabaseConnectionStrings.DatabaseConnectionString);
                            var systemSettingsService = new SystemSettingService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                            SecurityManifest securityManifest = null;
                            Project project = null;
                            // A "PostTask" security manifest for this machine is looked up per
                            // project when the task's project is found, and without a project
                            // otherwise.
                            if (existingTask.ProjectId.HasValue)
                            {
                                project = projectServiceLocal.GetProjectById(existingTask.ProjectId.Value);
                                if (project != null)
                                {
                                    securityManifest = securityManifestService.GetSecurityManifest("PostTask", Environment.MachineName, project);
                                }
                                else
                                {
                                    securityManifest = securityManifestService.GetSecurityManifest("PostTask", Environment.MachineName);
                                }
                            }
                            else
                            {
                                securityManifest = securityManifestService.GetSecurityManifest("PostTask", Environment.MachineName);
                            }
                            Microsoft.Win32.SafeHandles.SafeAccessTokenHandle safeAccessTokenHandle = null;

                            // The manifest user name is split on backslashes. The first segment
                            // goes in as the third argument and the rest, rejoined, as the first.
                            // "A\\b" gives "b" and "A"; "A\\b\\c" gives "b\\c" and "A"; a name
                            // with no backslash gives an empty first argument and the whole name
                            // as the third.
                            if (securityManifest != null && securityManifest.RequiresSecurityContext)
                            {
                                string[] credentialInfo = securityManifest.Username.Split('\\');
                                safeAccessTokenHandle = TokenUtilsSafe.GetSafeAccessTokenHandle(string.Join("\\", credentialInfo.Skip(1).Take(credentialInfo.Length - 1)), SystemSettingsHelper.DecryptValue(securityManifest.Password), credentialInfo[0]);
                            }

                            // The task's own stored credentials are tried only when the manifest
                            // gave no token and the task was set up with SpecificUserCredentials.
                            // The user name is split the same way.
                            if (safeAccessTokenHandle == null)
                            {
                                if (existingTask.SpecificUserCredentials)
                                {
                                    if (!string.IsNullOrEmpty(existingTask.Username) || !string.IsNullOrEmpty(existingTask.Password))
                                    {
                                        string[] credentialInfo = existingTask.Username.Split('\\');
                                        safeAccessTokenHandle = TokenUtilsSafe.GetSafeAccessTokenHandle(string.Join("\\", credentialInfo.Skip(1).Take(credentialInfo.Length - 1)), SystemSettingsHelper.DecryptValue(existingTask.Password), credentialInfo[0]);
                                    }
                                }	
                            }

                            // Without a project, the full disabled-action list is used; with one,
                            // only that project's list.
                            IList<DisabledPostTaskAction> disabledPostTaskActionsList = null;
                            if (project == null)
                            {
                                disabledPostTaskActionsList = disabledPostTaskActionService.GetAllDisabledPostTaskActions();
                            }
                            else
                            {
                                disabledPostTaskActionsList = disabledPostTaskActionService.GetDisablePostTaskActionsByProjectId(project.Id).ToList();
                            }

                            // The parameter dictionary maps action keys to parameter data. In
                            // "Multiple" mode each value is a JSON string that is parsed per
                            // action below.
                            var parameterDictionary = taskActionService.GetTaskActionParameterDictionary(existingTask.DefinitionId);

                            _Log.Info("Task: " + task.Id + ": Post task action config being built");

                            // Plugins are loaded only while TaskActionService has none. The path
                            // setting has its trailing backslashes trimmed and exactly one added
                            // back, so "X\\\\" becomes "X\\".
                            if (TaskActionService.GetActionCount() == 0)
                            {
                                _Log.Info("Retrieving task action plugin location");
                                string spacePlanningPluginPath = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Task Action Plugins Location").TrimEnd('\\') + "\\";

                                if (!string.IsNullOrEmpty(spacePlanningPluginPath))
                                {
                                    _Log.Info("Loading all post action webTasks");
                                    TaskActionService.LoadActionPlugins(spacePlanningPluginPath);
                                }
                                else
                                {
                                    _Log.Error("Unable to load Post task actions: " + spacePlanningPluginPath);
                                }
                            }

                            // The "Multiple" marker is compared without regard to case.
                            if (postTaskAction.Equals("Multiple", System.StringComparison.OrdinalIgnoreCase))
                            {
                                var loadedTaskActions = new Dictionary<string, TaskActionAPI.ITaskActionProcessor>();
                                var loadedTaskActionConfigs = new Dictionary<string, TaskActionAPI.TaskActionConfig>();
                                // When any loaded action reports itself synchronous for its
                                // config, every action in this batch runs one after another on a
                                // single background thread. Otherwise each one is handed to
                                // ExecuteThreadedPostAction.
                                bool hasSync = false;

                                foreach (string taskAction in parameterDictionary.Keys)
                                {
                                    _Log.Info("Starting post task action: " + taskAction);

                                    // In a key with an underscore, the part before the first
                                    // underscore is the plugin name. So "Copy_1" and "Copy_2" run
                                    // the same plugin with separate parameter sets, and the full
                                    // key stays the dictionary key. The disabled check uses that
                                    // prefix.
                                    if (taskAction.Contains("_"))
                                    {
                                        var taskActionName = taskAction.Split('_').First();

                                        if (!disabledPostTaskActionsList.Any(dpt => dpt.Name.Equals(taskActionName, System.StringComparison.OrdinalIgnoreCase)))
                                        {
                                           var loadedTaskAction = TaskActionService.GetActionByName(taskActionName);

                                            // A name with no loaded plugin is skipped without a
                                            // log entry or a recorded failure.
                                            if (loadedTaskAction != null)
                                            {
                                                loadedTaskActions[taskAction] = loadedTaskAction;
                                               // Each action gets its own config, built from the
                                               // post-task settings for the project's external id
                                               // (or null) with its parameters parsed from that
                                               // key's JSON.
                                               loadedTaskActionConfigs[taskAction] = new TaskActionAPI.TaskActionConfig(systemSettingsService.LoadPostTaskActionSettings(project != null ? project.ExternalId : (string)null, true)) { Parameters = JSONHelper.ConvertJSONStringToDictionary(parameterDictionary[taskAction]) };

                                                if (loadedTaskAction.GetIsSynchronous(loadedTaskActionConfigs[taskAction]))
                                                {
                                                    hasSync = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            _Log.Info("Post task action disabled: " + taskActionName);
                                            // A disabled action is recorded as a failure, which
                                            // marks the already saved task as Failed and appends
                                            // the reason.
                                            SetPostTaskActionFailed(taskDataAccess, existingTask.Id, taskActionName + " (it is currently disabled)");
                                        }
                                    }
                                    else
                                    {
                                        if (!disabledPostTaskActionsList.Any(dpt => dpt.Name.Equals(taskAction, System.StringComparison.OrdinalIgnoreCase)))
                                        {
                                            var loadedTaskAction = TaskActionService.GetActionByName(taskAction);

                                            if (loadedTaskAction != null)
                                            {
                                                loadedTaskActions[taskAction] = loadedTaskAction;
                                               loadedTaskActionConfigs[taskAction] = new TaskActionAPI.TaskActionConfig(systemSettingsService.LoadPostTaskActionSettings(project != null ? project.ExternalId : (string)null, true)) { Parameters = JSONHelper.ConvertJSONStringToDictionary(parameterDictionary[taskAction]) };

                                                if (loadedTaskAction.GetIsSynchronous(loadedTaskActionConfigs[taskAction]))
                                                {
                                                    hasSync = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            _Log.Info("Post task action disabled: " + taskAction);
                                            SetPostTaskActionFailed(taskDataAccess, existingTask.Id, taskAction + " (it is currently disabled)");
                                        }
                                    }
                                }

                                if (hasSync)
                                {
                                    // The thread captures the two dictionaries, the token handle
                                    // and the repository. It runs the actions in dictionary
                                    // enumeration order after the web method has already returned
                                    // true, and as a background thread it does not keep the
                                    // process alive.
                                    var doAllThreadedPostActions = new Thread(() =>
                                    {
                                        foreach (string taskActionName in loadedTaskActions.Keys)
                                        {
                                            TaskActionAPI.TaskActionConfig actionConfig = loadedTaskActionConfigs[taskActionName];
                                            // The plugin folder is added to each action's own
                                            // parsed parameters before it runs.
                                            actionConfig.Parameters[("TaskPluginFolder")] = TaskActionService.PluginFolder;

                                            if (safeAccessTokenHandle != null)
                                            {
                                                _Log.Info("Running the selected task action with impersonation: " + loadedTaskActions[taskActionName].GetName());
                                                // RunImpersonated returns the bool from
                                                // ExecutePostAction, so a false result under
                                                // impersonation is recorded as a failure in the same
                                                // way as the unimpersonated branch.
                                                if (!System.Security.Principal.WindowsIdentity.RunImpersonated(safeAccessTokenHandle, () => ExecutePostAction(loadedTaskActions[taskActionName], actionConfig, task)))
                                                {
                                                    SetPostTaskActionFailed(taskDataAccess, existingTask.Id, taskActionName);
                                                }
                                            }
                                            else
                                            {
                                                if (!ExecutePostAction(loadedTaskActions[taskActionName], actionConfig, task))
                                                {
                                                    SetPostTaskActionFailed(taskDataAccess, existingTask.Id, taskActionName);
                                                }
                                            }
                                        }
                                    })
                                    {
                                        IsBackground = true
                                    };

                                    doAllThreadedPostActions.Start();
                                }
                                else
                                {
                                    // In this branch the result of ExecuteThreadedPostAction is
                                    // not checked, so this method records no failures for these
                                    // actions.
                                    foreach (string taskActionName in loadedTaskActions.Keys)
                                    {
                                        TaskActionAPI.TaskActionConfig actionConfig = loadedTaskActionConfigs[taskActionName];
                                        actionConfig.Parameters[("TaskPluginFolder")] = TaskActionService.PluginFolder;
                                        _Log.Info("Task: " + task.Id + ": Starting action task thread");

                                        if (safeAccessTokenHandle != null)
                                        {
                                            _Log.Info("Running the selected task action with impersonation: " + loadedTaskActions[taskActionName].GetName());
                                            System.Security.Principal.WindowsIdentity.RunImpersonated(safeAccessTokenHandle, () => ExecuteThreadedPostAction(loadedTaskActions[taskActionName], actionConfig, task));
                                        }
                                        else
                                        {
                                            ExecuteThreadedPostAction(loadedTaskActions[taskActionName], actionConfig, task);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // In single-action mode the configured name itself is checked
                                // against the disabled list, case-insensitively.
                                if (!disabledPostTaskActionsList.Any(dpt => dpt.Name.Equals(postTaskAction, System.StringComparison.OrdinalIgnoreCase)))
                                {
                                    _Log.Info("Starting post task action: " + postTaskAction);
                                    var loadedTaskAction = TaskActionService.GetActionByName(postTaskAction);
                                    // In single-action mode the parameter dictionary itself is the
                                    // action's parameters, and adding TaskPluginFolder writes into
                                    // that dictionary. A name with no loaded plugin leaves
                                    // loadedTaskAction null, and the action is then skipped.
                                    TaskActionAPI.TaskActionConfig actionConfig = new TaskActionAPI.TaskActionConfig(systemSettingsService.LoadPostTaskActionSettings(project != null ? project.ExternalId : (string)null, true)) { Parameters = parameterDictionary };
                                    actionConfig.Parameters[("TaskPluginFolder")] = TaskActionService.PluginFolder;

                                    if (loadedTaskAction == null)
                                    {
                                        _Log.Warn("Post task action not loaded: " + postTaskAction);
                                    }
                                    else if (safeAccessTokenHandle != null)
                                    {
                                        _Log.Info("Running the selected task action with impersonation: " + loadedTaskAction.GetName());
                                        System.Security.Principal.WindowsIdentity.RunImpersonated(safeAccessTokenHandle, () => ExecuteThreadedPostAction(loadedTaskAction, actionConfig, task));
                                    }
                                    else
                                    {
                                        ExecuteThreadedPostAction(loadedTaskAction, actionConfig, task);
                                    }
                                }
                                else
                                {
                                    _Log.Info("Post task action disabled: " + postTaskAction);
                                    SetPostTaskActionFailed(taskDataAccess, existingTask.Id, postTaskAction + " (it is currently disabled)");
                                }
                            }
                        }
                        else
                        {
                            _Log.Info("Was going to process the task post action " + postTaskAction + " for: " + task.Id + " but it has already been done by task server: " + task.Processor);
                        }
                    }
                }

                // When the row names a processing server, the row's Processor gets this completion
                // time as its last processed task.
                if (!string.IsNullOrEmpty(existingTask.ProcessingServer))
                {
                    taskProcessorService.SetLastTaskProcessed(existingTask.Processor, existingTask.DateCompleted.Value);
                }
                _Log.Debug("UpdateTaskScheduleTimeSummary " + task.Id + " completed: " + (existingTask.DateCompleted.HasValue ? existingTask.DateCompleted.Value.ToLongDateString() : " NO completed VALUE"));
                _Log.Debug("UpdateTaskScheduleTimeSummary " + task.Id + " started: " + (existingTask.StartDate.HasValue ? existingTask.StartDate.Value.ToLongDateString() : " NO START VALUE"));
                // The duration is whole seconds from StartDate to DateCompleted. Convert.ToInt32
                // rounds to the nearest value, so 150.6 seconds is sent as 151. A row with no
                // start time throws on StartDate.Value and ends in the DataError SoapException.
                if (existingTask.DefinitionId > 0)
                {
                    projectService.UpdateTaskScheduleTimeSummary(existingTask.DefinitionId, existingTask.Target, Convert.ToInt32((existingTask.DateCompleted.Value - existingTask.StartDate.Value).TotalSeconds));
                }
                return true;
            }
            catch (System.Web.Services.Protocols.SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _Log.Error("SetTaskCompleted(): Exception while Updating Task: " + (task != null ? task.Id.ToString() : "(null)"), ex);
                throw new System.Web.Services.Protocols.SoapException("Error Updating Task. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
        }														   

        /// <summary>
        /// Reloads the task by id and appends "Unable to execute the post task action" plus the
        /// action name to both ErrorMessage and LogFile. Each uses a new line when it already holds
        /// text. It then sets the status to Failed and saves. If no row has the id, nothing
        /// changes. Example: ErrorMessage "x" becomes "x", a newline, then the failure text.
        /// </summary>
        private void SetPostTaskActionFailed(TasksDataRepository taskDataAccess, int taskId, string failedTaskAction)
        {
            var task = taskDataAccess.Get(taskId);
            if (task != null)
            {
                var error = "Unable to execute the post task action " + failedTaskAction;
                if (string.IsNullOrEmpty(task.ErrorMessage))
                {
                    task.ErrorMessage = error;
                }
                else
                {
                    task.ErrorMessage = task.ErrorMessage + Environment.NewLine + error;
                }
                if (string.IsNullOrEmpty(task.LogFile))
                {
                    task.LogFile = error;
                }
                else
                {
                    task.LogFile = task.LogFile + Environment.NewLine + error;
                }

                task.Status = TaskStatus.Failed.ToString();

                taskDataAccess.Save();               
            }
        }

        /// <summary>
        /// Reports an error without external job values, so the stored ones are kept.
        /// </summary>
        [System.Web.Services.WebMethod]
        public bool SetTaskErrored(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task)
        {
             return SetTaskError(serviceToken, task);
        }
        /// <summary>
        /// The cloud variant always overwrites ExternalJobTime, since the float here cannot be
        /// null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public bool SetCloudTaskErrored(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task, float externalJobTime, string externalJobData)
        {
             return SetTaskError(serviceToken, task, externalJobTime, externalJobData);
        }

        /// <summary>
        /// Always sets Errored, whatever error fields arrive, and stamps DateCompleted with the
        /// server clock. Unlike completion, it runs no post actions, leaves StartDate as it is and
        /// sends no time summary. It still notifies for top-level tasks and updates the processor's
        /// last-processed time.
        /// </summary>
        private bool SetTaskError(string serviceToken, CentralServerWebServices.Models.SOAP.WebTask task, float? externalJobTime = null, string externalJobData = null)
        {
            try
            {
                var projectService = new TasksService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var dataAccess = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                Validate(serviceToken);
                _Log.Info("Setting Task " + task.Id + " to Errored");
                var taskDb = dataAccess.Get(task.Id);

                if (taskDb == null)
                {
                    _Log.Warn("Attempted to update a non-existent task: " + task.Id);
                    return false;
                }

                taskDb.Status = TaskStatus.Errored.ToString();
                taskDb.ErrorMessage = task.ErrorMessage;
                taskDb.DateCompleted = DateTime.Now;

                // The caller's log file is kept only when no log is stored yet, so an earlier log
                // such as the one set when the task started stays on the row.
                if (string.IsNullOrEmpty(taskDb.LogFile))
                {
                    taskDb.LogFile = task.LogFile;
                }

                taskDb.CreateActivity = task.CreateActivity;
                taskDb.ActivityMessage = task.ActivityMessage;
                taskDb.ActivityURL = task.ActivityURL;
                taskDb.ThumbnailURL = task.ThumbnailURL;
                taskDb.Password = null;

                // A missing error number defaults to 1, the same rule as in SetTaskComplete.
                taskDb.ErrorNumber = task.ErrorNumber.HasValue ? task.ErrorNumber : 1;

                if (task.ErrorType.HasValue)
                {
                    taskDb.ErrorType = task.ErrorType.Value.ToString();
                }
                else
                {
                    taskDb.ErrorType = string.Empty;
                }

                // A null OutputFiles list throws here before the save and ends in the DataError
                // SoapException.
                taskDb.OutputFileCount = task.OutputFiles.Count;

                if (externalJobTime.HasValue)
                {
                    taskDb.ExternalJobTime = externalJobTime.Value;
                }

                if (!string.IsNullOrEmpty(externalJobData))
                {
                    taskDb.ExternalJobData = externalJobData;
                }

                dataAccess.Save();
               

                // The stored row's ParentId decides whether this is a top-level task that sends
                // the completion notice.
                if (!taskDb.ParentId.HasValue)
                {
                    IList<int> childTaskIds = dataAccess.GetAllChildTaskIds(taskDb);
                    projectService.NotifyComplete(taskDb, childTaskIds);
                }

                if (!string.IsNullOrEmpty(taskDb.ProcessingServer))
                {
                    taskProcessorService.SetLastTaskProcessed(taskDb.Processor, taskDb.DateCompleted.Value);
                }

                return true;
            }
            catch (System.Web.Services.Protocols.SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {

                _Log.Error("SetTaskErrored(): Exception while Updating Task: " + (task != null ? task.Id.ToString() : "(null)"), ex);
                throw new System.Web.Services.Protocols.SoapException("Error Updating Task. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Cancels a task by id alone, with a fixed error message and the server time as
        /// completion. When the stored row is top-level, every child id found is set to Cancelled
        /// with "Parent task was killed." before the notice goes out.
        /// </summary>
        [System.Web.Services.WebMethod]
        public bool SetTaskKilled(string serviceToken, int taskId)
        {
            try
            {
                var projectService = new TasksService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var taskRepository = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                Validate(serviceToken);
                _Log.Info("Setting Task " + taskId + " to Killed");
                var taskDb = taskRepository.Get(taskId);

                if (taskDb == null)
                {
                    _Log.Warn("Attempted to update a non-existent task: " + taskId);
                    return false;
                }

                taskDb.Status = TaskStatus.Cancelled.ToString();
                taskDb.ErrorMessage = "A user requested this task to be killed.";
                taskDb.DateCompleted = DateTime.Now;
                // The stored password is cleared, as the completed and errored paths also do.
                taskDb.Password = null;

                taskRepository.Save();

                if (!taskDb.ParentId.HasValue)
                {
                    IList<int> childTaskIds = taskRepository.GetAllChildTaskIds(taskDb);
                    // Child statuses are updated only for a non-empty list. NotifyComplete still
                    // receives the list, whether null or empty.
                    if (childTaskIds != null && childTaskIds.Count > 0)
                    {
                        taskRepository.SetAllTaskStatuses(childTaskIds, TaskStatus.Cancelled.ToString(), "Parent task was killed.");
                    }
                    projectService.NotifyComplete(taskDb, childTaskIds);
                }

                return true;
            }
            catch (System.Web.Services.Protocols.SoapException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Only the id is logged, since this call receives no task object.
                _Log.Error("SetTaskKilled(): Exception while Updating Task: " + taskId, ex);
                throw new System.Web.Services.Protocols.SoapException("Error Updating Task. See Server Logs for more details.", new System.Xml.XmlQualifiedName("DataError"));
            }
}

        #endregion
    }
}
