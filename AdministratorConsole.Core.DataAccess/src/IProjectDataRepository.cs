using System;
using System.Collections.Generic;
using System.Data;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Data access for projects held in the Admin database and for the separate per-project
    /// databases named by the projectDatabase arguments.
    /// </summary>
    public interface IProjectDataRepository
    {
        /// <summary>
        /// Members returning data read through a shared database context; refreshing it lets later
        /// reads see changes made outside this repository.
        /// </summary>
        void RefreshDatabaseContext();

        bool CheckProjectAccess(RevitUser user, Project proj);

        int GetCurrentProjectCount();

        /// <summary>
        /// Returns null when the model has no recorded export time.
        /// </summary>
        DateTime? GetProjectModelLastExported(string projectDatabase, int modelId);

        SkyscraperProject GetSkyscraperProjectById(string id);

        /// <summary>
        /// Same name as the single-model overload, but returns the models of a whole project
        /// database rather than one date.
        /// </summary>
        IList<Model> GetProjectModelLastExported(string projectDatabase);

        /// <summary>
        /// Retrieves project from Admin Database by Project Name
        /// </summary>
        /// <param name="projectName">Name of the project</param>
        /// <returns>Project</returns>
        Project GetProjectByName(string projectName);

        Project GetProjectByNumber(string projectNumber);

        /// <summary>
        /// Retrieves project from Admin Database by project id
        /// </summary>
        /// <param name="projectId">Id of the project</param>
        /// <returns>Project</returns>
        Project GetProject(int projectId);

        /// <summary>
        /// String form of the id; callers holding the id as text use this overload instead of
        /// parsing it first.
        /// </summary>
        Project GetProject(string projectId);

        /// <summary>
        /// Retrieves project (by project id) that user has access to (based on revit user id)
        /// </summary>
        /// <param name="userId">Id of the user</param>
        /// <param name="projectId">Id of the project</param>
        /// <returns>Project</returns>
        Project GetProject(int userId, int projectId);

        ProjectRevitUser GetProjectUser(string projectId, string userId);

        /// <summary>
        /// Retrieve all projects from Admin database
        /// </summary>
        /// <returns>List of projects</returns>
        List<Project> GetAllProjects(bool showInactive = false);

        /// <summary>
        /// Returns only the inactive projects, the set the default GetAllProjects call leaves out.
        /// </summary>
        List<Project> GetAllDeactivatedProjects();

        /// <summary>
        /// Retrieve projects from Admin database by list of projectIds
        /// </summary>
        /// <param name="projectIds">The project ids.</param>
        /// <returns>List of projects</returns>
        IList<Project> GetAllProjects(List<string> projectIds, bool showInactive = false);

        /// <summary>
        /// Retrieve projects from Admin database by list of projectIds
        /// </summary>
        /// <param name="projectIds">The project ids.</param>
        /// <returns>List of projects</returns>
        IList<Project> GetAllProjects(List<int> projectIds, bool showInactive = false);

        /// <summary>
        /// Retrieve all projects from Admin database for a user
        /// </summary>
        /// <param name="userId">Id of the user</param>
        /// <returns>List of projects</returns>
        List<Project> GetAllProjects(int userId, bool showInactive = false);

        /// <summary>
        /// Retrieve all projects from Admin database by list of projectIds for a user
        /// </summary>
        /// <param name="userId">Id of the user</param>
        /// <param name="projectIds">The project ids.</param>
        /// <returns>List of projects</returns>
        List<Project> GetAllProjects(int userId, List<int> projectIds, bool showInactive = false);

        /// <summary>
        /// Retrieves projects from Admin Database by tags
        /// </summary>
        /// <param name="tagIds">list of Tag Ids</param>
        /// <returns>list of projects</returns>
        IList<Project> GetAllProjectsByTags(IList<int> tagIds, bool showInactive = false);

        /// <summary>
        /// Retrieves all File-Based Projects.
        /// </summary>
        /// <returns>list of projects</returns>
        List<Project> GetAllFileBasedProjects(bool showInactive = false);

        /// <summary>
        /// Category, template and projectDatabase together select which data tables are returned.
        /// </summary>
        List<string> GetProjectDataTableIds(string category, string template, string projectDatabase);

        /// <summary>
        /// Runs custom SQL script to update project data sheet template.
        /// </summary>
        void RunCustomSQL(string dataSheetTemplateLocation, string projectId);

        /// <summary>
        /// Inserts are staged until Save is called; Save returns whether the write succeeded.
        /// </summary>
        void Insert(Project project);

        void Insert(ProjectRevitUser projectUser);

        void UpdateProjectImage(string projectId, byte[] projectImage, string projectMime);

        /// <summary>
        /// The bool result reports whether the update was applied.
        /// </summary>
        bool UpdateRevitServerVersion(string projectId, int revitServerVersion);

        bool UpdateExternalRevitServerVersion(string projectId, int revitServerVersion);

        /// <summary>
        /// externalWorkingFolder may be left null when only the working folder changes.
        /// </summary>
        bool UpdateWorkingFolder(string projectId, string workingFolder, string externalWorkingFolder = null);

        /// <summary>
        /// Ready and Unavailable are the two states set on a project database; each has an int and
        /// a string id overload.
        /// </summary>
        void SetProjectDatabaseReady(int projectId);

        void SetProjectDatabaseReady(string projectId);

        void SetProjectDatabaseUnavailable(int projectId);

        void SetProjectDatabaseUnavailable(string projectId);

        /// <summary>
        /// Deactivates rather than deletes; inactive projects stay readable through the
        /// showInactive flag.
        /// </summary>
        void SetActive(int id, bool active);

        void DeleteProjectUser(int id);

        /// <summary>
        /// Takes the report query location alongside the id, so deletion involves report queries as
        /// well as the project record.
        /// </summary>
        void Delete(string id, string reportQueryLocation);

        bool Save();

        bool UpdateExternalProjectId(string projectId, string externalProjectId);
    }
}
