using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using System.Transactions;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for ProjectSyncs, the per-project, per-table sync and indexing state. Unlike the
    /// other repositories, its list reads return null on failure, so callers must check for null.
    /// </summary>
    public class ProjectSyncDataRepository : IProjectSyncDataRepository
    {
        #region Fields
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public ProjectSyncDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public ProjectSyncDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region ProjectSyncDataRepository Members
        /// <summary>
        /// Returns all ProjectSync's in the database.
        /// </summary>
        /// <returns>A list of all ProjectSync's if retrieved successfully; otherwise null.</returns>
        public IList<ProjectSync> GetAll()
        {
            try
            {
                // On failure this returns null where the other repositories return an empty list.
                return _dbContext.ProjectSyncs.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving all ProjectSync", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns all ProjectSync's with the specified index name.
        /// </summary>
        /// <param name="indexName">An index name of a database table (e.g. Transmittals)</param>
        /// <returns>A list of ProjectSync's with the the specified index name if retrieved successfully; otherwise null.</returns>
        public IList<ProjectSync> GetAllByTableName(string indexName)
        {
            try
            {
                // Exact SQL equality with no Trim or ToLower, unlike Get and DeleteAllTable, so
                // matching here follows the database collation only.
                return _dbContext.ProjectSyncs.Where(ps => ps.TableName == indexName).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAllByTableName({indexName}): An exception occured retrieving all ProjectSync", ex);
                return null;
            }
        }

        /// <summary>
        /// Get all unique tables in the ProjectSync table.
        /// </summary>
        /// <returns>List of all tables in the database without duplicates.</returns>
        public IList<string> GetAllTables()
        {
            try
            {
                // Distinct runs in SQL, giving one entry for each stored TableName value; the
                // value is not trimmed or lower-cased.
                return _dbContext.ProjectSyncs.Select(ps => ps.TableName).Distinct().ToList();
            }
            catch (Exception ex)
            {
                _Log.Error($"GetAllTables(): An exception occured retrieving all ProjectSync", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the ProjectSync for the specified projectId and table name.
        /// </summary>
        /// <param name="projectId">The Id of the Project.</param>
        /// <param name="tableName">The table name.</param>
        /// <returns>If successful the ProjectSync with the specified projectId and table name; otherwise null.</returns>
        public ProjectSync Get(int projectId, string tableName)
        {
            try
            {
                // Trim and ToLower are translated to SQL, so the match ignores case and edges. A
                // null tableName makes the query throw, and the catch turns that into null, which
                // looks the same as not found.
                return _dbContext.ProjectSyncs.FirstOrDefault(ps => ps.ProjectId == projectId && ps.TableName.Trim().ToLower() == tableName.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({projectId}, {tableName}): An exception occured retrieving ProjectSync", ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts the specified projectSync into the ProjectSync table.
        /// </summary>
        /// <param name="projectSync">The ProjectSync to insert.</param>
        /// <returns>The inserted projectSync if successful; otherwise null.</returns>
        public ProjectSync Insert(ProjectSync projectSync)
        {
            try
            {
                // If Save throws, the queued insert stays pending on this context.
                _dbContext.ProjectSyncs.InsertOnSubmit(projectSync);
                Save();
                return projectSync;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting ProjectSync", ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts a list of the projectSyncs into the ProjectSync table.
        /// </summary>
        /// <param name="projectSyncs">The ProjectSyncs to insert.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public bool Insert(IList<ProjectSync> projectSyncs)
        {
            try
            {
                // All items are queued and then submitted in one call, so they are written
                // together or none are. An empty list submits nothing and returns true, and a null
                // list throws and returns false.
                foreach (ProjectSync projectSync in projectSyncs)
                {
                    _dbContext.ProjectSyncs.InsertOnSubmit(projectSync);
                }
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting multiple ProjectSyncs", ex);
                return false;
            }
        }

        /// <summary>
        /// Updates the RequiresIndexing field in all ProjectSyncs with the specified value.
        /// </summary>
        /// <param name="requiresIndexing">True if all projects require indexing; otherwise false.</param>
        /// <returns>True if successful; false otherwise.</returns>
        public bool UpdateRequiresIndexing(bool requiresIndexing)
        {
            try
            {
                // Every ProjectSync row is loaded into memory and then updated row by row on
                // submit, so the cost grows with the table size.
                foreach (var projectSync in _dbContext.ProjectSyncs.ToList())
                {
                    projectSync.RequiresIndexing = requiresIndexing;
                }
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"UpdateRequiresIndexing({requiresIndexing}): Unable to update RequiresIndexing", ex);
                return false;
            }
        }

        /// <summary>
        /// Updates the RequiresIndexing field for the specified project.
        /// </summary>
        /// <param name="projectId">The ExternalProjectId of the project</param>
        /// <param name="requiresIndexing">True if the project requires indexing; otherwise false.</param>
        /// <returns>True if successfull; otherwise false</returns>
        public bool UpdateRequiresIndexing(string projectId, bool requiresIndexing)
        {
            Project project;
            try
            {
                // projectId here is the project's ExternalId string, not its numeric Id, which is
                // then used to find its ProjectSyncs.
                project = _dbContext.Projects.FirstOrDefault(p => p.ExternalId == projectId);
            }
            catch (Exception ex)
            {
                _Log.Error($"UpdateRequiresIndexing({projectId}): An exception occured retrieing project", ex);
                return false;
            }

            // An unknown ExternalId is logged and returns false. A known project with no
            // ProjectSyncs returns true.
            if (project != null)
            {
                try
                {
                    foreach (var projectSync in _dbContext.ProjectSyncs.Where(ps => ps.ProjectId == project.Id).ToList())
                    {
                        projectSync.RequiresIndexing = requiresIndexing;
                    }
                    Save();
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error($"UpdateRequiresIndexing({projectId}): Unable to update RequiresIndexing for project: {project}", ex);
                    return false;
                }
            }
            else
            {
                _Log.Error($"UpdateRequiresIndexing({projectId}): Unable to retrieve project");
                return false;
            }
        }

        /// <summary>
        /// Deletes all ProjectSync's of the specified table from the database.
        /// </summary>
        /// <param name="tableName">The name of the table being synced.</param>
        /// <returns>True of successful in deleting all ProjectSync's of the specified table from the database; otherwise false.</returns>
        public bool DeleteAllTable(string tableName)
        {
            try
            {
                var projectSyncs = _dbContext.ProjectSyncs.Where(ps => ps.TableName.Trim().ToLower() == tableName.Trim().ToLower()).ToList();
                foreach (var projectSync in projectSyncs)
                {
                    _dbContext.ProjectSyncs.DeleteOnSubmit(projectSync);
                }
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"Unable to delete ProjectSync: {tableName}", ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes all ProjectSync and ProjectSyncLog records of the specified project from the database.
        /// </summary>
        /// <param name="projectId">The Id of the project.</param>
        /// <returns>True of successful in deleting all ProjectSync and ProjectSyncLog's of the specified project from the database; otherwise false.</returns>
        public bool DeleteAllProject(int projectId)
        {
            try
            {
                // Logs are deleted and saved before the syncs. If the second step fails, the logs
                // are already gone and false is returned, so the two deletes are not atomic.
                var projectSyncLogs = _dbContext.ProjectSyncLogs.Where(psl => psl.ProjectId == projectId).ToList();
                foreach (var projectSyncLog in projectSyncLogs)
                {
                    _dbContext.ProjectSyncLogs.DeleteOnSubmit(projectSyncLog);
                }
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"Unable to delete ProjectSyncLog: {projectId}", ex);
                return false;
            }

            try
            {
                var projectSyncs = _dbContext.ProjectSyncs.Where(ps => ps.ProjectId == projectId).ToList();
                foreach (var projectSync in projectSyncs)
                {
                    _dbContext.ProjectSyncs.DeleteOnSubmit(projectSync);
                }
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"Unable to delete ProjectSync: {projectId}", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the IsActive field of the first ProjectSync with the specified projectId.
        /// </summary>
        /// <param name="projectId">The Id of the project to update.</param>
        /// <param name="isActive">True if the project is active; otherwise false.</param>
        /// <returns>True if the project is updated successfully; otherwise false.</returns>
        public bool UpdateIsActive(int projectId, bool isActive)
        {
            try
            {
                // Only the first matching row is updated. Which row that is depends on the
                // database's order, because no OrderBy is given.
                var projectSync = _dbContext.ProjectSyncs.FirstOrDefault(ps => ps.ProjectId == projectId);
                if (projectSync != null)
                {
                    if (projectSync.IsActive == isActive)
                    {
                        // The value is unchanged, so the method returns without calling Save;
                        // pending changes from elsewhere are not submitted on this path.
                        return true;
                    }
                    else
                    {
                        projectSync.IsActive = isActive;
                    }
                }
                else
                {
                    // No ProjectSync for the project returns false, the same result as a database
                    // failure.
                    return false;
                }
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error($"UpdateIsActive({projectId}, {isActive}): Unable to update IsActive", ex);
                return false;
            }
        }

        /// <summary>
        /// Save all pending changes to the ProjectSyncs in the database.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
