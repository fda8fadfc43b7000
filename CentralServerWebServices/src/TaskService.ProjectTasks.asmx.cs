/*
 * Exposes SOAP web methods that let a client check whether a model belongs to a project, list a
 * project's manual task schedules, and create tasks from a schedule. Each public method checks the
 * license first and then the security token from DalrafenServiceHeader. The ASMX runtime fills
 * that header field from the incoming SOAP header named in each SoapHeader attribute. Most methods
 * then resolve the caller to a RevitUser, either through Active Directory or directly by email,
 * while CreateProjectFileTask passes the raw user name to WebTaskHelper instead. Repositories and
 * services are built per call from the shared DatabaseConnectionStrings. Any exception inside a
 * method's try block is logged and replaced with a SoapException carrying the DataError code, so
 * the client sees a generic message and the details stay in the server log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using CentralServerWebServices.Helpers;
using CentralServerWebServices.Models.SOAP;
using System.Xml;
using System.Web.Services.Protocols;
using log4net;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;
using System.Configuration;

namespace CentralServerWebServices
{
    public partial class TaskService : System.Web.Services.WebService
    {
        /// <summary>
        /// Answers whether modelIdentifier belongs to a project. It first tries a direct lookup as
        /// a Revit server model and then falls back to a path lookup through RevitModelService. It
        /// returns false only when both lookups miss; an unresolved caller or any lookup error ends
        /// in a SoapException instead.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool DoesModelExistInProject(string modelIdentifier)
        {
            // The license and token checks sit outside the try, so their InvalidLicense and
            // InvalidToken fault codes reach the client unchanged. Inside the try, the catch below
            // would replace them with DataError.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                SoapException soapEx1 = new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
                throw soapEx1;
            }

            // The user name, machine name and token from the same header are all passed to the
            // check.
            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                SoapException soapEx1 = new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                throw soapEx1;
            }

            try
            {
                // ProjectDataRepository needs both the main and the project connection strings;
                // the user lookups need only the main one.
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                RevitUserDataRepository revitUserDataRepos = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                ProjectDataRepository projectDataRepos = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                RevitUser revitUser = null;

                // A name without '@' is treated as an Active Directory account name and mapped to
                // a Revit user through its AD email. For example, "accountname" takes this branch,
                // while "name@domain" goes straight to the email lookup. If the AD lookup returns
                // null, revitUser stays null and the request is refused below.
                if (!DalrafenServiceHeader.UserName.Contains("@"))
                {
                    ActiveDirectoryUser activeDirectoryUser = userService.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                    if (activeDirectoryUser != null)
                    {
                        revitUser = revitUserDataRepos.GetUserByEmail(activeDirectoryUser.Email);
                    }
                }
                else
                {
                    revitUser = revitUserDataRepos.GetUserByEmail(DalrafenServiceHeader.UserName);
                }

                if (revitUser != null)
                {
                    // Direct match: the identifier is looked up as a Revit server model.
                    Project project = projectDataRepos.GetProjectByRevitServerModel(modelIdentifier);
                    if (project != null)
                    {
                        return true;
                    }
                    else
                    {
                        // Fallback: the identifier is treated as a path. FindModelByPath reports
                        // the owning project id through its out parameters, and only that id is
                        // used here; modelId and versionGUID are ignored.
                        RevitModelService modelService = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                        _Log.Info("Looking via fallback for " + modelIdentifier);
                        int? projectId;
                        int modelId;
                        string versionGUID;
                        if(modelService.FindModelByPath(modelIdentifier, out projectId, out modelId, out versionGUID))
                        {
                            project = projectDataRepos.GetProject(projectId.Value);
                            if(project != null)
                            {
                                _Log.Info("Found via fallback: " + modelIdentifier + " in " + project.Name);
                                return true;
                            }
                        }
                        // Reached when the path lookup fails, or when the project id it found does
                        // not resolve to a project.
                        return false;
                    }
                }
                else 
                {
                    // This InvalidUser fault is thrown inside the try, so the catch below replaces
                    // it with DataError. The client never receives the InvalidUser code, and the
                    // user name appears only in the logged exception.
                    _Log.Info("Unable to load Revit user: " );
                    SoapException soapEx1 = new SoapException("Unable to load Revit user: " + DalrafenServiceHeader.UserName, new XmlQualifiedName("InvalidUser"));
                    throw soapEx1;
                }
            }
            catch (Exception ex)
            {
                // Every failure in the try ends here, including the SoapException thrown above.
                // The model identifier is logged together with the original exception.
                _Log.Error("DoesModelExistInProject(): An unexpected error occured: " + modelIdentifier, ex);
                SoapException soapEx = new SoapException("Error Determining if the model exists in a project. See Server Logs for more details.", new XmlQualifiedName("DataError"));
                throw soapEx;
            }
        }

        #region Task Services
        /// <summary>
        /// Get Project Task Schedules based on the project name
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns>Task Schedule Details including Ids and Names</returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebTaskSchedule[] GetProjectTaskSchedules(string projectName)
        {
            // Same license, token and user-resolution sequence as DoesModelExistInProject. The two
            // checks must stay outside the try for their fault codes to reach the client.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                SoapException soapEx1 = new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
                throw soapEx1;
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                SoapException soapEx1 = new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                throw soapEx1;
            }

            try
            {
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                RevitUserDataRepository revitUserDataRepos = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                ProjectDataRepository projectDataRepos = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                RevitUser revitUser = null;

                if (!DalrafenServiceHeader.UserName.Contains("@"))
                {
                    ActiveDirectoryUser activeDirectoryUser = userService.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                    if (activeDirectoryUser != null)
                    {
                        revitUser = revitUserDataRepos.GetUserByEmail(activeDirectoryUser.Email);
                    }
                }
                else
                {
                    revitUser = revitUserDataRepos.GetUserByEmail(DalrafenServiceHeader.UserName);
                }

                if (revitUser != null)
                {
                    List<WebTaskSchedule> taskSchedules = new List<WebTaskSchedule>();

                    // The project is matched by name. When nothing matches, the empty list becomes
                    // a zero-length array rather than null.
                    Project project = projectDataRepos.GetProjectByName(projectName);
                    if (project != null)
                    {
                        // GetProjectTasks throws its own DataError SoapException on failure. The
                        // catch below logs that exception and replaces it with this method's
                        // message.
                        return GetProjectTasks(revitUser, project);
                    }

                    return taskSchedules.ToArray();
                }
                else
                {
                    // As in DoesModelExistInProject, this InvalidUser fault is caught by the
                    // enclosing catch and reaches the client as DataError.
                    _Log.Info("Unable to load Revit user");
                    SoapException soapEx1 = new SoapException("Unable to load Revit user", new XmlQualifiedName("InvalidUser"));
                    throw soapEx1;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetProjectTaskSchedules(): An unexpected error occured", ex);
                SoapException soapEx = new SoapException("Error Getting Project Task Schedules. See Server Logs for more details.", new XmlQualifiedName("DataError"));
                throw soapEx;
            }
        }

        /// <summary>
        /// Returns a list of task schedules that the user has access to and are manual schedules
        /// </summary>
        /// <param name="revitUser"></param>
        /// <param name="project"></param>
        /// <returns></returns>
        private WebTaskSchedule[] GetProjectTasks(RevitUser revitUser, Project project)
        {
            try
            {
                // The repository needs both connection strings because schedules are read per
                // project id.
                TasksDataRepository taskDataRepos = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                List<WebTaskSchedule> webTaskSchedules = new List<WebTaskSchedule>();

                if (project != null)
                {
                    List<TaskSchedule> taskSchedules = new List<TaskSchedule>();
                    // Users with administrator access to the project get the administrator set of
                    // manual schedules; everyone else gets the general manual set. The contents of
                    // each set are decided inside TasksDataRepository.
                    if (project.HasAdministratorAccess(revitUser))
                    {
                        taskSchedules = taskDataRepos.GetAllAdministratorManualTaskSchedules(project.Id);
                    }
                    else
                    {
                        taskSchedules = taskDataRepos.GetAllManualTaskSchedules(project.Id);
                    }

                    // Each schedule is flattened to Id, Name and a FileScoped flag. FileScoped is
                    // a case-insensitive substring test on Scope: "File" and "PerFile" both give
                    // true, while "Project" gives false.
                    foreach (TaskSchedule t in taskSchedules)
                    {
                        WebTaskSchedule taskSchedule = new WebTaskSchedule()
                        {
                            Id = t.Id,
                            Name = t.Name,
                            FileScoped = t.Scope.ToUpper().Contains("FILE")
                        };

                        webTaskSchedules.Add(taskSchedule);
                    }
                }

                // Returns an empty array when project is null or the repository returns no
                // schedules.
                return webTaskSchedules.ToArray();
            }
            catch (Exception ex)
            {
                _Log.Error("GetProjectTasks(): An unexpected error occured", ex);
                SoapException soapEx = new SoapException("Error Getting Project Tasks. See Server Logs for more details.", new XmlQualifiedName("DataError"));
                throw soapEx;
            }
        }

        /// <summary>
        /// Create a Project Task
        /// </summary>
        /// <param name="taskScheduleId"></param>
        /// <returns>The number of tasks created</returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public int CreateProjectTask(int taskScheduleId)
        {
            // The license check and then the token check run outside the try, as in the other web
            // methods.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                SoapException soapEx1 = new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
                throw soapEx1;
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                SoapException soapEx1 = new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                throw soapEx1;
            }

            try
            {
                // The project is derived from the schedule itself through ts.ProjectId, so the
                // client supplies only the schedule id.
                ProjectService projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString,DatabaseConnectionStrings.ProjectConnectionString);

                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                RevitUserDataRepository revitUserDataRepos = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TasksDataRepository taskDataRepos = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                RevitUser revitUser = null;

                if (!DalrafenServiceHeader.UserName.Contains("@"))
                {
                    ActiveDirectoryUser activeDirectoryUser = userService.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                    if (activeDirectoryUser != null)
                    {
                        revitUser = revitUserDataRepos.GetUserByEmail(activeDirectoryUser.Email);
                    }
                }
                else
                {
                    revitUser = revitUserDataRepos.GetUserByEmail(DalrafenServiceHeader.UserName);
                }

                if (revitUser != null)
                {
                    // Looks up the schedule before the project. The InvalidTaskSchedule and
                    // InvalidTaskScheduleProject faults below are thrown inside the try, so they
                    // reach the client as DataError and their specific text is kept only in the
                    // log.
                    TaskSchedule ts = taskDataRepos.GetTaskSchedule(taskScheduleId);

                    if (ts != null)
                    {
                        Project project = projectService.GetProjectById(ts.ProjectId);
                        if (project != null)
                        {
                            // Only the Count of the collection returned by TaskHelper.CreateTask
                            // goes back to the client. A result of 0 therefore means the call
                            // completed without creating any task. The four trailing arguments are
                            // passed as null.
                            return TaskHelper.CreateTask(project, revitUser.Id, ts, DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString, DatabaseConnectionStrings.ProjectDatabaseServer,null,null,null,null).Count;
                        }
                        else
                        {
                            _Log.Info("Unable to find task schedule project");
                            SoapException soapEx = new SoapException("Unable to find task schedule project", new XmlQualifiedName("InvalidTaskScheduleProject"));
                            throw soapEx;
                        }
                    }
                    else
                    {
                        _Log.Info("Unable to find task schedule");
                        SoapException soapEx = new SoapException("Unable to find task schedule", new XmlQualifiedName("InvalidTaskSchedule"));
                        throw soapEx;
                    }
                }
                else
                {
                    // Also caught by the enclosing catch and sent to the client as DataError.
                    _Log.Info("Unable to load Revit user");
                    SoapException soapEx1 = new SoapException("Unable to load Revit user", new XmlQualifiedName("InvalidUser"));
                    throw soapEx1;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("CreateProjectTask(): An unexpected error occured", ex);
                SoapException soapEx = new SoapException("Error Creating Project Task. See Server Logs for more details.", new XmlQualifiedName("DataError"));
                throw soapEx;
            }
        }

        /// <summary>
        /// Creates a task in Dalrafen for the specified task schedule and files in the model.
        /// </summary>
        /// <param name="taskScheduleId">The Id of the Task Schedule to create tasks from</param>
        /// <param name="modelName">Name of the model within the task to create a task for. This may contain a wildcard.</param>
        /// <returns>The number of tasks created</returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public int CreateProjectFileTask(int taskScheduleId, string modelName, WebTaskParameter[] overrideParams)
        {
            // Same license-then-token order as the other web methods, with both checks outside the
            // try.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                SoapException soapEx1 = new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
                throw soapEx1;
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                SoapException soapEx1 = new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                throw soapEx1;
            }

            try
            {
                // Overrides are enabled only when the AllowOverrideTaskParams app setting equals
                // "yes" in any letter case. "Yes" or "YES" enable them, while a missing key, an
                // empty value or "true" leave the flag false. overrideParams is passed to the
                // helper whether or not the flag is set.
                string allowOverrideTaskParamsConfig = ConfigurationManager.AppSettings["AllowOverrideTaskParams"];
                bool allowOverrideTaskParams = !string.IsNullOrEmpty(allowOverrideTaskParamsConfig) && allowOverrideTaskParamsConfig.ToUpper() == "YES";

                // User resolution, schedule lookup and modelName matching all happen inside
                // WebTaskHelper.CreateTasks, which receives the raw header user name rather than a
                // resolved RevitUser. Its return value is used as the count of created tasks.
                int tasksCreated = CentralServerWebServices.Helpers.WebTaskHelper.CreateTasks(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString, DalrafenServiceHeader.UserName, taskScheduleId, allowOverrideTaskParams, DatabaseConnectionStrings.ProjectDatabaseServer, overrideParams, modelName);

                // The count is logged before it is returned, so the server log records API-created
                // tasks even when the count is 0.
                _Log.Info("Created " + tasksCreated.ToString() + " task(s) via API.");
                return tasksCreated;

            }
            catch (Exception ex)
            {
                // Any exception from reading the setting or from WebTaskHelper is logged here and
                // returned to the client as a DataError fault.
                _Log.Error("CreateProjectTask(): An unexpected error occured", ex);
                SoapException soapEx = new SoapException("Error Creating Project Task. See Server Logs for more details.", new XmlQualifiedName("DataError"));
                throw soapEx;
            }
        }

        #endregion
    }
}
