using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for administrator rows, one per project and user. Insert and Delete log a failure
    /// and rethrow it to the caller.
    /// </summary>
    public class ProjectAdministratorDataRepository : IProjectAdministratorDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _dbContext;

        public ProjectAdministratorDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public ProjectAdministratorDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        ///     Gets ProjectAdministrator entry if the provided user is an administrator on the provided project.
        /// </summary>
        /// <param name="projectId">Project Id.</param>
        /// <param name="userId">User Id.</param>
        /// <returns>Project administrator</returns>
        public ProjectAdministrator Get(int projectId, int userId)
        {
            // SingleOrDefault throws if more than one row matches the pair. That error is logged
            // and null is returned, the same as when no row matches.
            try
            {
                return _dbContext.ProjectAdministrators
                    .SingleOrDefault(pa => pa.ProjectId == projectId && pa.RevitUserId == userId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({projectId}, {userId}): Error retrieving project administrator", ex);
                return null;
            }
        }

        /// <summary>
        /// Queues the row and submits at once. Save rethrows, so a submit failure reaches this
        /// catch, is logged and is rethrown.
        /// </summary>
        public void Insert(ProjectAdministrator projectAdministrator)
        {
            try
            {
                _dbContext.ProjectAdministrators.InsertOnSubmit(projectAdministrator);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"Insert(): Error removing project administrator", ex);
                throw;
            }
        }

        /// <summary>
        /// The entity should come from this same context, for example from Get, so LINQ to SQL can
        /// track it for deletion.
        /// </summary>
        public void Delete(ProjectAdministrator projectAdministrator)
        {
            try
            {
                _dbContext.ProjectAdministrators.DeleteOnSubmit(projectAdministrator);
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error($"Delete(): Error removing project administrator", ex);
                throw;
            }
        }

        /// <summary>
        /// Rethrows so that the caller's catch block logs the failure with that caller's message.
        /// </summary>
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
