using log4net;
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Reads and writes ModelTime rows; failures are logged and turned into empty, null or no-op
    /// results instead of exceptions.
    /// </summary>
    public class ModelTimeDataRepository : IModelTimeDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _databaseConnectionString;
        private IRevitDataContext _dbContext;

        public ModelTimeDataRepository(string connectionString)
        {
            // Only the string constructor sets the connection string, and GetAllSummaries needs it
            // for its raw query.
            _databaseConnectionString = connectionString;
            _dbContext = new RevitDataContext(connectionString);
        }

        public ModelTimeDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<ModelTimeSummary> GetAllSummaries(int projectId)
        {
            try
            {
                IList<ModelTimeSummary> summaries = new List<ModelTimeSummary>();
                
                // Aggregates per model path in SQL rather than through the data context, returning
                // one row per ModelPath for the project.
                var data = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT ModelPath, SUM(TimeSpent) AS TimeSpent, " +
                                                                                     " SUM(ElementsAdded) AS ElementsAdded, " +
                                                                                     " SUM(ElementsModified) AS ElementsModified, " +
                    "SUM(ElementsDeleted) AS ElementsDeleted " + 
                    "FROM ModelTime WHERE ProjectId = @ProjectId GROUP BY ModelPath", true, new Dictionary<string, 
                        object>() {  { "@ProjectId", projectId} }, false);

                foreach (DataRow row in data.Rows)
                {
                    try
                    {
                        // Values are parsed from their string form; a row whose sums are null
                        // makes Parse throw and is skipped with a log entry.
                        summaries.Add(new ModelTimeSummary
                        {
                            ModelPath = row["ModelPath"].ToString(),
                            TimeSpent = Double.Parse(row["TimeSpent"].ToString()),
                            ElementsAdded = Int32.Parse(row["ElementsAdded"].ToString()),
                            ElementsModified = Int32.Parse(row["ElementsModified"].ToString()),
                            ElementsDeleted = Int32.Parse(row["ElementsDeleted"].ToString()),
                        });
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("GetAll(): Error parsing model details for " + row["ModelPath"].ToString(), ex);
                    }
                }

                return summaries;
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving ModelTimeSummaries for " + projectId.ToString(), ex);
                // Any query failure yields an empty list, which looks the same to callers as a
                // project with no time recorded.
                return new List<ModelTimeSummary>();
            }
        }

        public IList<ModelTime> GetAll(int projectId)
        {
            try
            {
                return _dbContext.ModelTimes.Where(mt => mt.ProjectId == projectId).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving ModelTimes for " + projectId.ToString(), ex);
                return new List<ModelTime>();
            }
        }

        public ModelTime Insert(ModelTime time)
        {
            try
            {
                // The inserted object is returned after SubmitChanges so callers see any
                // database-generated values; null signals failure.
                _dbContext.ModelTimes.InsertOnSubmit(time);
                Save();
                return time;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting ModelTime", ex);
                return null;
            }
        }

        public void InsertMultiple(IList<ModelTime> times)
        {
            try
            {
                // All rows are queued first and submitted together, so a failure saves none of
                // them.
                foreach (var time in times)
                {
                    _dbContext.ModelTimes.InsertOnSubmit(time);
                }
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting multiple ModelTimes", ex);
            }
        }

        /// <summary>
        /// Submit all changes in any child as a single transaction
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
