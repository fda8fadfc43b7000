/*
 * Looks up, adds and removes the row that links one user to one project as task coordinator.
 * Insert and Delete queue the change and call the private Save to submit it at once. Any failure,
 * including one that Save rethrows, is logged and swallowed, so callers get no signal either way.
 * Get returns null both when no row matches and when the lookup fails.
 */
using System;
using System.Linq;
using System.Data.Linq;
using System.Reflection;

using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public class ProjectTaskCoordinatorDataRepository : IProjectTaskCoordinatorDataRepository
    {
        #region Variables & Constructor
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        public ProjectTaskCoordinatorDataRepository(string connectionString)
        {
            this._dbContext = new RevitDataContext(connectionString);
        }
        public ProjectTaskCoordinatorDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }
        #endregion

        public ProjectTaskCoordinator Get(int projectId, int userId)
        {
            try
            {
                // SingleOrDefault throws when two rows share this project and user, so a duplicate
                // ends in the catch and also yields null.
                return _dbContext.ProjectTaskCoordinators.SingleOrDefault(ptc => ptc.ProjectId == projectId && ptc.RevitUserId == userId);
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + projectId.ToString() + ", " + userId.ToString() + "): Error retrieving task coordinator permission", e);
                return null;
            }
        }

        public void Insert(ProjectTaskCoordinator projectTaskCoordinator)
        {
            try
            {
                _dbContext.ProjectTaskCoordinators.InsertOnSubmit(projectTaskCoordinator);
                // Save submits everything pending on the context, including changes other
                // repositories queued if the context was passed in and shared.
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): Error removing task coordinator permission", ex);
            }
        }

        public void Delete(ProjectTaskCoordinator projectTaskCoordinator)
        {
            try
            {
                _dbContext.ProjectTaskCoordinators.DeleteOnSubmit(projectTaskCoordinator);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error removing task coordinator permission", ex);
            }
        }
        
        private void Save()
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
