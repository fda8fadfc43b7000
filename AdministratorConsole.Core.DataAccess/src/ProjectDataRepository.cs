using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting.Admin;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for the projects of the Admin database and for reads from each project's own
    /// database, whose connection string is the project connection string with "[DatabaseName]"
    /// replaced. Inactive projects are left out unless showInactive is set.
    /// </summary>
    public class ProjectDataRepository : IProjectDataRepository, IDisposable
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;
        private string _projectConnectionString;

        /// <summary>
        /// Only this constructor sets the two connection strings, which the reads of project
        /// databases and of SpaceProgramRoomType need.
        /// </summary>
        public ProjectDataRepository(string databaseConnectionString, string projectConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// Both connection strings stay null here, so ProjectConnectionString throws. Callers that
        /// have a catch log that and return an empty or null result.
        /// </summary>
        public ProjectDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public void RefreshDatabaseContext()
        {
            // Every project row is reloaded and overwrites the tracked values, so unsaved edits to
            // projects are lost.
            _dbContext.Refresh(RefreshMode.OverwriteCurrentValues, _dbContext.Projects);
        }

        public bool CheckProjectAccess(RevitUser user, Project proj)
        {
            if (user == null || proj == null) { return false; }
            // AccessibleProjects does not filter on Active, so access to an inactive project also
            // counts.
            return AccessibleProjects(user.Id).Any(p => p.Id == proj.Id);
        }

        public int GetCurrentProjectCount()
        {
            // Only active projects are counted.
            return _dbContext.Projects.Count(p => p.Active);
        }

        public DateTime? GetProjectModelLastExported(string projectDatabase, int modelId)
        {
            try
            {
                // The model id goes in as a parameter, not as part of the SQL text.
                DataRow row = DatabaseHelper.ExecuteSingleGetQuery(ProjectConnectionString(projectDatabase), "SELECT LastExport FROM RevitModels WHERE Id = @Id", true,
                    new Dictionary<string, object> { { "@Id", modelId } });
                // A missing model row and a null LastExport both give null.
                return row == null || row["LastExport"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["LastExport"]);
            }
            catch (Exception exc)
            {
                _Log.Error("GetProjectModelLastExported(" + projectDatabase + ", " + modelId + "): Error retrieving export date", exc);
                return null;
            }
        }

        public SkyscraperProject GetSkyscraperProjectById(string id)
        {
            // If several rows share the id, the first one the database returns is used.
            return _dbContext.SkyscraperProjects.FirstOrDefault(s => s.SkyscraperId == id);
        }

        public IList<Model> GetProjectModelLastExported(string projectDatabase)
        {
            try
            {
                // A null LastExport becomes a null LastExported. A failure gives an empty list,
                // the same as a database with no models.
                return DatabaseHelper.ExecuteGetQuery(ProjectConnectionString(projectDatabase), "SELECT Id, LastExport FROM RevitModels").AsEnumerable()
                    .Select(row => new Model { Id = Convert.ToInt32(row["Id"]), LastExported = row["LastExport"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["LastExport"]) })
                    .ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("GetProjectModelLastExported(" + projectDatabase + "): Error retrieving export dates", exc);
                return new List<Model>();
            }
        }

        public Project GetProjectByName(string projectName)
        {
            if (projectName == null) { return null; }
            // Trimmed and case-insensitive, so "P1 " and "p1" find the same project. Get uses
            // FirstOrDefault, so duplicates return one project instead of failing.
            return Get(p => p.Name.Trim().ToLower() == projectName.Trim().ToLower(), "GetProjectByName(" + projectName + ")");
        }

        public Project GetProjectByNumber(string projectNumber)
        {
            if (projectNumber == null) { return null; }
            return Get(p => p.Number.Trim().ToLower() == projectNumber.Trim().ToLower(), "GetProjectByNumber(" + projectNumber + ")");
        }

        public Project GetProject(int projectId)
        {
            return Get(p => p.Id == projectId, "GetProject(" + projectId + ")");
        }

        /// <summary>
        /// Takes the project's external id.
        /// </summary>
        public Project GetProject(string projectId)
        {
            return Get(p => p.ExternalId == projectId, "GetProject(" + projectId + ")");
        }

        public Project GetProject(int userId, int projectId)
        {
            Project project = GetProject(projectId);
            // Null both when the project is missing and when the user cannot reach it; callers
            // cannot tell which.
            return project != null && AccessibleProjects(userId).Any(p => p.Id == projectId) ? project : null;
        }

        public ProjectRevitUser GetProjectUser(string projectId, string userId)
        {
            // Matches on the external ids of both project and user, not their numeric Ids.
            return _dbContext.ProjectRevitUsers.FirstOrDefault(pu => pu.Project.ExternalId == projectId && pu.RevitUser.ExternalId == userId);
        }

        /// <summary>
        /// The project whose Revit server model has this path, e.g. "RSN://server/Projects/P1/Model.rvt".
        /// </summary>
        public Project GetProjectByRevitServerModel(string modelIdentifier)
        {
            RevitServerModel model = new RevitServerModelDataRepository(_dbContext).LookupRevitServerModelByPath(modelIdentifier);
            // Null when no model has this path.
            return model == null ? null : model.Project;
        }

        public List<Project> GetAllProjects(bool showInactive = false)
        {
            // With showInactive set the Active test is dropped, and every project is returned.
            return List(_dbContext.Projects.Where(p => showInactive || p.Active), "GetAllProjects()");
        }

        public List<Project> GetAllDeactivatedProjects()
        {
            return List(_dbContext.Projects.Where(p => !p.Active), "GetAllDeactivatedProjects()");
        }

        public IList<Project> GetAllProjects(List<string> projectIds, bool showInactive = false)
        {
            // Matched against ExternalId. Contains becomes a SQL IN list, so an empty list returns
            // no projects.
            return List(_dbContext.Projects.Where(p => projectIds.Contains(p.ExternalId) && (showInactive || p.Active)), "GetAllProjects(projectIds)");
        }

        public IList<Project> GetAllProjects(List<int> projectIds, bool showInactive = false)
        {
            // Matched against the numeric Id, unlike the string overload.
            return List(_dbContext.Projects.Where(p => projectIds.Contains(p.Id) && (showInactive || p.Active)), "GetAllProjects(projectIds)");
        }

        public List<Project> GetAllProjects(int userId, bool showInactive = false)
        {
            return List(AccessibleProjects(userId).Where(p => showInactive || p.Active), "GetAllProjects(" + userId + ")");
        }

        public List<Project> GetAllProjects(int userId, List<int> projectIds, bool showInactive = false)
        {
            // The id filter runs in memory, after all of the user's projects are loaded.
            return GetAllProjects(userId, showInactive).Where(p => projectIds.Contains(p.Id)).ToList();
        }

        /// <summary>
        /// The projects the user reaches, as the admin reporting feed serves them.
        /// </summary>
        public IQueryable<ProjectOdata> GetAllProjectsReporting(int userId, bool showInactive)
        {
            try
            {
                // The returned query is not run here. Only the user lookup inside
                // AccessibleProjects runs within this try, and errors while enumerating reach the
                // caller.
                return AccessibleProjects(userId).Where(p => showInactive || p.Active).Select(p => new ProjectOdata
                {
                    Id = p.Id,
                    ExternalId = p.ExternalId,
                    Name = p.Name,
                    Number = p.Number,
                    ProjectDatabase = p.ProjectDatabase,
                    GlobalMessage = p.GlobalMessage,
                    DateCreated = p.DateCreated,
                    CreatedBy = p.CreatedBy,
                    RevitServerVersion = p.RevitServerVersion,
                    WorkingFolder = p.WorkingFolder,
                    ExternalWorkingFolder = p.ExternalWorkingFolder,
                    DatabaseReady = p.DatabaseReady,
                    Location = p.Location,
                    LocationLat = p.LocationLat,
                    LocationLong = p.LocationLong,
                    ExternalProjectId = p.ExternalProjectId,
                    ExternalProjectRevitVersion = p.ExternalProjectRevitVersion,
                    ViewerVersion = p.ViewerVersion,
                    ProjectExternalDatasource = p.ProjectExternalDatasource,
                    RemoteMonitored = p.RemoteMonitored,
                    RemoteMachine = p.RemoteMachine,
                    Active = p.Active,
                    IsSecure = p.IsSecure,
                    OfficeId = p.OfficeId
                });
            }
            catch (Exception exc)
            {
                _Log.Error("GetAllProjectsReporting(" + userId + "): Error retrieving projects", exc);
                return Enumerable.Empty<ProjectOdata>().AsQueryable();
            }
        }

        /// <summary>
        /// Projects carrying any of the tags.
        /// </summary>
        public IList<Project> GetAllProjectsByTags(IList<int> tagIds, bool showInactive = false)
        {
            List<int> tags = tagIds.ToList();
            // A project matches when any of its tags is in tagIds; an empty list matches none.
            return List(_dbContext.Projects.Where(p => p.ProjectTags.Any(t => tags.Contains(t.TagId)) && (showInactive || p.Active)), "GetAllProjectsByTags()");
        }

        /// <summary>
        /// Projects whose Revit server version is "File".
        /// </summary>
        public List<Project> GetAllFileBasedProjects(bool showInactive = false)
        {
            // Compared trimmed and lowered, so " File" matches. Values written by
            // UpdateRevitServerVersion are numbers such as "2019", and those never match.
            return List(_dbContext.Projects.Where(p => p.RevitServerVersion.Trim().ToLower() == "file" && (showInactive || p.Active)), "GetAllFileBasedProjects()");
        }

        /// <summary>
        /// The UniqueIds of the category's table in the project database, e.g. category "Rooms".
        /// </summary>
        public List<string> GetProjectDataTableIds(string category, string template, string projectDatabase)
        {
            try
            {
                // Closing brackets in category are doubled so the name stays one bracketed
                // identifier, e.g. "A]B" becomes [A]]B]. template appears only in the log message.
                return DatabaseHelper.ExecuteGetQuery(ProjectConnectionString(projectDatabase), "SELECT UniqueId FROM [" + category.Replace("]", "]]") + "]")
                    .AsEnumerable().Select(row => row["UniqueId"].ToString()).ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("GetProjectDataTableIds(" + category + ", " + template + ", " + projectDatabase + "): Error retrieving ids", exc);
                return new List<string>();
            }
        }

        /// <summary>
        /// The external ids of the project's space programming room types.
        /// </summary>
        public List<string> GetRoomTypeIds(Project project)
        {
            // Reads the Admin database through _databaseConnectionString. There is no catch here,
            // so errors reach the caller.
            return DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT ExternalId FROM SpaceProgramRoomType WHERE ProjectId = @ProjectId", true,
                new Dictionary<string, object> { { "@ProjectId", project.Id } }).AsEnumerable().Select(row => row["ExternalId"].ToString()).ToList();
        }

        /// <summary>
        /// Runs the .sql scripts of the project's folder under the datasheet template location, in
        /// name order, on the project database; a failing script is logged and the rest still run.
        /// </summary>
        public void RunCustomSQL(string dataSheetTemplateLocation, string projectId)
        {
            Project project = GetProject(projectId);
            string folder = Path.Combine(dataSheetTemplateLocation, projectId);
            // Nothing runs for an unknown external id or a missing folder.
            if (project == null || !Directory.Exists(folder)) { return; }
            // Sorted with the default culture-aware string order, so "10.sql" runs before "2.sql";
            // zero-padded names such as "02.sql" keep numeric order.
            foreach (string script in Directory.GetFiles(folder, "*.sql").OrderBy(f => f))
            {
                try
                {
                    // The whole file is sent as one write, and a failure skips only that file.
                    DatabaseHelper.ExecuteWriteQuery(ProjectConnectionString(project.ProjectDatabase), File.ReadAllText(script));
                }
                catch (Exception exc)
                {
                    _Log.Error("RunCustomSQL(): Error running " + script, exc);
                }
            }
        }

        public void Insert(Project project)
        {
            // Both Insert overloads only queue the row; nothing is written until Save.
            _dbContext.Projects.InsertOnSubmit(project);
        }

        public void Insert(ProjectRevitUser projectUser)
        {
            _dbContext.ProjectRevitUsers.InsertOnSubmit(projectUser);
        }

        public void UpdateProjectImage(string projectId, byte[] projectImage, string projectMime)
        {
            Update(projectId, p =>
            {
                // A null image clears the stored photo.
                p.Photo = projectImage == null ? null : new Binary(projectImage);
                p.PhotoMime = projectMime;
            });
        }

        public bool UpdateRevitServerVersion(string projectId, int revitServerVersion)
        {
            // Stored as text, e.g. 2019 becomes "2019".
            return Update(projectId, p => p.RevitServerVersion = revitServerVersion.ToString());
        }

        public bool UpdateExternalRevitServerVersion(string projectId, int revitServerVersion)
        {
            return Update(projectId, p => p.ExternalProjectRevitVersion = revitServerVersion.ToString());
        }

        public bool UpdateWorkingFolder(string projectId, string workingFolder, string externalWorkingFolder = null)
        {
            return Update(projectId, p =>
            {
                p.WorkingFolder = workingFolder;
                // A null externalWorkingFolder keeps the current value, while workingFolder is
                // always overwritten, even with null.
                if (externalWorkingFolder != null) p.ExternalWorkingFolder = externalWorkingFolder;
            });
        }

        public void SetProjectDatabaseReady(int projectId)
        {
            // An unknown id is ignored. These void setters drop the result of Update, so a failed
            // save is visible only in the log.
            Update(GetProject(projectId), p => p.DatabaseReady = true);
        }

        public void SetProjectDatabaseReady(string projectId)
        {
            Update(projectId, p => p.DatabaseReady = true);
        }

        public void SetProjectDatabaseUnavailable(int projectId)
        {
            Update(GetProject(projectId), p => p.DatabaseReady = false);
        }

        public void SetProjectDatabaseUnavailable(string projectId)
        {
            Update(projectId, p => p.DatabaseReady = false);
        }

        public void SetActive(int id, bool active)
        {
            Update(GetProject(id), p => p.Active = active);
        }

        public void DeleteProjectUser(int id)
        {
            ProjectRevitUser projectUser = _dbContext.ProjectRevitUsers.FirstOrDefault(pu => pu.Id == id);
            // A missing id does nothing.
            if (projectUser == null) { return; }
            _dbContext.ProjectRevitUsers.DeleteOnSubmit(projectUser);
            Save();
        }

        /// <summary>
        /// Deletes the project with its user assignments and removes its folder of report queries.
        /// </summary>
        public void Delete(string id, string reportQueryLocation)
        {
            Project project = GetProject(id);
            if (project == null) { return; }
            // User assignments are queued for deletion before the project, and all of them go out
            // in one SubmitChanges.
            foreach (ProjectRevitUser projectUser in project.ProjectRevitUsers.ToList())
            {
                _dbContext.ProjectRevitUsers.DeleteOnSubmit(projectUser);
            }
            _dbContext.Projects.DeleteOnSubmit(project);
            // The folder is removed only after the database submit succeeds. If Save fails, the
            // deletes stay queued on the context and the folder is kept.
            if (Save() && !string.IsNullOrEmpty(reportQueryLocation) && Directory.Exists(Path.Combine(reportQueryLocation, id)))
            {
                // Recursive, so all saved report queries for the project are removed.
                Directory.Delete(Path.Combine(reportQueryLocation, id), true);
            }
        }

        public bool Save()
        {
            try
            {
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("Save(): Error saving projects", exc);
                return false;
            }
        }

        public bool UpdateExternalProjectId(string projectId, string externalProjectId)
        {
            return Update(projectId, p => p.ExternalProjectId = externalProjectId);
        }

        public void Dispose()
        {
            // Disposes the context even when it was injected, so a shared context cannot be used
            // afterwards by anyone else.
            _dbContext.Dispose();
        }

        #region Helpers

        private string ProjectConnectionString(string projectDatabase)
        {
            // Replaces every "[DatabaseName]", e.g. "Initial Catalog=[DatabaseName]" with "Proj1"
            // gives "Initial Catalog=Proj1".
            return _projectConnectionString.Replace("[DatabaseName]", projectDatabase);
        }

        /// <summary>
        /// Administrators reach every project. Other users reach the projects they are assigned to,
        /// directly or through a user group, and project coordinators also every project that is not
        /// secure.
        /// </summary>
        private IQueryable<Project> AccessibleProjects(int userId)
        {
            RevitUser user = _dbContext.RevitUsers.FirstOrDefault(u => u.Id == userId);
            // An unknown user reaches no projects.
            if (user == null) { return Enumerable.Empty<Project>().AsQueryable(); }
            // The whole table, inactive and secure projects included.
            if (user.IsAdministrator) { return _dbContext.Projects; }

            // Group ids are loaded into memory so the query can send them as an IN list.
            var userGroupIds = user.UserGroupRevitUsers.Select(ugru => ugru.UserGroupId).ToList();
            // Read once into a local so the query gets a plain bool instead of a member of the
            // user entity.
            bool isProjectCoordinator = user.IsProjectCoordinator;
            return _dbContext.Projects.Where(p =>
                (isProjectCoordinator && !p.IsSecure) ||
                p.ProjectRevitUsers.Any(pru => pru.RevitUserId == userId) ||
                p.UserGroupProjects.Any(ugp => userGroupIds.Contains(ugp.UserGroupId)));
        }

        private Project Get(System.Linq.Expressions.Expression<Func<Project, bool>> predicate, string call)
        {
            try
            {
                // FirstOrDefault, so duplicate matches give the first row instead of throwing as
                // SingleOrDefault would.
                return _dbContext.Projects.FirstOrDefault(predicate);
            }
            catch (Exception exc)
            {
                _Log.Error(call + ": Error retrieving project", exc);
                return null;
            }
        }

        private static List<Project> List(IQueryable<Project> projects, string call)
        {
            try
            {
                // The query runs here, so database errors are caught and logged under the caller's
                // name.
                return projects.ToList();
            }
            catch (Exception exc)
            {
                _Log.Error(call + ": Error retrieving projects", exc);
                return new List<Project>();
            }
        }

        private bool Update(string projectId, Action<Project> change)
        {
            return Update(GetProject(projectId), change);
        }

        private bool Update(Project project, Action<Project> change)
        {
            // False when the project is missing; change is then never called.
            if (project == null) { return false; }
            change(project);
            // If this gives false, the changed values stay on the tracked project and are sent by
            // the next successful Save.
            return Save();
        }

        #endregion
    }
}
