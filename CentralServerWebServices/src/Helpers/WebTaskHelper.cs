using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using CentralServerWebServices.Models.SOAP;
using log4net;

namespace CentralServerWebServices.Helpers
{
    /// <summary>
    /// Turns stored tasks into the WebTask a task processor receives, and creates the tasks a
    /// client asks for.
    /// </summary>
    public static class WebTaskHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The WebTask of a stored task, with its project, the configuration of the processor's
        /// plug-in for its type, its parameters, child tasks, log and the post-task action of its
        /// schedule. The Revit version is the project's external Revit version for cloud projects,
        /// else the project's Revit server version when it is a version number, else
        /// recoveryRevitVersion. Null when the processor has no plug-in for the task's type.
        /// </summary>
        public static WebTask BuildTask(SkyscraperProjectService skyscraperProjectService, TasksDataRepository tasksRepository, TaskLogDataRepository taskLogRepository,
            Task task, Project project, string recoveryRevitVersion, IList<TaskSchedule> schedules, List<TaskPlugin> plugins, List<int> childTaskIds, List<TaskParameter> parameters)
        {
            var plugin = plugins.FirstOrDefault(p => p.TaskType != null && p.TaskType.Trim().ToLower() == task.TypeName.Trim().ToLower());
            if (plugin == null)
            {
                _Log.Debug("No plugin of type " + task.TypeName + " for task " + task.Id);
                return null;
            }

            var webTask = new WebTask
            {
                Id = task.Id,
                Name = task.Name,
                TypeName = task.TypeName,
                Target = task.Target,
                RevitUserId = task.RevitUserId,
                Server = task.Server,
                Processor = task.Processor,
                ParentId = task.ParentId,
                ChildTaskIds = childTaskIds ?? new List<int>(),
                Configuration = plugin.Configuration,
                SpecificUserCredentials = task.SpecificUserCredentials,
                Username = task.Username,
                Password = task.Password,
                OutputRootFolder = task.OutputRootFolder,
                DateCreated = task.DateCreated,
                DateStarted = task.StartDate,
                LogFile = task.LogFile,
                ErrorMessage = task.ErrorMessage,
                ErrorNumber = task.ErrorNumber,
                TaskProcessId = task.TaskProcessId,
                FileLoadTime = task.FileLoadTime,
                CreateActivity = task.CreateActivity,
                ActivityMessage = task.ActivityMessage,
                ActivityURL = task.ActivityURL,
                ThumbnailURL = task.ThumbnailURL,
                RevitVersion = recoveryRevitVersion
            };

            WebTaskScope scope;
            if (Enum.TryParse(task.Scope, true, out scope))
            {
                webTask.Scope = scope;
                webTask.TargetType = scope;
            }
            WebTaskStatus status;
            if (Enum.TryParse(task.Status, true, out status))
            {
                webTask.Status = status;
            }

            if (project != null)
            {
                webTask.Project = project.Name;
                webTask.ProjectId = project.ExternalId;
                webTask.ProjectWorkingFolder = project.WorkingFolder;
                string serverVersion = project.RevitServerVersion?.Trim().ToLower();
                int version;
                if ((serverVersion == "skyscraper" || serverVersion == "bim360docs") && !String.IsNullOrEmpty(project.ExternalProjectRevitVersion))
                {
                    webTask.RevitVersion = project.ExternalProjectRevitVersion;
                }
                else if (int.TryParse(serverVersion, out version))
                {
                    webTask.RevitVersion = serverVersion;
                }
            }

            foreach (var parameter in parameters ?? (IEnumerable<TaskParameter>)task.TaskParameters)
            {
                webTask.Parameters.Add(new WebTaskParameter { Name = parameter.Name, Value = parameter.Value });
            }

            foreach (var log in taskLogRepository.GetAll(task.Id))
            {
                webTask.EventLogs.Add(new WebTaskEventLog { Date = log.Created, Message = log.LogEntry });
            }

            var schedule = schedules?.FirstOrDefault(s => s.Id == task.DefinitionId);
            if (schedule != null && !String.IsNullOrEmpty(schedule.PostTaskActionType))
            {
                webTask.PostAction = new WebTaskPostAction { TypeName = schedule.PostTaskActionType };
                foreach (var parameter in schedule.TaskActionParameters)
                {
                    webTask.PostAction.Parameters.Add(new WebTaskParameter { Name = parameter.ParameterName, Value = parameter.ParameterValue });
                }
            }

            return webTask;
        }

        /// <summary>
        /// Creates, for a user, a task of a schedule for each model of the schedule's project whose
        /// file name matches modelName ("*" and "?" as wildcards, case ignored). The override
        /// parameters apply only when allowed. Returns the number of tasks created.
        /// </summary>
        public static int CreateTasks(string databaseConnectionString, string projectConnectionString, string userName, int taskScheduleId, bool allowOverrideTaskParams,
            string databaseServer, WebTaskParameter[] overrideParams, string modelName)
        {
            var user = new UserService(databaseConnectionString).GetUserByUserName(userName);
            if (user == null)
            {
                _Log.Info("CreateTasks(): unknown user " + userName);
                return 0;
            }

            var schedule = new TasksDataRepository(databaseConnectionString, projectConnectionString).GetTaskSchedule(taskScheduleId);
            if (schedule == null)
            {
                _Log.Info("CreateTasks(): no task schedule " + taskScheduleId);
                return 0;
            }

            var project = new ProjectDataRepository(databaseConnectionString, projectConnectionString).GetProject(schedule.ProjectId);
            if (project == null)
            {
                _Log.Info("CreateTasks(): no project for task schedule " + taskScheduleId);
                return 0;
            }

            var pattern = new Regex("^" + Regex.Escape(modelName ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
            List<RevitServerModel> models;
            using (var context = new RevitDataContext(databaseConnectionString))
            {
                models = context.RevitServerModels.Where(m => m.ProjectId == project.Id).ToList()
                    .Where(m => pattern.IsMatch(Path.GetFileName(m.Path.Replace('\\', '/')))).ToList();
            }

            int created = 0;
            foreach (var model in models)
            {
                created += TaskHelper.CreateTask(project, user.Id, schedule, databaseConnectionString, projectConnectionString, databaseServer, model,
                    allowOverrideTaskParams ? overrideParams : null, "WebService", null).Count;
            }
            return created;
        }
    }
}
