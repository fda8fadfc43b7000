using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Validation results for search indexes, read either across all projects or for one project.
    /// </summary>
    public interface IProjectIndexValidationResultRepository
    {
        /// <summary>
        /// Gets all Index Validation results by index name.
        /// </summary>
        /// <param name="indexName">Name of the index.</param>
        IList<IndexProjectValidationResult> GetProjectIndexValidationResult(string indexName);

        /// <summary>
        /// Gets the Index Validation results by project index name.
        /// </summary>
        /// <param name="projectId">The project id.</param>
        /// <param name="indexName">Name of the index.</param>
        IList<IndexProjectValidationResult> GetProjectIndexValidationResult(int projectId, string indexName);
    }
}
