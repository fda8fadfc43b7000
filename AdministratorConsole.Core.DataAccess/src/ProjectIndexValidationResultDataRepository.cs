using AdministratorConsole.Core.Models.DB;

using log4net;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Read-only access to index validation results, filtered by index name and optionally by
    /// project.
    /// </summary>
    public class ProjectIndexValidationResultDataRepository : IProjectIndexValidationResultRepository
    {
        #region Fields

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public ProjectIndexValidationResultDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
        }
        public ProjectIndexValidationResultDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion
        #region IProjectIndexValidationResultDataRepository
        public IList<IndexProjectValidationResult> GetProjectIndexValidationResult(string indexName)
        {
            try
            {
                // The index name is matched against TableName exactly, with no trimming or case
                // folding in the query.
                return _dbContext.IndexProjectValidationResults.Where(result => result.TableName == indexName).ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("GetProjectIndexValidationResult(" + indexName + "): An exception occured retrieving settings", exc);
                // On failure an empty list is returned, so callers cannot tell an error from no
                // results.
                return new List<IndexProjectValidationResult>();
            }
        }
        public IList<IndexProjectValidationResult> GetProjectIndexValidationResult(int projectId, string indexName)
        {
            try
            {
                return _dbContext.IndexProjectValidationResults.Where(result => result.ProjectId == projectId && result.TableName == indexName).ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("GetProjectIndexValidationResult(" + projectId + ", " + indexName + "): An exception occured retrieving settings", exc);
                return new List<IndexProjectValidationResult>();
            }
        }
        #endregion
    }
}
