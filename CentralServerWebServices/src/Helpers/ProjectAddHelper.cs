/*
 * Creates projects from REST or SOAP requests and manages project membership for users and groups.
 * CreateProject validates the request, resolves the creating user, and builds a settings
 * dictionary whose keys depend on the project type. It then inserts the project, applies
 * parameters, tags and plugin settings, and copies settings from a source project if one is named.
 * The SOAP overload only maps its request onto ProjectModel and calls the REST one.
 * ProcessUserAssignment and ProcessGroupAssignment insert a membership link or replace the roles
 * on an existing one, and RemoveUserFromProject strips a user's roles and link, reporting the
 * outcome as a nullable bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.ProjectType.SpacePlanning;
using CentralServerWebServices.Models.REST;
using CentralServerWebServices.Models.SOAP;
using log4net;
using CentralServerWebServices.Properties;

namespace CentralServerWebServices.Helpers
{
  public static class ProjectAddHelper
  {
    #region Private Properties

    /// <summary>
    /// Logger shared by every method in the class; progress and failures of project creation are
    /// written here.
    /// </summary>
    private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #endregion Private Properties

    #region Public Methods

    /// <summary>
    /// Every explicit throw in this method happens before InsertNewProject is called; after the
    /// insert, plugin mapping failures and a missing source project are only logged. Callers learn
    /// of rejection through exceptions, since the method returns true whenever it does not throw.
    /// </summary>
    public static bool CreateProject(ProjectModel addProjectDetails, string user, UserService userService, ProjectService projectService, OAuthService oAuthService)
    {

      if (addProjectDetails == null)
      {
        throw new ArgumentException("Project details required");
      }

      if (String.IsNullOrEmpty(addProjectDetails.Name))
      {
        throw new ArgumentException("Unable to create project with an empty name.");
      }

      if (String.IsNullOrEmpty(addProjectDetails.ProjectType))
      {
        throw new ArgumentException("Revit server version can not be empty. Specify 'file', 'skyscraper', 'revit server version' or 'remote'");
      }

      if (!string.IsNullOrEmpty(addProjectDetails.SourceProject))
      {
        // A source project may be given either by name or by external id; the name is tried first,
        // and the same order is used again when the copy is made.
        if (projectService.GetProjectByName(addProjectDetails.SourceProject) == null && projectService.GetProjectByExternalId(addProjectDetails.SourceProject) == null)
        {
          throw new ArgumentException("Source project " + addProjectDetails.SourceProject + " does not exist.  Unable to copy settings.");
        }
      }

      if (!string.IsNullOrEmpty(addProjectDetails.ImportModelsFrom))
      {
        if (!System.IO.Directory.Exists(addProjectDetails.ImportModelsFrom))
        {
          throw new ArgumentException("Import models from folder " + addProjectDetails.ImportModelsFrom + "  does not exist.  Unable to import models.");
        }
      }

      // Trim and ToLower make the type test ignore case and surrounding spaces, so ' SkyScraper '
      // counts; BIM360 types need both a project and a Revit version before any lookup is tried.
      if (addProjectDetails.ProjectType.Trim().ToLower() == "skyscraper" || addProjectDetails.ProjectType.Trim().ToLower() == "bim360docs")
      {
        if (string.IsNullOrEmpty(addProjectDetails.BIM360Project) || string.IsNullOrEmpty(addProjectDetails.ExternalProjectRevitVersion))
        {
          throw new ApplicationException("Invalid BIM360 project details. Must specify the Project Id and Revit Version");
        }

      }

      _Log.Info("====> Creating new project: " + addProjectDetails.Name);

      RevitUser creatingUser = null;
      // The literal user name 'API' skips the lookup and uses an in-memory user with Id -1, so
      // that id is what InsertNewProject receives as the creator.
      if (user == "API")
      {
        //this is a user account created by Dynamo.  
        creatingUser = new RevitUser { Id = -1, Firstname = "API", Lastname = "User" };
      }
      else
      {
        creatingUser = userService.GetUserByUserName(user);
      }

      // Keys added here become the new project's settings; Dictionary.Add throws on a repeated
      // key, so each case adds a given key at most once.
      var projectSettings = new Dictionary<string, string>();
      SkyscraperProjectService skyscraper = null;

      projectSettings.Add("AutocadSupport", addProjectDetails.AutocadSupport ? "true" : "false");
      projectSettings.Add("RevitSupport", addProjectDetails.RevitSupport ? "true" : "false");

      switch (addProjectDetails.ProjectType.Trim().ToLower())
      {
        case "file":
          //this is ANY folder based project.  it includes normal folder project as well as revit server, vault, synergis, etc.


          if (string.IsNullOrEmpty(addProjectDetails.WorkingFolder))
          {
            throw new ArgumentException("File based project requires a working folder");
          }

          // The first ';'-separated entry is the working folder and the rest become SubFolders,
          // e.g. 'C:\Jobs;Arch;MEP' gives WorkingFolder 'C:\Jobs' and SubFolders 'Arch;MEP', while
          // 'C:\Jobs' alone gives an empty SubFolders.
          var workingFolders = addProjectDetails.WorkingFolder.Split(';');

          projectSettings.Add("WorkingFolder", workingFolders[0]);

          if (workingFolders.Length == 1)
          {
            projectSettings.Add("SubFolders", "");
          }
          else
          {
            var subFolders = workingFolders.ToList();
            subFolders.RemoveAt(0);
            projectSettings.Add("SubFolders", String.Join(";", subFolders));
          }

          projectSettings.Add("Recursive", addProjectDetails.IncludeSubfolders ? "true" : "false");

          break;
        case "skyscraper":
        case "bim360docs":

          skyscraper = new SkyscraperProjectService(DatabaseConnectionStrings.DatabaseConnectionString);

          // The lookup is wrapped in a delegate so it can be repeated after a rescan. It compares
          // the upper-cased request value with either the project name or the SkyscraperId, using
          // the A360 list for 'skyscraper' and the BIM360 list otherwise. SingleOrDefault throws
          // if more than one project matches.
          Func<SkyscraperProject> again =
              () =>
              {
                string project = addProjectDetails.BIM360Project.ToUpper();
                if (addProjectDetails.ProjectType.Trim().ToLower() == "skyscraper")
                {
                  return
                      skyscraper.GetAllAvailableA360SkyscraperProjects()
                          .Where(p => p.Name.ToUpper() == project || p.SkyscraperId.ToUpper() == project)
                          .SingleOrDefault();
                }

                return
                    skyscraper.GetAllAvailableBIM360SkyscraperProjects()
                        .Where(p => p.Name.ToUpper() == project || p.SkyscraperId.ToUpper() == project)
                        .SingleOrDefault();
              };

          var bim360Or360Project = again();

          if (bim360Or360Project == null)
          {
            // When the project is not yet known, a scan is started and the lookup is retried.
            ServicesHelper.ScanForBIM360Projects();

            // The loop runs all three passes, sleeping 10 seconds before each, so a miss on the
            // first lookup holds the request about 30 seconds; the result of the last pass is the
            // one kept.
            for (int i = 0; i < 3; i++)
            {
              Thread.Sleep(10000);

              bim360Or360Project = again();

            }

          }

          if (bim360Or360Project == null)
          {
            throw new ArgumentException("Unable to find BIM360 project.");
          }

          _Log.Info("BIM360: " + bim360Or360Project.Name + " " + bim360Or360Project.Id + " " +
                    bim360Or360Project.SkyscraperId);


          // The stored external id is the matched project's SkyscraperId, not the value the caller
          // passed, which may have been the project name.
          projectSettings.Add("ExternalProjectId", bim360Or360Project.SkyscraperId);
          projectSettings.Add("ExternalProjectRevitVersion", addProjectDetails.ExternalProjectRevitVersion);

          // A BIM360 token must exist; its Id is stored so the new project is tied to that token.
          var authToken = OAuthHelper.GetAuthToken(oAuthService.GetAllOauthTokens(), "BIM360");

          if (authToken == null)
          {
            throw new ArgumentException("A valid BIM360 token cannot be found");
          }

          projectSettings.Add("OAuthTokenId", authToken.Id.ToString());

          break;
        case "revitserver":
        case "remote":

          if (string.IsNullOrEmpty(addProjectDetails.WorkingFolder))
          {
            throw new ArgumentException("Remote Revit Server project requires a working folder");
          }

          Regex regex = new Regex(@"RSN://([^/]+)/(.+)", RegexOptions.IgnoreCase);

          if (!regex.IsMatch(addProjectDetails.WorkingFolder))
          {
            throw new ArgumentException("Remote Revit Server project requires a working Revit Server path");
          }

          // Remote projects keep their path under 'Source' rather than 'WorkingFolder', marked by
          // ProjectContents 'Remote'.
          projectSettings["Source"] = addProjectDetails.WorkingFolder;
          projectSettings["ProjectContents"] = "Remote";
          if (!String.IsNullOrEmpty(addProjectDetails.ExternalProjectRevitVersion))
          {
            // When a Revit version is given, it replaces the project type itself, so
            // InsertNewProject receives the version string as the type instead of 'remote' or
            // 'revitserver'.
            addProjectDetails.ProjectType = addProjectDetails.ExternalProjectRevitVersion;
          }

          break;
        case "projectwise":
          // ProjectWise needs a Revit version, an external id and a data source; WorkingFolder is
          // stored as given, even when empty.
          if (string.IsNullOrEmpty(addProjectDetails.ExternalProjectRevitVersion))
          {
            throw new ArgumentException("ProjectWise project requires a external project revit version");
          }
          if (string.IsNullOrEmpty(addProjectDetails.ExternalProjectId))
          {
            throw new ArgumentException("ProjectWise project requires a external project Id");
          }
          if (string.IsNullOrEmpty(addProjectDetails.ProjectExternalDataSource))
          {
            throw new ArgumentException("ProjectWise project requires a project external data source");
          }
          projectSettings["WorkingFolder"] = addProjectDetails.WorkingFolder;
          projectSettings["ExternalProjectRevitVersion"] = addProjectDetails.ExternalProjectRevitVersion;
          projectSettings["ProjectExternalDatasource"] = addProjectDetails.ProjectExternalDataSource;
          projectSettings["ExternalProjectId"] = addProjectDetails.ExternalProjectId;
          break;
        // Any other type is inserted with only the two support flags as settings and no
        // type-specific check.
        default:

          break;
      }
      // creatingUser must not be null here. A user name that the lookup does not find fails at this
      // point, after the settings have been built.
      string externalId = projectService.InsertNewProject(creatingUser.Id, addProjectDetails.Name, addProjectDetails.Number, addProjectDetails.Office, addProjectDetails.Address,
          addProjectDetails.IsSecure,
          addProjectDetails.ProjectType, projectSettings, Settings.Default.PasswordAppend, false, Settings.Default.DatabaseNameTemplate, addProjectDetails.RemoteMonitored, addProjectDetails.RemoteMachine);

      // An empty external id from the insert skips parameters, tags and plugin settings; the
      // method still goes on to the source-project step.
      if (!String.IsNullOrEmpty(externalId))
      {
        string category = "Project Parameters";
        var projSettingsService = new ProjectSettingsService(DatabaseConnectionStrings.DatabaseConnectionString);
        // The new project is reloaded by external id because the follow-up services work with its
        // numeric Id.
        var newProject = projectService.GetProjectByExternalId(externalId);
        if (addProjectDetails.ProjectParameters != null && addProjectDetails.ProjectParameters.Any())
        {
          // Each request parameter becomes a setting in the 'Project Parameters' category, keyed
          // by its parameter name.
          foreach (var newModel in addProjectDetails.ProjectParameters)
          {
            var cat = projSettingsService.GetProjectSetting(newProject.Id, category, newModel.ParameterValue);
            projSettingsService.InsertSetting(newProject.Id, category, newModel.ParameterName, newModel.ParameterValue);
          }
        }
        if (addProjectDetails.Tags != null && addProjectDetails.Tags.Count > 0)
        {
          var tagService = new TagService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
          // Tags are applied by external id, while the other follow-up steps use newProject.Id.
          tagService.UpdateProjectTags(externalId, addProjectDetails.Tags);
        }
        if (addProjectDetails.ProjectPluginSettings != null && addProjectDetails.ProjectPluginSettings.Any())
        {
          var projPluginSettingsService = new ProjectPluginSettingService(DatabaseConnectionStrings.DatabaseConnectionString);
          foreach (ProjectPluginSettingModel newModel in addProjectDetails.ProjectPluginSettings)
          {
            _Log.Info(string.Format("AddProject: mapping the project plugin setting {0} : {1} to the new project: {2}", newModel.Id, newModel.plugInSettingType, addProjectDetails.Name));
            // A failed mapping is logged and the loop moves on to the next setting; it does not
            // change the method's result.
            bool bSucceedToAdd = projPluginSettingsService.UpdateAssignedProjectPluginSetting(newProject.Id, newModel.plugInSettingType, newModel.Id);
            if (!bSucceedToAdd)
            {
              _Log.Error(string.Format("AddProject: unable to map the project plugin setting {0} : {1} to the new project: {2}", newModel.Id, newModel.plugInSettingType, addProjectDetails.Name));
            }
          }
        }
      }

      if (!string.IsNullOrEmpty(addProjectDetails.SourceProject))
      {
        // Looked up again by name and then by external id, matching the earlier validation.
        var sourceProject = projectService.GetProjectByName(addProjectDetails.SourceProject);
        if (sourceProject == null)
        {
          sourceProject = projectService.GetProjectByExternalId(addProjectDetails.SourceProject);
        }

        // DoSpacePlanningCopy catches and logs its own exceptions, so it cannot stop the settings
        // copy below.
        DoSpacePlanningCopy(sourceProject, projectService.GetProjectByExternalId(externalId));

        if (sourceProject != null)
        {
          _Log.Info("AddProject: Copying project contents from " + addProjectDetails.SourceProject +" to the new project.");
          // TrimEnd followed by one backslash leaves exactly one trailing separator: 'D:\Queries'
          // and 'D:\Queries\' both become 'D:\Queries\'.
          var reportsFolderLocation = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Report Query Location").TrimEnd('\\') + "\\";
          var sheetTemplateFolderLocation = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Datasheet Template Location").TrimEnd('\\') + "\\";

          // The Copy* flags from the request choose which parts of the source project are copied
          // into the new one.
          projectService.CopyProjectSettings(reportsFolderLocation, sheetTemplateFolderLocation, sourceProject, externalId,
              addProjectDetails.CopyProjectMessage, addProjectDetails.CopyAssignedUsers,
              addProjectDetails.CopyReports, addProjectDetails.CopyDatasheets, addProjectDetails.CopyTasks,
              addProjectDetails.CopyTaskProcessors, addProjectDetails.CopyFolderStructure,
              addProjectDetails.CopyFileFilters,
              addProjectDetails.CopyGlueSettings, addProjectDetails.CopyViewerSettings,
              addProjectDetails.CopyDatabaseScripts, addProjectDetails.CopyWebEditingAttributes);

          //Running database scripts does not fail on execution error our support level makes it unclear what
          //the developer intend when this does fail. 
          if (addProjectDetails.CopyDatabaseScripts)
          {
            // Runs only when CopyDatabaseScripts is set, after the settings copy, passing the
            // datasheet template folder location and the new project's external id.
            var projectDataService = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString,
                DatabaseConnectionStrings.ProjectConnectionString);

            projectDataService.RunCustomSQL(sheetTemplateFolderLocation, externalId);
          }
        }
        else
        {
          _Log.Error("AddProject: the specified template project name: " + addProjectDetails.SourceProject + " was not found?");
        }
      }

      _Log.Info("====> Adding a new project: " + addProjectDetails.Name + " / " + addProjectDetails.Number + ": COMPLETED.");
      return true;

    }

    /// <summary>
    /// Looks up the plugin named 'Space Planning' and logs when it is absent; any exception is
    /// logged rather than thrown, so CreateProject continues.
    /// </summary>
    private static void DoSpacePlanningCopy(Project source, Project target)
    {
      try
      {

        var projectPluginDataAccess = new ProjectPluginDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
        var spacePlanningPlugin = projectPluginDataAccess.GetByName("Space Planning");

        if (spacePlanningPlugin == null)
        {
          _Log.Error("[DoSpacePlanningCopy]: Error trying to initialize the Space Planning Plugin");
        }
      }
      catch (Exception ex)
      {
        _Log.Error("[DoSpacePlanningCopy]: Error trying to Copy " + ex.Message, ex);
      }
    }


    #endregion Public Methods

    /// <summary>
    /// Verify the project Id is a valid project in the database
    /// </summary>
    public static bool IsValidProject(ProjectService projectService, string projectId)
    {
      // True when a project with this external id exists; project names are not matched here.
      return projectService.GetProjectByExternalId(projectId) != null;
    }

    /// <summary>
    /// Maps the SOAP request onto ProjectModel and delegates: SkyscraperProject becomes
    /// BIM360Project, SkyscraperRevitVersion becomes ExternalProjectRevitVersion, and
    /// RevitServerVersion becomes the project type. Remote monitoring is switched off and Revit
    /// support on; AutocadSupport is not set here.
    /// </summary>
    public static bool CreateProject(Models.SOAP.AddProject addProjectDetails, string user, UserService userService, ProjectService projectService, OAuthService oAuthService)
    {
      return
          CreateProject(new ProjectModel
          {
            Name = addProjectDetails.Name,
            Number = addProjectDetails.Number,
            Office = addProjectDetails.Office,
            Address = addProjectDetails.Address,
            ImportModelsFrom = addProjectDetails.ImportModelsFrom,
            WorkingFolder = addProjectDetails.WorkingFolder,
            SourceProject = addProjectDetails.SourceProject,
            Tags = addProjectDetails.Tags,
            BIM360Project = addProjectDetails.SkyscraperProject,
            ExternalProjectRevitVersion = addProjectDetails.SkyscraperRevitVersion,
            ProjectType = addProjectDetails.RevitServerVersion,
            CopyReports = addProjectDetails.CopyReports,
            CopyAssignedUsers = addProjectDetails.CopyAssignedUsers,
            CopyDatabaseScripts = addProjectDetails.CopyDatabaseScripts,
            CopyDatasheets = addProjectDetails.CopyDatasheets,
            CopyFileFilters = addProjectDetails.CopyFileFilters,
            CopyFolderStructure = addProjectDetails.CopyFolderStructure,
            CopyGlueSettings = addProjectDetails.CopyGlueSettings,
            CopyProjectMessage = addProjectDetails.CopyProjectMessage,
            CopyTaskProcessors = addProjectDetails.CopyTaskProcessors,
            CopyTasks = addProjectDetails.CopyTasks,
            CopyViewerSettings = addProjectDetails.CopyViewerSettings,
            CopyWebEditingAttributes = addProjectDetails.CopyWebEditingAttributes,
            IsSecure = addProjectDetails.IsSecure,
            RemoteMonitored = false,
            RemoteMachine = null,
            CopySpacePlanningTables = addProjectDetails.CopySpacePlanningTables,
            RevitSupport = true
          }, user, userService, projectService, oAuthService);
    }

    /// <summary>
    /// Gives a user one role on a project. With no existing link, a ProjectRevitUser row is
    /// inserted and the requested role set; with a link, every role the user holds is removed
    /// before the requested one is set. Each remove or set that returns false makes the result
    /// false, but later steps still run, and the insert's own result is not checked. A member that
    /// GetUser does not find fails when its links are read.
    /// </summary>
    public static bool ProcessUserAssignment(ProjectRevitUserDataRepository projectRevitUserDataAccess, ProjectAssignmentModel assignment, Project project)
    {
      var userService = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
      RevitUser u = userService.GetUser(assignment.MemberId);

      bool allGood = true;

      // No link to this project means insert; any existing link, even one carrying no role, takes
      // the update path.
      if (u.ProjectRevitUsers.Where(pru => pru.ProjectId == project.Id).Count() == 0)
      {
        _Log.Debug("   Assigning " + u.Email + " to project: " + project.Name + " (insert)");
        // assign the user 
        var pru = new ProjectRevitUser();
        pru.ProjectId = project.Id;

        pru.RevitUserId = u.Id;

        projectRevitUserDataAccess.Insert(pru);

        // A role other than admin, taskcoordinator or readonly leaves the user linked with no
        // role.
        if (assignment.ProjectRole == ProjectMemberRole.admin)
        {
          if (!projectRevitUserDataAccess.SetProjectAdministrator(pru)) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.taskcoordinator)
        {
          if (!projectRevitUserDataAccess.SetProjectTaskCoordinator(pru)) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.@readonly)
        {
          if (!projectRevitUserDataAccess.SetProjectReadOnlyUser(pru)) allGood = false;
        }
      }
      else
      {
        _Log.Debug("   Assigning to project: " + project.Name + " (update)");
        // we need to update instead.  clear and assign
        bool pa = project.IsProjectAdministrator(u.Id);
        bool tc = project.IsTaskCoordinator(u.Id);
        bool ro = project.HasReadOnlyUserAssigned(u.Id);

        if (pa)
        {
          if (!projectRevitUserDataAccess.RemoveProjectAdministrator(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = u.Id })) allGood = false;
        }
        if (tc)
        {
          if (!projectRevitUserDataAccess.RemoveProjectTaskCoordinator(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = u.Id })) allGood = false;
        }
        if (ro)
        {
          if (!projectRevitUserDataAccess.RemoveProjectReadOnly(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = u.Id })) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.admin)
        {
          if (!projectRevitUserDataAccess.SetProjectAdministrator(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = u.Id })) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.taskcoordinator)
        {
          if (!projectRevitUserDataAccess.SetProjectTaskCoordinator(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = u.Id })) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.@readonly)
        {
          if (!projectRevitUserDataAccess.SetProjectReadOnlyUser(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = u.Id })) allGood = false;
        }
      }

      return allGood;


    }
    /// <summary>
    /// Same steps as ProcessUserAssignment, applied to a user group and its UserGroupProject link,
    /// with the current roles read through the group variants on the project.
    /// </summary>
    public static bool ProcessGroupAssignment(UserGroupProjectDataRepository userGroupProjectDataAccess, ProjectAssignmentModel assignment, Project project)
    {
      var userGroupService = new UserGroupDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
      UserGroup ug = userGroupService.Get(assignment.MemberId);

      bool allGood = true;

      // No link for this project means insert; any existing link takes the clear-and-assign path.
      if (ug.UserGroupProjects.Where(pru => pru.ProjectId == project.Id).Count() == 0)
      {
        _Log.Debug("   Assigning " + ug.Name + " to project: " + project.Name + " (insert)");
        // assign the user 
        var ugp = new UserGroupProject();
        ugp.ProjectId = project.Id;

        ugp.UserGroupId = ug.Id;

        userGroupProjectDataAccess.Insert(ugp);

        if (assignment.ProjectRole == ProjectMemberRole.admin)
        {
          if (!userGroupProjectDataAccess.SetProjectAdministrator(ugp)) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.taskcoordinator)
        {
          if (!userGroupProjectDataAccess.SetProjectTaskCoordinator(ugp)) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.@readonly)
        {
          if (!userGroupProjectDataAccess.SetProjectReadOnlyUser(ugp)) allGood = false;
        }
      }
      else
      {
        _Log.Debug("   Assigning to project: " + project.Name + " (update)");
        // we need to update instead.  clear and assign
        bool pa = project.IsProjectAdministratorGroup(ug.Id);
        bool tc = project.IsTaskCoordinatorGroup(ug.Id);
        bool ro = project.IsReadOnlyGroup(ug.Id);

        if (pa)
        {
          if (!userGroupProjectDataAccess.RemoveProjectAdministrator(new UserGroupProject { ProjectId = project.Id, UserGroupId = ug.Id })) allGood = false;
        }
        if (tc)
        {
          if (!userGroupProjectDataAccess.RemoveProjectTaskCoordinator(new UserGroupProject { ProjectId = project.Id, UserGroupId = ug.Id })) allGood = false;
        }
        if (ro)
        {
          if (!userGroupProjectDataAccess.RemoveProjectReadOnly(new UserGroupProject { ProjectId = project.Id, UserGroupId = ug.Id })) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.admin)
        {
          if (!userGroupProjectDataAccess.SetProjectAdministrator(new UserGroupProject { ProjectId = project.Id, UserGroupId = ug.Id })) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.taskcoordinator)
        {
          if (!userGroupProjectDataAccess.SetProjectTaskCoordinator(new UserGroupProject { ProjectId = project.Id, UserGroupId = ug.Id })) allGood = false;
        }
        if (assignment.ProjectRole == ProjectMemberRole.@readonly)
        {
          if (!userGroupProjectDataAccess.SetProjectReadOnlyUser(new UserGroupProject { ProjectId = project.Id, UserGroupId = ug.Id })) allGood = false;
        }
      }

      return allGood;
    }

    /// <summary>
    /// Returns null when the user or the user's link to the project is not found, true when every
    /// removal succeeded, and false when any removal returned false. An exception is logged and the
    /// value reached so far is returned: null if it came before the removals began, otherwise true
    /// or false.
    /// </summary>
    public static bool? RemoveUserFromProject(string userExterenalId, string projectExternalId)
    {
      bool? processSuccessful = null;
      string logHeaderString = $"RemoveUserFromProject - userExterenalId: {userExterenalId}, projectExternalId: {projectExternalId}";
      _Log.Info(logHeaderString);
      try
      {
        RevitUser revitUser = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetUser(userExterenalId);
        if (revitUser == null)
        {
          _Log.Info($"{logHeaderString}. The user was not found.");
          return null;
        }

        // The link is found among the user's own project links by matching the project's external
        // id; the first match is used.
        var userProject = revitUser.ProjectRevitUsers.FirstOrDefault(pru => pru.Project.ExternalId == projectExternalId);
        if (userProject == null)
        {
          _Log.Info($"{logHeaderString}. The user was not found for the given project.");
          return null;
        }

        var project = userProject.Project;
        var isProjectAdministrator = project.IsProjectAdministrator(revitUser.Id);
        var isTaskCoordinator = project.IsTaskCoordinator(revitUser.Id);
        var isReadOnlyUser = project.HasReadOnlyUserAssigned(revitUser.Id);
        var projectRevitUserDataAccess = new ProjectRevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

        // Starts at true; each step keeps the current value on success and sets false on failure,
        // so one failure, e.g. of the admin removal, leaves false even if later steps succeed.
        processSuccessful = true;
        if (isProjectAdministrator)
        {
          processSuccessful = projectRevitUserDataAccess.RemoveProjectAdministrator(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = revitUser.Id })
              ? processSuccessful : false;
        }
        if (isTaskCoordinator)
        {
          processSuccessful = projectRevitUserDataAccess.RemoveProjectTaskCoordinator(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = revitUser.Id })
              ? processSuccessful : false;
        }
        if (isReadOnlyUser)
        {
          processSuccessful = projectRevitUserDataAccess.RemoveProjectReadOnly(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = revitUser.Id })
              ? processSuccessful : false;
        }

        // The link itself is removed last, after the roles it carries, whatever the role removals
        // returned.
        processSuccessful = projectRevitUserDataAccess.RemoveProjectRevitUser(new ProjectRevitUser { ProjectId = project.Id, RevitUserId = revitUser.Id })
            ? processSuccessful : false;
      }
      catch (Exception exception)
      {
        _Log.Error($"{logHeaderString}. Unexpected error: {exception.Message}", exception);
      }
      return processSuccessful;
    }

  }
}
