using System;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// File filters are looked up by the project's external id and the filter's external id, not by
    /// database keys.
    /// </summary>
    public class FileFilterDataRepository : IFileFilterDataRepository
    {
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FileFilterDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public FileFilterDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public FileFilter GetFileFilter(string projectId, string fileFilterId)
        {
            try
            {
                // Follows the Project association, so filters without a project never match.
                return _dbContext.FileFilters.SingleOrDefault(ff => ff.Project.ExternalId == projectId && ff.ExternalId == fileFilterId);
            }
            catch (Exception e)
            {
                _Log.Error($"Delete({fileFilterId}): An exception occured retrieving a file fiter.", e);
                return null;
            }
        }
        public FileFilter[] GetAllFileFilters(string projectId)
        {
            try
            {
                return _dbContext.FileFilters.Where(ff => ff.Project.ExternalId == projectId).ToArray();
            }
            catch (Exception e)
            {
                _Log.Error($"GetAllFileFilters(): An exception occured retrieving file fiters.", e);
                return new FileFilter[0];
            }
        }
        /// <summary>
        /// No catch here; submit errors from Save are rethrown, so callers see that the insert
        /// failed.
        /// </summary>
        public void Insert(FileFilter fileFilter)
        {
            _dbContext.FileFilters.InsertOnSubmit(fileFilter);

            Save();
        }
        /// <summary>
        /// Equals-type filters are the ones removed; other filter types are left as they are.
        /// </summary>
        public void DeleteAllEasyFilters(string projectId)
        {
            try
            {
                // If the query fails midway, the deletes already queued stay pending on the
                // context.
                foreach (FileFilter ff in _dbContext.FileFilters.Where(ff => ff.Project.ExternalId == projectId && ff.FilterType == "Equals"))
                {
                    _dbContext.FileFilters.DeleteOnSubmit(ff);
                }
            }
            catch (Exception e)
            {
                _Log.Error($"DeleteAllEasyFilters({projectId}): An exception occured retrieving a file fiter.", e);
                return;
            }

            Save();
        }
        public void Delete(string projectId, string fileFilterId)
        {
            try
            {
                foreach (FileFilter ff in _dbContext.FileFilters.Where(ff => ff.Project.ExternalId == projectId && ff.ExternalId == fileFilterId))
                {
                    _dbContext.FileFilters.DeleteOnSubmit(ff);
                }
            }
            catch (Exception e)
            {
                _Log.Error($"Delete({fileFilterId}): An exception occured retrieving a file fiter.", e);
                return;
            }

            Save();
        }
        /// <summary>
        /// Errors are logged and rethrown, so void callers do not finish normally when
        /// nothing was saved.
        /// </summary>
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (System.Exception e)
            {
                _Log.Error("Save(): An exception occured updating the database", e);
                throw;
            }
        }
    }
}
