using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Collections.Generic;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repositiory for accessing FirmMetricGuidanceSummary info
    /// </summary>
    public class FirmMetricGuidanceSummaryDataRepository : IFirmMetricGuidanceSummaryDataRepository
    {
        /// <summary>
        /// Used for the LINQ reads and deletes. The bulk Insert and Delete() go straight through
        /// DatabaseHelper with the connection string instead.
        /// </summary>
        private RevitDataContext _dbContext;

        /// <summary>
        /// The database connection string specified for this data repository.
        /// </summary>
        private string _databaseConnectionString;

        /// <summary>
        /// Simple ctor
        /// </summary>
        public FirmMetricGuidanceSummaryDataRepository(string connectionString)
		{
            this._dbContext     = new RevitDataContext(connectionString);
            // Only this constructor sets the connection string. The bulk Insert(IList) and
            // Delete() depend on it.
            this._databaseConnectionString = connectionString;
		}

		/// <summary>
		/// Overloaded ctor
		/// </summary>
		public FirmMetricGuidanceSummaryDataRepository(RevitDataContext context)
        {
            // This constructor leaves _databaseConnectionString unset.
            this._dbContext = context;
        }

        /// <summary>
        /// Get allFirmMetricGuidanceSummary
        /// </summary>
        /// <returns></returns>
        public IList<FirmMetricGuidanceSummary> GetAll()
        {
            try
            {
                return this._dbContext.FirmMetricGuidanceSummaries.ToList();
            }
            catch ( System.Exception ex )
            {
                _Log.Error( "GetAll(): Error retrieving FirmMetricGuidanceSummaries", ex );
                return new List<FirmMetricGuidanceSummary>();
            }
        }

        /// <summary>
        /// Get FirmMetricGuidanceSummary(s) by projectId
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <returns>Returns a list of FirmMetricGuidanceSummary objects</returns>
        public IList<FirmMetricGuidanceSummary> GetByProject(int projectId)
        {
            try
            {
                return this._dbContext.FirmMetricGuidanceSummaries
                    .Where(g => g.ProjectId == projectId)
                    .ToList()
                    ;
            }
            catch (System.Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving FirmMetricGuidanceSummaries For Project " + projectId, ex);
                return new List<FirmMetricGuidanceSummary>();
            }
        }

        /// <summary>
        /// Get FirmMetricGuidanceSummary(s) by project and model
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <param name="modelPath">Model Path</param>
        /// <returns></returns>
        public IList<FirmMetricGuidanceSummary> GetByModel(int projectId, string modelPath)
        {
            try
            {
                // The model path match ignores case. The filter is translated to SQL and runs on
                // the server.
                return this._dbContext.FirmMetricGuidanceSummaries
                    .Where(g => g.ProjectId == projectId && g.ModelPath.ToUpper() == modelPath.ToUpper())
                    .ToList()
                    ;
            }
            catch (System.Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving FirmMetricGuidanceSummaries For Project " + projectId + " Model: " + modelPath, ex);
                return new List<FirmMetricGuidanceSummary>();
            }
        }

        /// <summary>
        /// Insert FirmMetricGuidanceSummary
        /// </summary>
        /// <param name="firmMetricGuidanceSummary">FirmMetricGuidanceSummary Object</param>
        /// <returns>Returns FirmMetricGuidanceSummary object with updated Primary Key</returns>
        public FirmMetricGuidanceSummary Insert(FirmMetricGuidanceSummary firmMetricGuidanceSummary)
        {
            try
            {
                this._dbContext.FirmMetricGuidanceSummaries.InsertOnSubmit(firmMetricGuidanceSummary);
                // This Save does not catch exceptions, so a failed submit lands in the catch below
                // and returns null. On success the object carries the key the database generated.
                this.Save();
                return firmMetricGuidanceSummary;
            }
            catch ( System.Exception ex )
            {
                _Log.Error( "Insert(): An exception occured inserting FirmMetricGuidanceSummary", ex );
                return null;
            }
        }

        /// <summary>
        /// Inserts with raw parameterised SQL in batches, bypassing the context. Each batch is its
        /// own statement, so a failure part way leaves earlier batches inserted and returns false.
        /// </summary>
        public bool Insert(IList<FirmMetricGuidanceSummary> firmMetricGuidanceSummaries)
        {
            // An empty list is not an error and returns true. A null list throws here, before any
            // try.
            if( firmMetricGuidanceSummaries.Count > 0 )
            {
                // Since we are inserting 7 fields per firmmetricguidancesummary, lets calculate how many we need to insert in each sub group
                // Also there is a max number of 2100 params allowed for sql server, since im using a command I will use the max 2000 to be safe
                double groupCalc    = 2000 / 7;
                int groupSize       = (int)System.Math.Ceiling( groupCalc );
                // For example, 600 items give ceil(600 / 285.0) = 3 batches: 0-284, 285-569 and
                // 570-599.
                int numberOfGroups  = (int)System.Math.Ceiling( firmMetricGuidanceSummaries.Count / groupCalc );

		        for (int x = 0; x < numberOfGroups; x++)
		        {
                    // starting sql insert
                    string sql = "INSERT INTO FirmMetricGuidanceSummary (ProjectId, FirmMetricGuidanceId, Created, ModelPath, ModelSize, Status, Value) VALUES ";

                    // figure out where we are in the array
                    int start   = (x * groupSize);
                    // The final batch is clamped to the list length.
                    int end     = (x * groupSize) + groupSize;
                    if( end > firmMetricGuidanceSummaries.Count )
                    {
                        end = firmMetricGuidanceSummaries.Count;
                    }

                    // gather all values
                    int index = 0;
                    List<string> rows = new List<string>();
                    Dictionary<string, object> queryParams = new Dictionary<string, object>();
                    for ( int i = start; i < end; i++ )
                    {
                        FirmMetricGuidanceSummary firmMetricGuidanceSummary = firmMetricGuidanceSummaries[i];
                        rows.Add( "(@ProjectId" + index + ", @FirmMetricGuidanceId" + index + ", @Created" + index + ", @ModelPath" + index + ", @ModelSize" + index + ", @Status" + index + ", @Value" + index + ")" );
                        queryParams.Add( "@ProjectId" + index,              firmMetricGuidanceSummary.ProjectId );
                        queryParams.Add( "@FirmMetricGuidanceId" + index,   firmMetricGuidanceSummary.FirmMetricGuidanceId );
                        // Created is always set to the current UTC time at insert. Any value on
                        // the object is ignored.
                        queryParams.Add( "@Created" + index,                System.DateTime.UtcNow );
                        queryParams.Add( "@ModelPath" + index,              firmMetricGuidanceSummary.ModelPath );
                        queryParams.Add( "@ModelSize" + index,              firmMetricGuidanceSummary.ModelSize );
                        queryParams.Add( "@Status" + index,                 firmMetricGuidanceSummary.Status );
                        queryParams.Add( "@Value" + index,                  firmMetricGuidanceSummary.Value );
                        index++;
                    }

                    // add all values to the sql statement
                    if(rows.Count > 0)
                    {   
                        sql += string.Join( ",", rows );

                        // execute the query
                        try
                        {
							// One round trip per batch. Rows from this batch are not read back
							// into the context.
							DatabaseHelper.ExecuteWriteQuery( this._databaseConnectionString, sql, queryParams, forceCommandTypeText: false );
						}
						catch ( System.Exception ex )
                        {
                            _Log.Error("Insert(): An exception occured inserting FirmMetricGuidanceSummaries", ex);
                            return false;
                        }
                    }
		        }

                return true;
            }
            else
            {
                _Log.Info( "Insert(): No FirmMetricGuidanceSummaries to insert" );
                return true;
            }
        }

		/// <summary>
		/// Delete FirmMetricGuidanceSummaries by firm metric guidance source application
		/// </summary>
		/// <param name="sourceApplication"></param>
		/// <returns></returns>
		public bool DeleteBySourceApplication(string sourceApplication)
        {
            try
            {
                // Filters through the FirmMetricGuidance relation, which is translated to a join
                // in SQL. Each matching row is loaded and deleted individually on submit.
                foreach (FirmMetricGuidanceSummary firmMetricGuidanceSummary in this._dbContext.FirmMetricGuidanceSummaries.Where(fmgs => fmgs.FirmMetricGuidance.SourceApplication == sourceApplication ))
                {
                    this._dbContext.FirmMetricGuidanceSummaries.DeleteOnSubmit(firmMetricGuidanceSummary);
                }

				// Save throws on failure, and the catch below turns that into false.
				this.Save();

				return true;
            }
            catch ( System.Exception ex )
            {
                _Log.Error( "Delete(): Error deleting FirmMetricGuidanceSummaries", ex );
                return false;
            }
        }

        /// <summary>
        /// Delete FirmMetricGuidanceSummary(s)
        /// </summary>
        /// <param name="firmMetricGuidanceId">Firm Metric Guidance ID</param>
        /// <returns></returns>
        public bool Delete(int firmMetricGuidanceId)
        {
            try
            {
                // Loads and deletes each summary for this guidance, one DELETE per row on submit.
                // When nothing matches, the result is still true.
                foreach (FirmMetricGuidanceSummary firmMetricGuidanceSummary in this._dbContext.FirmMetricGuidanceSummaries.Where(fmgs => fmgs.FirmMetricGuidanceId == firmMetricGuidanceId))
                {
                    this._dbContext.FirmMetricGuidanceSummaries.DeleteOnSubmit(firmMetricGuidanceSummary);
                }

                this.Save();

                return true;
            }
            catch ( System.Exception ex )
            {
                _Log.Error( "Delete(): Error deleting FirmMetricGuidanceSummaries", ex );
                return false;
            }
        }

        /// <summary>
        /// Delete FirmMetricGuidanceSummary(s) by projectId and modelPath
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <param name="modelPath">Model Path</param>
        /// <returns></returns>
        public bool Delete(int projectId, string modelPath)
        {
            _Log.Debug("Deleting FirmMetricGuidanceSummaries with ProjectId - " + projectId + ", ModelPath - " + modelPath);

			try
            {
                // for some reason the linq query isnt running right if the modelPath is null, so just use blank string
                string comparablePath = string.Empty;
                if(modelPath != null)
                {
                    comparablePath = modelPath;
                }

                // The ModelPath comparison here is an exact equality in SQL, unlike the
                // upper-cased match in GetByModel.
                foreach (FirmMetricGuidanceSummary firmMetricGuidanceSummary in this._dbContext.FirmMetricGuidanceSummaries.Where(fmgs => fmgs.ProjectId == projectId && fmgs.ModelPath == comparablePath))
                {
                    if (firmMetricGuidanceSummary != null)
                    {
						_Log.Debug("DeleteOnSubmit for FirmMetricGuidanceSummaries with ProjectId - " + firmMetricGuidanceSummary.ProjectId + ", ModelPath - " + firmMetricGuidanceSummary.ModelPath);
						this._dbContext.FirmMetricGuidanceSummaries.DeleteOnSubmit(firmMetricGuidanceSummary);
                    }
                }
                // Submits every queued delete in one call, together with any other changes pending
                // on this context.
                this.Save();
				
				return true;
            }
            catch ( System.Exception ex )
            {
                _Log.Error( "Delete(): Error deleting FirmMetricGuidanceSummaries", ex );
                return false;
            }
        }

        /// <summary>
        /// Delete all exisitng FirmMetricGuidanceSummary values
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            try
            {
				// prefer truncate over delete since it is much faster
				DatabaseHelper.ExecuteWriteQuery( this._databaseConnectionString, "TRUNCATE TABLE FirmMetricGuidanceSummary", null, true );
                
                return true;
            }
            catch ( System.Exception ex )
            {
                _Log.Error( "Delete(): Error deleting FirmMetricGuidanceSummaries", ex );
                return false;
            }
        }

        /// <summary>
        /// Unlike the other repository's Save, this one lets exceptions escape. Callers wrap it in
        /// try blocks to get a bool result.
        /// </summary>
        public void Save()
        {
            this._dbContext.SubmitChanges();
        }

        /// <summary>
        /// Returns a count of all the rows in the FirmMetricGuidanceSummary table
        /// </summary>
        /// <returns>returns a count of all FirmMetricGuidanceSummary </returns>
        public int Count()
        {
            // The count is run in the database, so no rows are loaded. Exceptions are not caught
            // here.
            return this._dbContext.FirmMetricGuidanceSummaries.Count();
        }

        private static readonly ILog _Log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
    }
}
