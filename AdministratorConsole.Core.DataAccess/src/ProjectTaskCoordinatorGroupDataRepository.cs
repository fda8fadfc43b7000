/*
 * Reads, adds and removes the rows granting a user group task-coordinator rights on a project.
 * Rows are found either by the numeric project and group keys or by the ExternalId strings of the
 * related Project and UserGroup. Insert and Delete queue the change and submit it through Save,
 * turning any failure into a logged null or false result. Save itself is public and passes submit
 * errors on to its caller.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public class ProjectTaskCoordinatorGroupDataRepository : IProjectTaskCoordinatorGroupDataRepository
    {

        #region Variables & Constructor
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        private string _databaseConnectionString = "";
        /// <summary>
        /// The parameter shadows the field of the same name, so the this. prefix is what stores it
        /// in the field.
        /// </summary>
        public ProjectTaskCoordinatorGroupDataRepository(string _databaseConnectionString)
        {
            this._dbContext = new RevitDataContext(_databaseConnectionString);
            this._databaseConnectionString = _databaseConnectionString;
        }
        /// <summary>
        /// Accepts an existing context, letting several repositories share one set of pending
        /// changes.
        /// </summary>
        public ProjectTaskCoordinatorGroupDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }
        #endregion

        public ProjectTaskCoordinatorGroup Get(int projectId, int groupId)
        {
            try
            {
                // More than one matching row makes SingleOrDefault throw, which the catch turns
                // into null, the same result as no match.
                return (_dbContext.ProjectTaskCoordinatorGroups.SingleOrDefault(ptcg => ptcg.ProjectId == projectId && ptcg.UserGroupId == groupId));
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + projectId.ToString() + ", " + groupId.ToString() + "): An error occured attempting to get task coordinator group", e);
                return null;
            }
        }
        public ProjectTaskCoordinatorGroup Get(string projectId, string groupId)
        {
            try
            {
                // Matches through the navigation properties, comparing the external identifiers
                // rather than the numeric keys.
                return (_dbContext.ProjectTaskCoordinatorGroups.SingleOrDefault(ptcg => ptcg.Project.ExternalId == projectId && ptcg.UserGroup.ExternalId == groupId));
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + projectId + ", " + groupId + "): An error occured attempting to get task coordinator group", e);
                return null;
            }
        }

        public ProjectTaskCoordinatorGroup Insert(ProjectTaskCoordinatorGroup projectTaskCoordinatorGroup)
        {
            try
            {
                _dbContext.ProjectTaskCoordinatorGroups.InsertOnSubmit(projectTaskCoordinatorGroup);
                Save();
                // Returns the same instance that was passed in, so a null result means the insert
                // failed.
                return projectTaskCoordinatorGroup;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An error occured attempting to insert task coordinator group", ex);
                return null;
            }
        }
        public bool Delete(ProjectTaskCoordinatorGroup projectTaskCoordinatorGroup)
        {
            try
            {
                _dbContext.ProjectTaskCoordinatorGroups.DeleteOnSubmit(projectTaskCoordinatorGroup);
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): An error occured attempting to delete task coordinator group", ex);
                return false;
            }
        }

        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
