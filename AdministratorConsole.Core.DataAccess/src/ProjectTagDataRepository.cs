/*
 * Removes and adds project-tag rows through a data context that this class either builds from a
 * connection string or receives from the caller. Each change is queued on the context's
 * ProjectTags table and written by Save, which submits everything the context has pending.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public class ProjectTagDataRepository : IProjectTagDataRepository
    { 

        #region Variables & Constructor
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        /// <summary>
        /// Builds a private context, so Save here writes only changes queued through this instance.
        /// </summary>
        public ProjectTagDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public ProjectTagDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }
        #endregion

        public void DeleteAll(int projectId)
        {
            // Every tag of the project is queued for deletion while the query is read, and nothing
            // is written until the single Save below; a query that fails throws here, outside the
            // try, and is not logged.
            foreach (AdministratorConsole.Core.Models.DB.ProjectTag pt in _dbContext.ProjectTags.Where(pt => pt.ProjectId == projectId))
            {
                _dbContext.ProjectTags.DeleteOnSubmit(pt);
            }

            try
            {
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteAll(): An exception occured deleting project tag", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns false instead of throwing when queuing or submitting fails, so callers must
        /// check the result.
        /// </summary>
        public bool Insert(ProjectTag projectTag)
        {
            try
            {
                _dbContext.ProjectTags.InsertOnSubmit(projectTag);
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured saving project tag", ex);
                return false;
            }
        }

        public void Save()
        {
            this._dbContext.SubmitChanges();
        }
    }
}
