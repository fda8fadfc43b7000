/*
 * Serves the REST/Project endpoints that list, create and update Dalrafen projects and that read a
 * project's file filters. Listing starts from the caller's token: a two-legged token sees every
 * project, and any other token sees only the projects of the user named by its ExternalId claim.
 * The query parameters then narrow that set in memory. Creation and update first run
 * RESTAuthHelper.CheckAuthorized and, for three-legged tokens, a role check. They then validate
 * the body against existing projects before writing through ProjectAddHelper or
 * ProjectDataRepository. Private helpers for removing members and checking GUIDs follow, and
 * ModelTimeController holds only a logger.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.ProjectType.SpacePlanning;
using CentralServerWebServices.Filters;
using CentralServerWebServices.Helpers;
using CentralServerWebServices.Models;
using CentralServerWebServices.Models.REST;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Web.Http;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// No class-level role filter is declared here, so GetAll has no role restriction of its own,
    /// while Post, Put and GetFileFilters add an Administrator role filter each.
    /// </summary>
    [AuthenticationFilter(AcceptSecurityToken=true)]
    [RoutePrefix("REST/Project")]
    public class ProjectController : ApiController
    {
        static log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// If not parameters passed in - returns all the projects - if any project name (and optionally a matching number passed in - 
        /// will return the first match -
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<DalrafenProject>))]
        [HttpGet]
        [Route("")]
        [Route("~/REST/Projects")]
        [Route("~/REST/Projects/name={name}")]
        public HttpResponseMessage GetAll(string projectId=null, string name = null, string number = null,string tag = null, string inactive=null)
        {
            // Only the first non-empty filter among projectId, name, number and tag is applied, so
            // ?name=Tower&number=12 filters by name alone; with none, the whole visible set is
            // returned.
            try
            {
                ProjectDataRepository projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                var includeInactive = false;
                if (!String.IsNullOrEmpty(inactive))
                {
                    // Only a case-insensitive "true" includes inactive projects; "1" or "yes"
                    // leave them out.
                    if (inactive.ToUpper() == "TRUE")
                    {
                        includeInactive = true;
                    }
                }
                _Log.Info("Retrieving projects via the API..." + Request.RequestUri);
                Project targetProject = null;
                IList<Project> projectList = new List<Project>();
                IList<Project> allProjects = null;

                // If the principal is missing or not claims-based, identity is null and the next
                // line throws, which ends in the 500 response.
                var identity = RequestContext.Principal?.Identity as ClaimsIdentity;
                // A token with no Type claim is treated as a user token, not as two-legged.
                if (identity.FindFirst("Type")?.Value != DalrafenOAuthTokenType.TwoLegged.ToString())
                {
                    _Log.Debug("Retrieving just the projects for one user...");
                    // For users - we want the projects - we were granted access to; for a 2L - we want everything....
                    var externalUserIdClaim = identity.FindFirst("ExternalId");
                    if (externalUserIdClaim == null)
                    {
                        // User tokens must carry an ExternalId claim to resolve the user whose
                        // project grants limit the list.
                        throw new System.ApplicationException("There is no ExternalId claim for your token?");
                    }

                    var userDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                    var user = userDataRepository.GetUser(externalUserIdClaim.Value);
                    _Log.Info("Retrieving all projects for: " + user?.Email);
                    // The repository returns only the projects this user was granted, optionally
                    // including inactive ones.
                    allProjects = projectDataRepository.GetAllProjects(user.Id,includeInactive);
                }
                else
                {
                    _Log.Debug("Retrieving all projects for 2-legged token");
                    allProjects = projectDataRepository.GetAllProjects(includeInactive);
                }

                // All visible projects are loaded first and every filter below narrows them in
                // memory.
                _Log.Info("There are " + allProjects.Count + " projects to post-filter.");
                if (!string.IsNullOrEmpty(projectId))
                {
                    // The external id match is exact and case-sensitive and yields at most one
                    // project.
                    targetProject = allProjects.FirstOrDefault(p => p.ExternalId == projectId);
                    if (targetProject != null)
                    {
                        projectList.Add(targetProject);
                    }
                }
                else if (!string.IsNullOrEmpty(name))
                {
                    // Name matching ignores case and surrounding spaces, so " tower " finds
                    // "Tower", and only the first match is returned.
                    targetProject = allProjects.FirstOrDefault(p => p.Name.ToUpper().Trim() == name.ToUpper().Trim());
                    if (targetProject != null)
                    {
                        projectList.Add(targetProject);
                    }
                }
                else if (!String.IsNullOrEmpty(number))
                {
                    // Number matching returns every match, and projects with an empty number are
                    // skipped before comparing.
                    projectList = allProjects.Where(p => (!String.IsNullOrEmpty(p.Number) && p.Number.ToUpper().Trim() == number.ToUpper().Trim())).ToList<Project>();
                }
                else if (!string.IsNullOrEmpty(tag))
                {
                    var tagRepository = new TagDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                    // Tags are pipe-separated and empty entries are dropped, so "A||B " gives "A"
                    // and "B " (trimmed to "B" at lookup).
                    var tagArray = tag.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    List<int> lookupTags = new List<int>();
                    foreach (var t in tagArray)
                    {
                        var lookupTag = tagRepository.Get(t.Trim());
                        if (lookupTag != null)
                        { 
                            lookupTags.Add(lookupTag.Id); 
                        }
                        else
                        {
                            // One unknown tag rejects the whole request with a 400 that echoes the
                            // tag as written.
                            return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The specified tag: " + t + " does not exist.");
                        }
                    }
                    var tagProjects = projectDataRepository.GetAllProjectsByTags(lookupTags, true);
                    foreach (var tp in tagProjects)
                    {
                        // Tag results are intersected with the caller's visible projects by Id, so
                        // a tag search returns nothing outside that set.
                        if (allProjects.Any(p => p.Id == tp.Id))
                        {
                            projectList.Add(tp);
                        }
                    }
                }
                else
                {
                    projectList = allProjects;
                }


                var responseModels = new List<DalrafenProject>();
                foreach (Project project in projectList)
                {
                    responseModels.Add(new DalrafenProject(project));
                }
             
                return Request.CreateResponse(HttpStatusCode.OK, responseModels);
            }
            catch (Exception e)
            {

                // Every failure, including missing claims or users, yields the same 500 message.
                _Log.Error("An unexpected error occured retrieving the project list", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured retrieving the project list");

            }

        }


        /// <summary>
        /// Creates a project from the body and answers 201 with the stored project, re-read by
        /// name.
        /// </summary>
        [RoleAuthorizationFilter(Roles = "Administrator")]
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(ProjectModel))]
        [Route("")]
        public HttpResponseMessage Post(ProjectModel model)
        {
            try
            {
                IDalrafenOAuthToken accessToken;
                // CheckAuthorized either returns a ready error response or supplies the token used
                // below.
                var accessResponse = RESTAuthHelper.CheckAuthorized(Request, out accessToken);
                if (accessResponse != null) { return accessResponse; }

                ThreeLeggedOAuthToken requestToken = null;
                // Only three-legged tokens get this role check; other token types go straight to
                // validation.
                if (accessToken.GetTokenType() == DalrafenOAuthTokenType.ThreeLegged)
                {
                    requestToken = accessToken as ThreeLeggedOAuthToken;
                    // When the "Coordinator Can Create Projects" setting is true (default false),
                    // Project Coordinator is allowed alongside Administrator.
                    bool coordinatorCanCreateProjects = SystemSettingsHelper.GetBool(DatabaseConnectionStrings.DatabaseConnectionString, "Coordinator Can Create Projects", false);
                    var roleList = new List<string>() { "Administrator" };
                    if (coordinatorCanCreateProjects)
                    {
                        roleList.Add("Project Coordinator");
                    }
                    accessResponse = RESTAuthHelper.ValidateRole(Request,requestToken, roleList);
                    if (accessResponse != null) { return accessResponse; }
                }


                // If there's no information for the project - nothing to do..
                if (model == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Missing body content for project creation details.");
                }

                // Names that FileHelper.IsValidFolderName rejects get a 400 before any service is
                // created.
                if (!FileHelper.IsValidFolderName(model.Name))
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, model.Name + " is an invalid project name");
                }

                RevitUserDataRepository userDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                var projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString,DatabaseConnectionStrings.ProjectConnectionString);
                var userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                var oAuthService = new OAuthService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                // The name is checked before the number, and the number only when given, so any
                // number of projects may omit one.
                if (projectService.GetProjectByName(model.Name) != null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.Conflict, "A project with the specified name already exists.");
                }
                if (!String.IsNullOrEmpty(model.Number))
                {
                    if (projectService.GetProjectByNumber(model.Number) != null)
                    {
                        return Request.CreateErrorResponse(HttpStatusCode.Conflict, "A project with the specified number already exists.");
                    }
                }

                // The creator is recorded as the three-legged user's name, or as "API" for other
                // token types.
                string requestUsername = (requestToken != null) ? requestToken.Username : "API";
                // A false result becomes an ApplicationException, which the second catch turns
                // into a 500 with its message.
                if (!ProjectAddHelper.CreateProject(model, requestUsername, userService, projectService, oAuthService))
                {
                    throw new System.ApplicationException("Unsuccessful Project Create From API. Check AdminWebService logs.");
                }

                // The project is re-read by name so the response reflects what was actually
                // stored.
                var responseModel = new DalrafenProject(projectService.GetProjectByName(model.Name));

                return Request.CreateResponse(HttpStatusCode.Created, responseModel);

            }
            catch (ArgumentException e)
            {
                _Log.Error("AddProject via REST: Invalid Input: " + e.Message, e);
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                _Log.Error("An unexpected error occured processing the project creation details", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task creation details. " + e.Message);
            }
        }


        /// <summary>
        /// Updates name, number, external Revit version and active flag, and saves only when at
        /// least one of them differs.
        /// </summary>
        [RoleAuthorizationFilter(Roles = "Administrator")]
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(DalrafenProject))]
        [SwaggerResponse(HttpStatusCode.NotModified,"The project was not modified (nothing returned)")]
        [Route("")]
        public HttpResponseMessage Put(DalrafenProject model)
        {
            try
            {
                IDalrafenOAuthToken accessToken;
                var accessResponse = RESTAuthHelper.CheckAuthorized(Request, out accessToken);
                if (accessResponse != null) { return accessResponse; }

                ThreeLeggedOAuthToken requestToken = null;
                if (accessToken.GetTokenType() == DalrafenOAuthTokenType.ThreeLegged)
                {
                    requestToken = accessToken as ThreeLeggedOAuthToken;
                    var roleList = new List<string>() { "Administrator", "Project Coordinator" };
                    accessResponse = RESTAuthHelper.ValidateRole(Request, requestToken, roleList);
                    // A failed role check is thrown rather than returned, so the caller receives
                    // the generic 500 instead of the role response.
                    if (accessResponse != null) { throw new Exception(accessResponse.ToString()); }
                }


                // If there's no information for the project - nothing to do..
                if (model == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Missing body content for project creation details.");
                }

                if (string.IsNullOrEmpty(model.ExternalProjectId))
                {
                    // Thrown here so that the ArgumentException catch answers with a 400.
                    throw new ArgumentException("You must specify a valid project External Id");
                }

                ProjectDataRepository projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                // The stored project is fetched by model.Id, and its fields are compared one by
                // one below.
                var project = projectDataRepository.GetProject(model.Id);
                if (project == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "A project with the specified external id was not found.");
                }
                var dbSave = false;
                if (project.Name != model.Name)
                {
                    project.Name = model.Name;
                    dbSave = true;
                }
                if (project.Number != model.Number)
                {
                    project.Number = model.Number;
                    dbSave = true;
                }
                if (model.ExternalRevitVersion != project.ExternalProjectRevitVersion)
                {
                    project.ExternalProjectRevitVersion = model.ExternalRevitVersion;
                    dbSave = true;
                }

                var projectBecomingActive = false;
                if (model.Active != project.Active)
                {
                    project.Active = model.Active;
                    dbSave = true;
                    projectBecomingActive = project.Active; // We know the value is different to whats in the DB so is only active when its gone from in-active to active.
                }
                // The reactivation request is sent before Save, so it goes out even if the save
                // below throws.
                if (projectBecomingActive)
                {
                    // Ask the project service to reactivate the project.
                    ServicesHelper.RequestReactiveProject(project.Id);
                }

                // With no differences the call answers 304 and writes nothing.
                if (!dbSave)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotModified, "The project was not modifed");
                }
                // Save is called on the same repository instance that returned project.
                projectDataRepository.Save();

                // The project is re-read after saving so the response shows the stored values.
                var responseModel = new DalrafenProject(projectDataRepository.GetProject(model.Id));

                return Request.CreateResponse(HttpStatusCode.OK, responseModel);

            }
            catch (ArgumentException e)
            {
                _Log.Error("UpdateProject via REST: Invalid Input: " + e.Message, e);
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                _Log.Error("An unexpected error occured processing the project update details", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task creation details");
            }
        }


        /// <summary>
        /// Returns the file filters of a project.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<ProjectFilterModel>))]
        [Route("{projectId}/fileFilters")]
        [RoleAuthorizationFilter(Roles = "Administrator")]
        [HttpGet]
        public HttpResponseMessage GetFileFilters(string projectId)
        {
            try
            {

                FileFilterDataRepository repo = new FileFilterDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

                List<ProjectFilterModel> projectFilters = new List<ProjectFilterModel>();

                // Each stored filter is copied into a response model, and ProjectId is taken from
                // the route value rather than from the filter.
                foreach (FileFilter filter in repo.GetAllFileFilters(projectId))
                {
                    ProjectFilterModel myFilter = new ProjectFilterModel();
                    myFilter.ExternalId = filter.ExternalId;
                    myFilter.ProjectId = projectId;
                    myFilter.Include = filter.Include;
                    myFilter.FilterType = filter.FilterType;
                    myFilter.Text = filter.Text;

                    projectFilters.Add(myFilter);
                }


                return Request.CreateResponse(HttpStatusCode.OK, projectFilters);


            }
            catch (Exception e)
            {
                _Log.Error("An unexpected error occured processing the task details", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task details");
            }

        }


        /// <summary>
        /// Passes the helper's nullable result through unchanged.
        /// </summary>
        private bool? DeleteUserProject(string userExternalId, string projectExternalId)
        {
            return ProjectAddHelper.RemoveUserFromProject(userExternalId, projectExternalId);
        }

        /// <summary>
        /// Returns null when the group is not linked to the project; otherwise returns the
        /// removal's own result.
        /// </summary>
        private bool? DeleteUserGroupProject(string userGroupExternalId, string projectExternalId)
        {
            var userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            var userGroupProject = userGroupService.GetUserGroupProject(projectExternalId, userGroupExternalId);
            if (userGroupProject == null)
                return null;

            return userGroupService.RemoveUserGroupFromProject(userGroupExternalId,projectExternalId);
        }

        /// <summary>
        /// Checks the member id first and the project id second, returning the first failure's
        /// message or (true, "") when both pass.
        /// </summary>
        private (bool, string) ValidateRemoveMemberRequest (RemoveMemberRequest request, string projectId) 
        {
            bool validGUIDs = IsValidGuid(request.ExternalMemberId);
            if (!validGUIDs) {
                return (validGUIDs, "The ExternalMemberId: " + request.ExternalMemberId + " is an invalid GUID.");
            }
            validGUIDs = IsValidGuid(projectId);
            if (!validGUIDs) {
                return (validGUIDs, "The projectId: " + projectId + " is an invalid GUID.");
            }
            return (validGUIDs, "");
        }

        /// <summary>
        /// A string counts as valid only if it parses as a GUID and is not Guid.Empty, which parses
        /// but is rejected.
        /// </summary>
        private bool IsValidGuid(string guidString)
        {
            Guid tempGuid = Guid.Empty;
            return Guid.TryParse(guidString, out tempGuid) && tempGuid != Guid.Empty;
        }

    }

    /// <summary>
    /// Declares only a logger and no actions.
    /// </summary>
    public class ModelTimeController : ApiController
    {
        static log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);



    }
}
