/*
 * Serves SOAP web methods for task servers and post-task-action processing: looking up a task's
 * configured post action, listing paper sizes, and sending notification email. Each public web
 * method first checks for an available license and then a token, throwing a SoapException with a
 * fault code before any data access. The private members run a post action on a background thread,
 * building the action's input from the task record, its project, its parameters and its output
 * files. They record the outcome in the task log and flag the task as completed with errors when
 * the action fails.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Collections.Concurrent;

using log4net;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using TaskActionAPI;

using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Models.DB;



using CentralServerWebServices.Models.SOAP;
using CentralServerWebServices.Helpers;
using CentralServerWebservices.Helpers;



namespace CentralServerWebServices
{
    public partial class TaskService : WebService
    {
        /// <summary>
        /// One logger shared by every instance, named after the declaring type so its entries can
        /// be filtered by class.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static object _LockObject = new object();
        
        #region Post Task Action Web Method Calls
        
        
        [WebMethod]
        public WebTaskPostAction LookupPostAction(string serviceToken, int taskId)
        {
            // Both guards run before the try blocks, so their SoapExceptions reach the client with
            // their own fault codes rather than being turned into DataError.
            if (!LicensingHelper.LicenseAvailable)
            {
                string errorMessage = "A valid Dalrafen license is unavailable";

                _Log.Info(errorMessage);
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                string errorMessage = "Invalid service token";

                _Log.Info("Invalid service token received");
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidToken"));
            }
            
            // The outer try only catches failures while the three repositories are being built,
            // and reports them as a DataError fault. Failures after that are handled by the inner
            // catch.
            try
            {
                TaskScheduleDataRepository taskScheduleDataAccess = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

                TasksDataRepository taskDataAccess = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                TaskActionParameterDataRepository taskActionParameterDataRepository = new TaskActionParameterDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

                
                // Every lookup failure inside this block is logged and returned as null, so the
                // client sees "no post action" and not a fault.
                try
                {
                    AdministratorConsole.Core.Models.DB.Task taskModel = taskDataAccess.Get(taskId);

                    if (taskModel == null)
                    {
                        _Log.Warn("LookupTaskAction(): Attempted to get a non-existent task: " + taskId.ToString());
                        return null;
                    }

                    // The schedule is found through the task's DefinitionId, not through the task
                    // id itself.
                    TaskSchedule taskSchedule = taskScheduleDataAccess.GetTaskSchedule(taskModel.DefinitionId);

                    if (taskSchedule == null)
                    {
                        _Log.Warn("LookupTaskAction(): Attempted to get the definition of task: " + taskId.ToString() + "/" + taskModel.Name + " but it no longer exists?");
                        return null;
                    }

                    // A schedule with no action type means no post action is configured, so null
                    // is returned and no parameter lookup is made.
                    if (string.IsNullOrEmpty(taskSchedule.PostTaskActionType))
                    {
                        return null;
                    }

                    
                    WebTaskPostAction returnValue = new WebTaskPostAction { TypeName = taskSchedule.PostTaskActionType };

                    // Parameters are keyed by the schedule's own Id. A null list leaves the
                    // returned Parameters collection as it was created.
                    IList<TaskActionParameter> taskActionParameters = taskActionParameterDataRepository.Get(taskSchedule.Id);

                    if (taskActionParameters != null)
                    {
                        foreach (TaskActionParameter parameter in taskActionParameters)
                        {
                            returnValue.Parameters.Add(new WebTaskParameter { Name = parameter.ParameterName, Value = parameter.ParameterValue });
                        }
                    }

                    return returnValue;
                }
                catch (Exception ex)
                {
                    _Log.Error("LookupPostAction(" + taskId.ToString() + "): An exception occurred retrieving the Post Action for task", ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("LookupPostAction(" + taskId.ToString() + "): An exception occurred retrieving the Task Post Actions", ex);
                
                throw new SoapException("Error Requesting Task Post Actions. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        #endregion
        
        #region Website Data Web Calls

        /// <summary>
        /// Gives the same paper-size array to every caller until the memory cache drops the entry,
        /// reading from the database only on a cache miss.
        /// </summary>
        [WebMethod]
        public WebPaperSize[] GetAllPaperSizes(string serviceToken)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                string errorMessage = "A valid Dalrafen license is unavailable";

                _Log.Info(errorMessage);
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                string errorMessage = "Invalid service token";

                _Log.Info("Invalid service token received");
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                // The cache key comes from this method's metadata, so the same key is built for
                // the check, the read and the store.
                if (MemoryCacheHelper.Contains(MemoryCacheHelper.FormatKeyFromMethod(MethodBase.GetCurrentMethod())))
                {
                    _Log.Debug("Accessing Existing PaperSizes from Memory Cache");

                    return (WebPaperSize[])MemoryCacheHelper.Get(MemoryCacheHelper.FormatKeyFromMethod(MethodBase.GetCurrentMethod()));
                }
                else
                {
                    PaperSizeService paperSizeService = new PaperSizeService(DatabaseConnectionStrings.DatabaseConnectionString);

                    List<WebPaperSize> returnValue = new List<WebPaperSize>();
                
                    foreach (PaperSize paperSize in paperSizeService.GetAllPaperSizes())
                    {
                        returnValue.Add(new WebPaperSize(paperSize));
                    }
                    
                    // AddOrGetExisting does not overwrite an entry that another request cached in
                    // the meantime. This call returns a separate array from the one it cached.
                    MemoryCacheHelper.AddOrGetExisting(MemoryCacheHelper.FormatKeyFromMethod(MethodBase.GetCurrentMethod()), returnValue.ToArray());
                        
                    return returnValue.ToArray();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllPaperSizes: Error retrieving paper sizes", ex);
                
                throw new SoapException("Error retrieving paper sizes", new XmlQualifiedName("DataError"));
            }
        }
        
        #endregion

        #region Misc Web Calls
        
        /// <summary>
        /// Unlike the other web methods, this one checks a per-user security token carried in the
        /// SOAP header. Once the guards pass, every failure is logged and swallowed, so the caller
        /// gets no fault.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public void SendEmail(string projectId, string recipients, string subject, bool highPriority, string content)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                string errorMessage = "A valid Dalrafen license is unavailable";

                _Log.Info(errorMessage);
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                string errorMessage = "Invalid security token";

                _Log.Info("Invalid security token received");
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidToken"));
            }

            RevitUserDataRepository userDataAccess = null;
            ProjectDataRepository projectDataRepository = null;
            try
            {
                userDataAccess = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                _Log.Info("Sending Email " + subject + " on behalf of task server " + DalrafenServiceHeader.MachineName);

                // Recipients may be separated by commas or semicolons. For example,
                // "ops;[coordinators]" gives the two entries "ops" and "[coordinators]". Empty
                // entries are kept at this point.
                IList<string> rawRecipients = new List<string>(recipients.Split(new char[] { ',', ';' }));

                // The loop bound is re-read on each pass, so addresses appended during expansion
                // are also visited. They are only compared against the placeholder.
                for (int ii = 0; ii < rawRecipients.Count; ii++)
                {
                    // The placeholder match ignores case, but it needs the exact bracketed text
                    // with no surrounding spaces.
                    if (rawRecipients[ii].ToUpper() == "[COORDINATORS]")
                    {
                        // The project lookup happens only when the placeholder is present. An
                        // unknown projectId throws, which skips the send, and the catch below logs
                        // it.
                        Project project = projectDataRepository.GetProject(projectId);

                        if (project == null)
                        {
                            throw new Exception("ProjectId: " + projectId + " does not match an existing project?");
                        }

                        // The placeholder entry is swapped for a marker string, and each
                        // notifiable user's address is appended to the end of the list.
                        var coordinators = userDataAccess.GetTaskUsersToNotify(project.Id, false, UserNotificationType.Warning_Note);

                        rawRecipients[ii] = "REMOVE ME";

                        foreach (var us in coordinators)
                        {
                            rawRecipients.Add(us.Email);
                        }
                    }
                }

                // The marker is stripped once expansion is done, so it is never passed to the
                // opt-out filter or the mailer.
                if (rawRecipients.Contains("REMOVE ME"))
                {
                    rawRecipients.Remove("REMOVE ME");
                }

                // Opt-out filtering runs after expansion, so it covers both the explicit
                // recipients and the expanded ones.
                rawRecipients = userDataAccess.RemoveEmailOptOutUsers(rawRecipients, UserNotificationType.Warning_Note);

                var combinedRecipients = String.Join(",", rawRecipients);

                // A false result from the mailer is only logged. The method still returns
                // normally.
                if (!EmailHelper.SendGroupEmail(DatabaseConnectionStrings.DatabaseConnectionString, combinedRecipients, subject, content, true, highPriority))
                {
                    _Log.Error("Was unable to send email " + subject + " to " + combinedRecipients);
                }
            }
            catch (Exception e)
            {
                _Log.Error("Exception while trying to send mail " + subject + " to " + recipients, e);
            }
            finally
            {
                // The repositories are declared outside the try so this block can dispose
                // whichever ones were created, even when construction or sending fails part-way.
                if (userDataAccess != null)
                {
                    userDataAccess.Dispose();
                }
                if (projectDataRepository != null)
                {
                    projectDataRepository.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the same license and service-token guards as the public methods, throwing a
        /// SoapException with an InvalidLicense or InvalidToken fault code.
        /// </summary>
        private void Validate(string serviceToken)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                string errorMessage = "A valid Dalrafen license is unavailable";

                _Log.Info(errorMessage);
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                string errorMessage = "Invalid service token";

                _Log.Info("Invalid service token received");
                
                throw new SoapException(errorMessage, new XmlQualifiedName("InvalidToken"));
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Returns the schedule's post action type name, or null when the schedule is missing or
        /// the type is empty. It also returns null when the type reads "none" after trimming, in
        /// any case. For example, " None " gives null and "Export" gives "Export".
        /// </summary>
        private string GetPostAction(TaskScheduleDataRepository taskScheduleDataAccess, int definitionId)
        {
            string taskActionName = null;

            TaskSchedule definitionModel = taskScheduleDataAccess.GetTaskSchedule(definitionId);

            if (definitionModel != null && !string.IsNullOrEmpty(definitionModel.PostTaskActionType) && definitionModel.PostTaskActionType.Trim().ToLower() != "none")
            {
                taskActionName = definitionModel.PostTaskActionType;
            }

            return taskActionName;
        }
        
        /// <summary>
        /// Runs the action on a background thread and returns at once, so the web request does not
        /// wait for it. A background thread does not keep the process alive at shutdown.
        /// </summary>
        private void ExecuteThreadedPostAction(ITaskActionProcessor taskActionProcessor, TaskActionConfig actionConfig, WebTask webTask)
        {
            new Thread(() =>
            {
                _Log.Info("Task: " + webTask.Id + ": Starting action task thread");

                // A false result from ExecutePostAction leads to SetPostTaskActionFailed with a
                // new repository. The processor name is passed, or null when there is no
                // processor.
                if (!ExecutePostAction(taskActionProcessor, actionConfig, webTask))
                {
                    TasksDataRepository taskDataAccess = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                    SetPostTaskActionFailed(taskDataAccess, webTask.Id, taskActionProcessor?.GetName());
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Returns false only when no processor is given or an exception escapes to the outermost
        /// catch. It returns true even when the action itself fails or the repositories cannot be
        /// created. Action failures are recorded on the task record and in the task log instead.
        /// </summary>
        private bool ExecutePostAction(ITaskActionProcessor taskActionProcessor, TaskActionConfig actionConfig, WebTask task)
        {
            try
            {
                // PostActionWait is in seconds. For example, a setting of 5 sleeps 5000 ms on the
                // calling thread before any work starts.
                if (Properties.Settings.Default.PostActionWait > 0)
                {
                    _Log.Info("By instruction, sleeping for " + Properties.Settings.Default.PostActionWait.ToString() + " seconds before starting PostAction, so that files can catch up.");
                    Thread.Sleep(Properties.Settings.Default.PostActionWait * 1000);
                }

                _Log.Info("Starting post task action: " + taskActionProcessor?.GetName());

                if (taskActionProcessor != null)
                {
                    TasksDataRepository taskDataAccess = null;

                    // Each dependency is built in its own try, so a failure is logged and leaves
                    // it null. The check below then skips all work but still returns true.
                    try
                    {
                        taskDataAccess = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Exception occured generating TasksDataRepository", ex);
                    }

                    SystemSettingService systemSettingService = null;

                    try
                    {
                        systemSettingService = new SystemSettingService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Exception occured generating SystemSettingService", ex);
                    }

                    if (taskDataAccess != null && systemSettingService != null)
                    {
                        try
                        {
                            _Log.Info("Retrieving task for post task action: " + task.Id);
                            AdministratorConsole.Core.Models.DB.Task taskRecord = taskDataAccess.Get(task.Id);
                            
                            _Log.Info("Retrieving task parameters for: " + taskRecord.Id);
                            List<AdministratorConsole.Core.Models.DB.TaskParameter> taskParameters = taskRecord.TaskParameters.ToList();

                            _Log.Info("Task: " + task.Id + ": Prepare task for post task action");

                            // The action receives its own Task object, built from the web task's
                            // fields plus the stored record's name. The name falls back to
                            // "TypeName:Id", for example "Export:42".
                            var actionParameters = new TaskActionAPI.Task(DatabaseConnectionStrings.DatabaseConnectionString) 
                            { 
                                Id = task.Id, 
                                Name = taskRecord == null ? (task.TypeName + ":" + task.Id) : taskRecord.Name, 
                                TypeName = task.TypeName, 
                                Target = task.Target, 
                                TargetType = task.TargetType.ToString()
                            };

                            // Project details are copied only when the task has a project id and
                            // that project exists. The project's ExternalId also goes into
                            // actionConfig as the current project.
                            if (taskRecord.ProjectId.HasValue)
                            {
                                ProjectDataRepository projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                                var project = projectDataRepository.GetProject(taskRecord.ProjectId.Value);


                                if (project != null)
                                {
                                    actionConfig.CurrentProjectId = project.ExternalId;
                                    actionParameters.ProjectName = project.Name;
                                    actionParameters.ProjectId = project.ExternalId;
                                    actionParameters.ProjectWorkingFolder = project.WorkingFolder;
                                }
                            }

                            actionParameters.RevitUserId = task.RevitUserId;
                            actionParameters.Server = task.Server;
                            actionParameters.Status = TaskActionAPI.Task.TaskStatusEnum.Unknown;
                            actionParameters.OutputRootFolder = taskRecord.OutputRootFolder;


                            _Log.Info("Task: " + task.Id + ": Adding task parameters");
                            Dictionary<string, string> actionParams = new Dictionary<string, string>();

                            // Every "[ProjectName]" token in a parameter value is replaced with
                            // the project name, and null values stay null. Writing through the
                            // indexer means a duplicate parameter name keeps its last value.
                            foreach (var taskParameter in taskParameters)
                            {                               
                                var paramValue = taskParameter.Value;
                                if (paramValue != null) {
                                    paramValue = paramValue.Replace("[ProjectName]", actionParameters.ProjectName);
                                }
                                actionParams[taskParameter.Name] = paramValue;
                            }
                            actionParameters.TaskParameters = actionParams;

                            _Log.Info("Task: " + task.Id + ": Retrieving project artifact path");
                            // The artifact root is normalised to end in exactly one trailing
                            // backslash. For example, "Out\\" and "Out" both become "Out\".
                            string projectArtifactPath = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Project Artifact Path").TrimEnd(new char[] { '\\' }) + "\\";

                            
                            if (!string.IsNullOrEmpty(projectArtifactPath))
                            {
                                _Log.Info("Project artifact path found");

                                actionParameters.OutputFiles = new List<string>();

                                // A leading ".\" is removed before each output path is joined to
                                // the artifact root. For example, ".\a.pdf" becomes "Out\a.pdf".
                                // Path.Combine would return a rooted output path unchanged.
                                foreach (string outputFile in task.OutputFiles)
                                {
                                    string adjustedFilePath = outputFile;

                                    if (adjustedFilePath.StartsWith(@".\"))
                                    {
                                        adjustedFilePath = adjustedFilePath.Substring(2);
                                    }

                                    actionParameters.OutputFiles.Add(Path.Combine(projectArtifactPath, adjustedFilePath));
                                }
                            }
                            else
                            {
                                _Log.Error("ExecutePostAction(" + task.Id + "): Unable to retrieve artifact path");
                            }

                            _Log.Info("Task: " + task.Id + ": Starting post task action");
                           
                            // A start entry is written to the task log before the processor runs,
                            // so the log shows the attempt even if the action never returns.
                            taskDataAccess.InsertTaskLog(new TaskLog { Task = taskRecord, Created = DateTime.Now, LogEntry = "Starting Post Action: " + taskActionProcessor.GetName() });

                            try
                            {
                                string taskActionProcessorMessage = string.Empty;

                                bool actionResult;

                                // An exception from the processor is counted as a failure. Its
                                // message is appended, on a new line, to any message already set,
                                // so both reach the task log.
                                try
                                {
                                    actionResult = taskActionProcessor.Execute(
                                        actionConfig,
                                        actionParameters,
                                        out taskActionProcessorMessage);
                                }
                                catch (Exception ex)
                                {
                                    actionResult = false;

                                    if (!string.IsNullOrEmpty(taskActionProcessorMessage))
                                    {
                                        taskActionProcessorMessage += Environment.NewLine;
                                    }
                                    taskActionProcessorMessage += ex.Message;
                                }

                                if (actionResult)
                                {
                                    _Log.Info(taskActionProcessorMessage);

                                    _Log.Info("Task: " + task.Id + ": Post task action completed successfully");
                                }
                                else
                                {
                                    _Log.Info(taskActionProcessorMessage);
                                    _Log.Info("Task: " + task.Id + ": Post task action did not complete successfully");

                                    // Normalises the error message to a non-null string before the
                                    // failure note is appended to it.
                                    if (string.IsNullOrEmpty(taskRecord.ErrorMessage))
                                    {
                                        taskRecord.ErrorMessage = "";
                                    }

                                    taskRecord.ErrorMessage = taskRecord.ErrorMessage + " Task Post Action: " + taskActionProcessor.GetName() + " encountered issues. See Log.";

                                    // The task is marked CompletedWithErrors and saved. A save
                                    // failure is logged but does not stop the log entries below.
                                    taskRecord.Status = "CompletedWithErrors";

                                    try
                                    {
                                        taskDataAccess.Save();
                                    }
                                    catch (Exception ex)
                                    {
                                        _Log.Error("Error attempting to change status of task " + taskRecord.Id + " because of failed post action.", ex);
                                    }
                                }

                                // The success flag is always logged. The processor message is then
                                // split on newlines into separate log entries, with empty lines
                                // dropped. For example, "copied 3\r\nfailed 1" gives two entries.
                                taskDataAccess.InsertTaskLog(new TaskLog { Task = taskRecord, Created = DateTime.Now, LogEntry = "Post Action Success: " + actionResult});
                                if (!string.IsNullOrEmpty(taskActionProcessorMessage))
                                {
                                    var outputMessages = taskActionProcessorMessage.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (var outputMessage in outputMessages)
                                        taskDataAccess.InsertTaskLog(new TaskLog { Task = taskRecord, Created = DateTime.Now, LogEntry = outputMessage });
                                }
                            }
                            catch (Exception ex)
                            {
                                _Log.Error("Error attempting post task action: " + task.Id, ex);
                                taskDataAccess.InsertTaskLog(new TaskLog { Task = taskRecord, Created = DateTime.Now, LogEntry = "EXCEPTION during Task Action: " + ex.GetType().Name + ": " + ex.Message });
                            }
                        }
                        catch (Exception ex)
                        {
                            // This catch handles failures while preparing the action. The log
                            // entry refers to the task by TaskId, not by the loaded record, and a
                            // failure to write it is logged in turn.
                            _Log.Error("Exception inside of task action thread for task: " + task.Id, ex);
                            try
                            {
                                taskDataAccess.InsertTaskLog(new TaskLog { TaskId = task.Id, Created = DateTime.Now, LogEntry = "EXCEPTION during Task Action: " + ex.GetType().Name + ": " + ex.Message });
                            }
                            catch (Exception ex2)
                            {
                                _Log.Error("Exception occured retrieving task log: " + task.Id, ex2);
                            }
                        }
                    }

                    return true;
                }
                else
                {
                    _Log.Info("Task: " + task.Id + ": Post task action not found");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions that reach this point, including any from the wait setting or the
                // sleep, are logged at Info level and reported as false.
                _Log.Info("Exception of task action for task: " + task.Id, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the project's "Use Working Copy in BIM360" setting parses as true
        /// and the task's Dalrafen.DalrafenModelId parameter names a model that has been published
        /// for this project.
        /// </summary>
        private bool ShouldOverrideTaskParameterUseWorkingCopyInBim360(Project project, string databaseConnectionString, string projectConnectionSting, List<TaskParameter> taskParameters)
        {
            var shouldOverride = false;

            // Both conditions are worked out even when the first is false, so the debug line below
            // always reports every input.
            var isLiveModel = IsLiveModel(project);

            var dalrafenModelId = Guid.Empty;
            // The model id is taken from the first parameter with this exact name. If the
            // parameter is absent or its value does not parse as a Guid, no lookup is made and
            // hasPublishedModel is false.
            var paramDalrafenModelId = taskParameters.FirstOrDefault(x => x.Name == "Dalrafen.DalrafenModelId");
            if (paramDalrafenModelId != null)
                Guid.TryParse(paramDalrafenModelId.Value, out dalrafenModelId);
            var hasPublishedModel = dalrafenModelId != Guid.Empty ? HasPublishedModel(project.Id, databaseConnectionString, projectConnectionSting, dalrafenModelId) : false;

            shouldOverride = isLiveModel && hasPublishedModel;
            _Log.Debug($"ShouldOverrideTaskParameterUseWorkingCopyInBim360 - project: [{project.Id}-{project.Name}], isLiveModel: {isLiveModel}, dalrafenModelId: {dalrafenModelId}, hasPublishedModel: {hasPublishedModel} => result: {shouldOverride}");

            return shouldOverride;
        }

        /// <summary>
        /// Returns true when any published model of the project carries the given model id. A
        /// project with no published models gives false.
        /// </summary>
        private bool HasPublishedModel(int projectId, string databaseConnectionString, string projectConnectionString, Guid dalrafenModelId)
        {
            // Loads every published model record for the project on each call. Nothing is cached
            // between calls.
            var publishedModels = GetRevitServerModelPublicsByProjectId(projectId, databaseConnectionString, projectConnectionString);
            // Matches on the exact DalrafenModelId among every published model of the project.
            var hasPublishedModel = publishedModels.Any(m => m.DalrafenModelId==dalrafenModelId);
            _Log.Debug($"ShouldOverrideTaskParameterUseWorkingCopyInBim360 - HasPublishedModel with projectId: {projectId}, dalrafenModelId: {dalrafenModelId}, publishedModels count: {publishedModels.Count}, result: {hasPublishedModel}");
            return hasPublishedModel;
        }

        /// <summary>
        /// Creates a new service for each call and returns its list for the given project.
        /// </summary>
        private List<AdministratorConsole.Core.Models.DB.RevitServerModelPublished> GetRevitServerModelPublicsByProjectId(int projectId, string databaseConnectionString, string projectConnectionString)
        {
            var revitModelPublicService = new RevitServerModelPublishedService(databaseConnectionString, projectConnectionString);
            return revitModelPublicService.GetByProjectId(projectId);
        }

        /// <summary>
        /// Reads the project's working-copy setting as a boolean. A null project, a missing setting
        /// or text that bool.TryParse rejects gives false. "True" is accepted in any letter case.
        /// </summary>
        private bool IsLiveModel(Project project)
        {
            var isLiveModel = false;
            bool.TryParse(project?.ProjectSettings.FirstOrDefault(x => x.Name == "Use Working Copy in BIM360")?.Value, out isLiveModel);
            return isLiveModel;
        }

        /// <summary>
        /// Produces indented JSON that leaves out null properties and skips reference loops instead
        /// of failing on them. Any serialization error is swallowed and gives an empty string.
        /// </summary>
        private string SerializeToJson(object myObject)
        {
            string responseStr = string.Empty;
            try
            {
                JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
                {
                    Formatting = Newtonsoft.Json.Formatting.Indented,
                    NullValueHandling = NullValueHandling.Ignore,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                };

                responseStr = JsonConvert.SerializeObject(myObject, jsonSerializerSettings);
            }
            catch (Exception)
            {
            }

            return responseStr;
        }

        #endregion

        #region Internal Use Members
        
        /// <summary>
        /// Reads the artifact root setting on first access and keeps it for later calls on this
        /// service instance, with one trailing backslash.
        /// </summary>
        public string ProjectArtifactPath
        {
            get
            {
                if (_projectArtifactPath == null)
                {
                    _projectArtifactPath = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Project Artifact Path").TrimEnd(new char[] { '\\' }) + "\\";
                }

                return _projectArtifactPath;
            }
        }

        /// <summary>
        /// Reads the server location setting on first access and keeps it for later calls on this
        /// instance. The null check repeats the read while the stored value is still null.
        /// </summary>
        public string MasterServerLocation
        {
            get
            {
                if (_masterServerLocation == null)
                {
                    _masterServerLocation = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Main Server Location");
                }

                return _masterServerLocation;
            }
        }

        #endregion
    }
}
