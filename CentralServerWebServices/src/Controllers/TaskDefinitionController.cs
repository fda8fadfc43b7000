/*
 * Serves the REST/TaskDefinition endpoints that list, read, create and copy a project's task
 * schedules, and list the task plugin types a schedule can be created from. Each action builds its
 * own repositories or services from the shared connection strings, loads rows, turns each
 * TaskSchedule into a WebTaskDefinition through webTaskDefFromTaskSchedule, and wraps the result
 * in an HttpResponseMessage. Project lookups use the caller's string id, while schedule queries
 * use the project's numeric Id. Every public action catches any exception, logs it through the one
 * static logger, and answers 500. The only state shared between calls is that logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Description;
using System.Security.Claims;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http.ModelBinding;
using log4net;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Globals;
using CentralServerWebServices.Models.SOAP;
using CentralServerWebServices.Filters;
using AdministratorConsole.Core.Services;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// The class-level authentication filter covers every action here; several actions repeat it
    /// with AcceptSecurityToken set, and the role filters on each action narrow access further.
    /// </summary>
    [AuthenticationFilter]
    [RoutePrefix("REST/TaskDefinition")]
    public class TaskDefinitionController : ApiController
    {
        /// <summary>
        /// One logger for all controller instances, named after this type through reflection so its
        /// entries are grouped under the controller's full name.
        /// </summary>
        private static ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region APIs

        /// <summary>
        /// Returns every schedule of one project, each mapped to a WebTaskDefinition; a project
        /// with no schedules yields 200 with an empty list.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<WebTaskDefinition>))]
        [RoleAuthorizationFilter(Roles="Administrator,Project Coordinator")] //user must be an administrator or project coordinator
        public HttpResponseMessage GetAll(string projectId)
        {
            try
            {
                // The raw projectId from the caller goes into the log line as given.
                _Log.Info("Retrieving all task definitions for project " + projectId);

                //Get the project
                Project project = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString).GetProject(projectId);
                // The project is looked up by the caller's string id; a miss ends the request with
                // 404 before any schedule query runs.
                if (project == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Project " + projectId + " not found");
                }


                // Schedules are queried by the project's numeric Id, not by the string the caller
                // sent.
                List<TaskSchedule> tasks = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetAllProjectTaskSchedules(project.Id);

                List<WebTaskDefinition> webTasks = new List<WebTaskDefinition>();
                // The loaded project is passed to each mapping so every result carries the
                // project's ExternalId.
                foreach (TaskSchedule task in tasks)
                {
                    WebTaskDefinition webTask = webTaskDefFromTaskSchedule(task, project);
                    webTasks.Add(webTask);
                }


                // The list is returned in the order the repository produced it; nothing here sorts
                // it.
                return Request.CreateResponse(HttpStatusCode.OK, webTasks);
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; the caller gets a fixed message without
                // details.
                _Log.Error("An unexpected error occured getting the task definitions", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured getting the task definitions");
            }
        }

        /// <summary>
        /// Reads one schedule by its numeric id and returns it mapped, or 404 when the id does not
        /// exist.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(WebTask))]
        [AuthenticationFilter(AcceptSecurityToken=true)]
        [RoleAuthorizationFilter(Roles="Administrator,Project Coordinator")]
        public HttpResponseMessage Get(int id)
        {
            try
            {

                TaskSchedule taskSchedule = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetTaskSchedule(id);
                // Only a missing schedule gives 404; the project is looked up afterwards and its
                // absence does not stop the request.
                if (taskSchedule == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Specified TaskDefinition Id was not found");
                }

                // If this returns null, the mapping still succeeds because it reads the ExternalId
                // through a null-conditional, so ProjectId comes back null.
                Project project = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString).GetProject(taskSchedule.ProjectId);

                WebTaskDefinition webTaskDef = webTaskDefFromTaskSchedule(taskSchedule, project);

                return Request.CreateResponse(HttpStatusCode.OK, webTaskDef);

            }
            catch (Exception ex)
            {
                _Log.Error("An unexpected error occured retrieving task definition details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured retrieving task definition details");
            }
        }

        
        /// <summary>
        /// Creates a schedule from the newest plugin whose type or display name matches typeName,
        /// filled with the plugin's default parameters, and returns it with 201.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.Created, "successful creation")]
        [SwaggerResponse(HttpStatusCode.BadRequest, "no matching typename, or bad projectId")]
        [AuthenticationFilter(AcceptSecurityToken=true)]
        [RoleAuthorizationFilter(SupportedTokenTypes = new DalrafenOAuthTokenType[] { DalrafenOAuthTokenType.UserInteractive, DalrafenOAuthTokenType.App, DalrafenOAuthTokenType.External })] //Cookie authentication (from the web), AppToken authentication (from a custom app) or External (from Data Sync)
        public HttpResponseMessage Post(string typeName, string projectId)
        {
            try
            {

                // All three helpers share the same two connection strings; the "Task Schedule Only
                // On Change Default" setting read next falls back to false when it cannot be
                // found.
                ProjectDataRepository dbRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                TaskPluginService taskPluginService = new TaskPluginService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                TaskScheduleService taskSchedService = new TaskScheduleService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                //get the on change default
                bool onlyOnChangeDefault = SystemSettingsHelper.GetBool(DatabaseConnectionStrings.DatabaseConnectionString, "Task Schedule Only On Change Default", false);


                Project project = dbRepo.GetProject(projectId);
                // An unknown project answers 404 before any plugin is loaded or anything is
                // written.
                if (project == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Project " + projectId + " not found");
                }

                //get the task type
                List<TaskPlugin> taskPlugins = taskPluginService.GetLastestTaskPlugins();
                // Matching upper-cases both sides, so "export" matches a TaskType or DisplayName
                // of "EXPORT" or "Export"; the first plugin in list order wins, and plugins with a
                // null field are simply not matched on it.
                TaskPlugin taskPlugin = taskPlugins.FirstOrDefault(p => (p.TaskType?.ToUpper() == typeName.ToUpper()) || (p.DisplayName?.ToUpper() == typeName.ToUpper()));
                // No matching plugin answers 400, and no schedule is created.
                if (taskPlugin == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "No matching task definition found for " + typeName);
                }

                //get any platform overrides
                List<Dictionary<string, string>> options = new List<Dictionary<string, string>>();
                // Each option is a dictionary with exactly the keys "Name" and "Value"; platform
                // parameters are added first, then plugin parameters, and names are not
                // de-duplicated across the two.
                if (taskPlugin.ParsedPlatformParameters != null)
                {
                    foreach (TaskSchedulePlatformParameter opt in taskPlugin.ParsedPlatformParameters)
                    {
                        Dictionary<string, string> option = new Dictionary<string, string>();
                        options.Add(option);
                        option.Add("Name", opt.Name);
                        // A missing default becomes an empty string, so every option carries a
                        // non-null Value.
                        option.Add("Value", opt.Default ?? "");
                    }
                }
                // add plugin parameters as well
                if (taskPlugin.ParsedPluginParameters != null)
                {
                    foreach (TaskScheduleInputParameter param in taskPlugin.ParsedPluginParameters)
                    {
                        Dictionary<string, string> option = new Dictionary<string, string>();
                        options.Add(option);
                        option.Add("Name", param.Name);
                        // Same rule as the platform parameters: a null ParameterDefault is sent as
                        // an empty string.
                        option.Add("Value", param.ParameterDefault ?? "");
                    }
                }

                // Only the first comma-separated scope is used: Scopes "Project,Model" gives
                // "Project"; null Scopes gives a null scope.
                string scope = taskPlugin.Scopes?.Split(',')?.FirstOrDefault();

                // The arguments are positional and must follow CreateTaskSchedule's parameter
                // order; the literal values are passed through unchanged, with the setting read
                // above in its slot and the collected options as the initial parameters.
                TaskSchedule taskSchedule = taskSchedService.CreateTaskSchedule(projectId, taskPlugin.DisplayName, taskPlugin.TaskType, scope,
				                                                                "*", 5, null, "NONE", null, string.Empty, onlyOnChangeDefault, false, false, false, true, string.Empty, options);

                _Log.Info("Created a new " + typeName + " task(s) via API in Project " + projectId);

                // The newly created schedule is mapped with the already-loaded project, so the
                // response carries the project's ExternalId.
                WebTaskDefinition webTaskDef = webTaskDefFromTaskSchedule(taskSchedule, project);

                // Answers 201 with the mapped definition in the body; no Location header is set.
                return Request.CreateResponse(HttpStatusCode.Created, webTaskDef);

            }
            catch (Exception ex)
            {
                _Log.Error("An unexpected error occured processing the task definition creation details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task definition creation details");
            }
        }


        //gets a list of the available task types provided
        [AuthenticationFilter(AcceptSecurityToken = true)]
        [RoleAuthorizationFilter(SupportedTokenTypes = new DalrafenOAuthTokenType[] { DalrafenOAuthTokenType.UserInteractive, DalrafenOAuthTokenType.App, DalrafenOAuthTokenType.External })] //Cookie authentication (from the web), AppToken authentication (from a custom app) or External (from Data Sync)
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<WebTaskType>))]
        [Route("types")]
        public HttpResponseMessage GetAvailableTypes()
        {
            try
            {

                TaskPluginService taskPluginService = new TaskPluginService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                //get the task types
                List<TaskPlugin> taskPlugins = taskPluginService.GetLastestTaskPlugins();
                // Each plugin is copied field by field into a WebTaskType, with TaskType becoming
                // Name; no filtering or sorting is applied.
                List<WebTaskType> result = new List<WebTaskType>();
                foreach (var item in taskPlugins)
                {
                    result.Add(new WebTaskType
                    {
                        Name = item.TaskType,
                        DisplayName = item.DisplayName,
                        Category = item.Category,
                        ConfigHeader = item.ConfigHeader,
                        Extensions = item.Extensions,
                        Platforms = item.Platforms,
                        Scopes = item.Scopes
                    });
                }

                // The list is handed over typed as IList<WebTaskType> and sent with status 201
                // Created.
                return Request.CreateResponse(HttpStatusCode.Created, (IList<WebTaskType>)result);

            }
            catch (Exception ex)
            {
                _Log.Error("An unexpected error occured processing the list of available tasks", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the list of available tasks");
            }
        }


        /// <summary>
        /// Returns null when the definition passes, otherwise the message of the first rule it
        /// breaks, checking in the order below: null, DaysOfWeek, ScheduleTimeOption, DaysOfMonth,
        /// then the time-option combinations.
        /// </summary>
        private string validateDefinition(WebTaskDefinition def)
        {
            //null check
            if (def == null)
            {
                return "No task definition provided";
            }

            //There are two rules to consider.  1 - The DaysOfWeek value can be multiple comma separated dashes, but they must all be valid.  2 - The DaysOfWeek value cannot have WEEKEND -- that is a property of the shorthand web UI.  
            if (!string.IsNullOrEmpty(def.DaysOfWeek))
            {
                // The value is split on commas with no trimming, so " MON" keeps its leading space
                // when compared.
                string[] daysArray = def.DaysOfWeek.Split(',');

                bool foundMatch = false;
                // foundMatch becomes true as soon as any entry equals any DAYSOFWEEK option,
                // ignoring case, and is never reset; the error below fires only when no entry
                // matched at all.
                foreach (string day in daysArray)
                {
                    foreach (string option in WebTaskDefinition.DAYSOFWEEK)
                    {
                        if (day.ToUpper() == option.ToUpper())
                        {
                            foundMatch = true;
                        }
                    }
                }

                if (foundMatch == false)
                {
                    return "The DaysOfWeek value is invalid. Valid Options are: " + string.Join(",", WebTaskDefinition.DAYSOFWEEK);
                }
            }


            //There are three rules to consider.  1 - The ScheduleTimeOption value cannot be comma separated dashes.  2 - it has to match the list of values.  3 - WEEKEND is not supported

            if (!string.IsNullOrEmpty(def.ScheduleTimeOption) && !WebTaskDefinition.AVAILABLETIMES.Contains(def.ScheduleTimeOption))
            {
                // Contains uses plain string equality, so this check is case-sensitive, unlike the
                // upper-cased switch further down.
                return "The ScheduleTimeOption value is invalid. Valid Options are: " + string.Join(",", WebTaskDefinition.AVAILABLETIMES);
            }


            //There are two rules to consider.  1 - The DaysOfMonth value can be multiple comma separated dashes, but they must all be a valid number.  2 - The DaysOfMonth value cannot have WEEKEND -- that is a property of the shorthand web UI.  
            if (!string.IsNullOrEmpty(def.DaysOfMonth))
            {
                // Every comma-separated entry must parse as a whole number from 1 to 31: "1,15,31"
                // passes, and so does "1, 15" because int.TryParse accepts surrounding spaces,
                // while "0", "32" or "1-5" fail.
                string[] daysArray = def.DaysOfMonth.Split(',');

                foreach (string day in daysArray)
                {
                    int dayNum;
                    // A non-numeric entry and an out-of-range one give the same message.
                    if (int.TryParse(day, out dayNum) == false)
                    {
                        return "The DaysOfMonth value is invalid. Valid Options are 1-31";
                    }

                    if (dayNum < 1 || dayNum > 31)
                    {
                        return "The DaysOfMonth value is invalid. Valid Options are 1-31";
                    }
                }
            }
            

            //Combinations won't work, they have to have values
            if (def.ScheduleOption == WebTaskDefinition.ScheduleOptionType.Time)
            {
                // A Time schedule needs a time option; without one, the switch below is never
                // reached.
                if (string.IsNullOrEmpty(def.ScheduleTimeOption))
                {
                    return "If a timed option is selected, a schedule time option must also be selected";
                }

                // WEEKLY, 2WEEK and 3WEEK need DaysOfWeek, and MONTHLY needs DaysOfMonth; any
                // other time option needs no companion value.
                switch (def.ScheduleTimeOption.ToUpper())
                {
                    case "WEEKLY":
                    case "2WEEK":
                    case "3WEEK":
                        if (string.IsNullOrEmpty(def.DaysOfWeek))
                        {
                            return "If a weekly schedule time option is selected, a DaysOfWeek value must also be selected";
                        }
                        break;
                    case "MONTHLY":
                        if (string.IsNullOrEmpty(def.DaysOfMonth))
                        {
                            return "If a monthly schedule time option is selected, a DaysOfMonth value must also be selected";
                        }
                        break;
                }
            }

            // Null means every rule passed.
            return null;
        }

        /// <summary>
        /// Maps a stored schedule to the API shape; proj may be null, which leaves ProjectId null,
        /// and the mapping writes nothing back to the database.
        /// </summary>
        private WebTaskDefinition webTaskDefFromTaskSchedule(TaskSchedule taskSched, Project proj)
        {
            WebTaskDefinition webTask = new WebTaskDefinition();
            webTask.Id = taskSched.Id;
            webTask.Name = taskSched.Name;
            webTask.Enabled = taskSched.Enabled;
            webTask.Scope = taskSched.Scope;
            webTask.Target = taskSched.Target;
            webTask.ProjectId = proj?.ExternalId;

            WebTaskDefinition.ScheduleOptionType scheduleOption;
            // The stored text must equal an enum member name, with case significant; if it does
            // not, ScheduleOption keeps its default value and no error is raised.
            if (Enum.TryParse<WebTaskDefinition.ScheduleOptionType>(taskSched.ScheduleOption, out scheduleOption))
            {
                webTask.ScheduleOption = scheduleOption;
            }

            webTask.DaysOfWeek = taskSched.DaysOfWeek;
            webTask.OnlyOnChange = taskSched.OnlyOnChange;
            webTask.ManualLaunchable = taskSched.ManualLaunchable;
            webTask.EmailNotification = taskSched.EmailNotification;
            webTask.AdministratorRequired = taskSched.AdministratorRequired;
            webTask.ManualTarget = taskSched.ManualTarget;
            webTask.Notes = taskSched.Notes;
            webTask.TypeName = taskSched.TaskType;


            // A new list is always created, so a schedule without parameters yields an empty
            // Parameters list rather than null.
            webTask.Parameters = new List<WebTaskParameter>();
            foreach (TaskScheduleParameter param in taskSched.TaskScheduleParameters)
            {
                WebTaskParameter webParam = new WebTaskParameter();
                webParam.Name = param.Name;
                webParam.Value = param.Value;
                webTask.Parameters.Add(webParam);
            }


            // A post action is attached only when a post-action type is stored; otherwise
            // PostAction stays unset and the action parameters are not read.
            if (!string.IsNullOrEmpty(taskSched.PostTaskActionType))
            {
                WebTaskPostAction postAction = new WebTaskPostAction();
                postAction.TypeName = taskSched.PostTaskActionType;
                // Action parameters are renamed from ParameterName/ParameterValue into the same
                // Name/Value shape used for task parameters.
                foreach (TaskActionParameter action in taskSched.TaskActionParameters)
                {
                    WebTaskParameter webParam = new WebTaskParameter();
                    webParam.Name = action.ParameterName;
                    webParam.Value = action.ParameterValue;
                    postAction.Parameters.Add(webParam);
                }
                webTask.PostAction = postAction;
            }

            return webTask;
        }

        /// <summary>
        /// Copies one schedule into another project after checking that the caller can access both
        /// projects, then returns the new copy as found in the target project.
        /// </summary>
        [AuthenticationFilter(AcceptSecurityToken = true)]
        [RoleAuthorizationFilter(SupportedTokenTypes = new DalrafenOAuthTokenType[] { DalrafenOAuthTokenType.UserInteractive, DalrafenOAuthTokenType.App, DalrafenOAuthTokenType.External })] //Cookie authentication (from the web), AppToken authentication (from a custom app) or External (from Data Sync)
        [Route("CopyFrom/{taskDefId}/{newProjectId}")]
        [SwaggerResponse(HttpStatusCode.OK, "successful copy", typeof(WebTaskDefinition))]
        [SwaggerResponse(HttpStatusCode.BadRequest, "invalid changes")]
        [SwaggerResponse(HttpStatusCode.NotFound, "task definition or project id not found")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "No access to source project or target project")]
        public HttpResponseMessage CopyTasksFrom(int taskDefId, string newProjectId)
        {
            try
            {
                ProjectService projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                TaskScheduleService taskSchedService = new TaskScheduleService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                
                //get the new task def
                TaskSchedule sourceTask = taskSchedService.GetTaskSchedule(taskDefId);
                // An unknown source schedule id answers 404 before any project is looked up.
                if (sourceTask == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Task Definition with Id " + taskDefId.ToString() + " was not found.");
                }
                
                //Get the source project from the task definition
                Project sourceProject = null;
                // A ProjectId of zero or below is treated as having no project and ends in the 404
                // below without a lookup.
                if (sourceTask.ProjectId > 0)
                {
                    // Get the source project Id
                    sourceProject = projectService.GetProjectById(sourceTask.ProjectId);
                }
                if (sourceProject == null)
                {
                    // Something wrong?  Throw Not Found
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Project for Task Definition with Id " + taskDefId.ToString() + " was not found.");
                }

                // Get the target project from the newProjectId
                Project targetProject = projectService.GetProjectByExternalId(newProjectId);
                // A missing target project answers 400 rather than 404 and is logged as a warning.
                if (targetProject == null)
                {
                    _Log.Warn($"Target Project with Id {newProjectId} was not found for task copy from {taskDefId}.");
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Target Project with Id " + newProjectId + " was not found.");
                }

                ClaimsIdentity claimsId = RequestContext.Principal?.Identity as ClaimsIdentity;
                string tokenType = claimsId.FindFirst("Type")?.Value;
                RevitUser user = null;

                if (claimsId != null)
                {
                    // Access checks need the ExternalId claim; without it the exception here
                    // reaches the catch block and becomes a 500 that includes this message.
                    Claim extIdC = claimsId.FindFirst("ExternalId");
                    if (extIdC == null)
                    {
                        throw new ApplicationException("There is no ExternalId claim for your token?");
                    }

                    // The user comes from the claim's ExternalId; the two access checks that
                    // follow are made against this user.
                    user = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetUser(extIdC.Value);

                    // The source project is checked first, so a caller without access to both
                    // projects gets the source-project message.
                    if (!projectService.CheckProjectAccess(user, sourceProject))
                    {
                        _Log.Warn($"User {user?.Email} does not have access to the source project {sourceProject.ExternalId} for task definition {taskDefId}.");
                        return Request.CreateErrorResponse(HttpStatusCode.Forbidden, "You do not have access to the source project for this task definition.");
                    }

                    if (!projectService.CheckProjectAccess(user, targetProject))
                    {
                        _Log.Warn($"User {user?.Email} does not have access to the target project {targetProject.ExternalId} for task definition {taskDefId}.");
                        return Request.CreateErrorResponse(HttpStatusCode.Forbidden, "You do not have access to the target project for this task definition.");
                    }
                }
                
                _Log.Info($"API Copying tasks from {taskDefId} to project {newProjectId} for user {user?.Email}.");

                // Snapshot of the target project's schedules before the copy; their ids are used
                // afterwards to tell new rows from old ones.
                List<TaskSchedule> orginialTasks = taskSchedService.GetAllTaskSchedulesByProjectId(new List<int> { targetProject.Id });

                // Only the single source schedule is copied, even though the service takes a list.
                List<TaskSchedule> taskSchedules = new List<TaskSchedule> { sourceTask };

                projectService.CopyTaskSchedules(targetProject, taskSchedules, orginialTasks);
                _Log.Info($"API Copied {taskSchedules.Count} task schedules from {sourceProject.ExternalId} to {targetProject.ExternalId}.");

                // The target project is read again after the copy so the newly created row can be
                // found.
                List<TaskSchedule> ts = taskSchedService.GetAllTaskSchedulesByProjectId(new List<int> { targetProject.Id });
                List<int> originalIds = orginialTasks.Select(t => t.Id).ToList();
                // The new schedule is the first row whose id was not in the snapshot and whose
                // TaskType equals the source's; if the copy added several rows of that type, only
                // the first one found is returned.
                TaskSchedule newTask = ts.Where(t => !originalIds.Contains(t.Id)).ToList().FirstOrDefault(t => t.TaskType == sourceTask.TaskType);
                WebTaskDefinition newWebTaskDef = null;
                // When no such row is found, the response is 200 with a null body.
                if (newTask != null)
                {
                    newWebTaskDef = webTaskDefFromTaskSchedule(newTask, targetProject);
                }
                return Request.CreateResponse(HttpStatusCode.OK, newWebTaskDef);
            }
            catch (Exception ex)
            {
                _Log.Error("An exception occurred during the CopyTasksFrom API call", ex);
                // Unlike the other actions, the exception's own message is included in the 500
                // response.
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Unexpected Issue: " + ex.Message);
            }
        }

        #endregion
    }
}
