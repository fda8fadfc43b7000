using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Reads and writes project metrics; unlike the alert repository, GetAll returns null on
    /// failure.
    /// </summary>
    public class ProjectMetricDataRepository : IProjectMetricDataRepository
    {
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ProjectMetricDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public ProjectMetricDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Returns null, not an empty list, when the query fails, so callers must null-check.
        /// </summary>
        public IList<ProjectMetric> GetAll(int projectId)
        {
            try
            {
                return _dbContext.ProjectMetrics.Where(pm => pm.ProjectId == projectId).ToList();
            }
            catch (System.Exception e)
            {
                _Log.Error($"GetAll({projectId}): Error retrieving project metrics", e);
                return null;
            }
        }

        public ProjectMetric Get(int projectMetricId)
        {
            try
            {
                return _dbContext.ProjectMetrics.SingleOrDefault(pm => pm.Id == projectMetricId);
            }
            catch (System.Exception e)
            {
                _Log.Error($"Get({projectMetricId}): Error retrieving project metric", e);
                return null;
            }
        }

        public ProjectMetric Insert(ProjectMetric projectMetric)
        {
            try
            {
                _dbContext.ProjectMetrics.InsertOnSubmit(projectMetric);
                Save();
                return projectMetric;
            }
            catch (System.Exception e)
            {
                _Log.Error("Insert(): Error inserting project metric", e);
                return null;
            }
        }

        /// <summary>
        /// The metric must be attached to this context; the delete is submitted immediately with
        /// any other pending changes.
        /// </summary>
        public bool Delete(ProjectMetric projectMetric)
        {
            try
            {
                _dbContext.ProjectMetrics.DeleteOnSubmit(projectMetric);
                Save();
                return true;
            }
            catch (System.Exception e)
            {
                _Log.Error("Delete(): Error deleting project metric", e);
                return false;
            }
        }

        /// <summary>
        /// Rethrowing with throw e resets the stack trace, so the logged trace in the callers
        /// starts here.
        /// </summary>
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
