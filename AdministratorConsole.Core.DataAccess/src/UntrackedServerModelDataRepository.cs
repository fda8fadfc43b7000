using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Holds a connection string for raw ADO.NET batch inserts alongside the data context.
    /// </summary>
    public class UntrackedServerModelDataRepository : IUntrackedServerModelDataRepository
    {
        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UntrackedServerModelDataRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        /// <summary>
        /// This constructor leaves the connection string null, so InsertUntrackedMetrics cannot
        /// open a connection when built this way.
        /// </summary>
        public UntrackedServerModelDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<UntrackedServerModel> GetAll()
        {
            try
            {
                return _dbContext.UntrackedServerModels.ToList();
            }
            catch (System.Exception e)
            {
                _Log.Error("GetAll() Error retrieving UntrackedServerModels", e);
                return new List<UntrackedServerModel>();
            }
        }

        /// <summary>
        /// Comparison is trimmed and case-insensitive on both type and path, and the first match
        /// wins if several rows qualify.
        /// </summary>
        public UntrackedServerModel Get(string modelType, string modelPath)
        {
            try
            {
                return _dbContext.UntrackedServerModels.FirstOrDefault(usm => usm.ModelType.Trim().ToLower() == modelType.Trim().ToLower() && usm.FullPath.Trim().ToLower() == modelPath.Trim().ToLower());
            }
            catch (System.Exception e)
            {
                _Log.Error($"Get({modelType}, {modelPath}) Error retrieving UntrackedServerModel", e);
                return null;
            }
        }

        public UntrackedServerModel Insert(UntrackedServerModel untrackedServerModel)
        {
            try
            {
                _dbContext.UntrackedServerModels.InsertOnSubmit(untrackedServerModel);
                Save();

                return untrackedServerModel;
            }
            catch (System.Exception e)
            {
                _Log.Error($"Insert(): An exception occured saving tag", e);
                return null;
            }
        }

        /// <summary>
        /// Inserts in batches of 200 rows per multi-row INSERT; each row uses ten parameters, so a
        /// batch sends 2000, which stays under SQL Server's 2100-parameter limit.
        /// </summary>
        public void InsertUntrackedMetrics(IList<UntrackedRevitPerformance> metrics)
        {
            // Raising this past 210 would push a batch over 2100 parameters and fail every insert.
            const int batchSize = 200;
            int i = 0;
            int ExceptionCount = 0;

            bool more = true;
            while (more)
            {
                string sqlString = "INSERT INTO UntrackedRevitPerformance (RevitUsername, SourceIP, ModelSize, RevitVersion, Operation, FromMachine, Accelerator, Created, ModelPath, Metric) VALUES ";

                // Example: with 450 metrics, batches cover 0-199, 200-399 and 400-449; the third
                // sets maxIndex to 450 and ends the loop.
                int maxIndex = (i * batchSize) + batchSize;

                if (maxIndex > metrics.Count)
                {
                    maxIndex = metrics.Count;
                    more = false;
                }

                List<string> values = new List<string>();
                List<SqlParameter> parameters = new List<SqlParameter>();
                for (int j = (i * batchSize); j < maxIndex; j++)
                {
                    // Parameter names restart at 0 in each batch because each batch runs as its
                    // own command.
                    int row = j - (i * batchSize);
                    values.Add($"(@RevitUsername{row}, @SourceIP{row}, @ModelSize{row}, @RevitVersion{row}, @Operation{row}, @FromMachine{row}, @Accelerator{row}, @Created{row}, @ModelPath{row}, @Metric{row})");
                    // Null strings are stored as empty strings rather than NULL.
                    parameters.Add(new SqlParameter($"@RevitUsername{row}", (object)(metrics[j].RevitUsername ?? string.Empty)));
                    parameters.Add(new SqlParameter($"@SourceIP{row}", (object)(metrics[j].SourceIP ?? string.Empty)));
                    parameters.Add(new SqlParameter($"@ModelSize{row}", (object)metrics[j].ModelSize));
                    parameters.Add(new SqlParameter($"@RevitVersion{row}", (object)(metrics[j].RevitVersion ?? string.Empty)));
                    parameters.Add(new SqlParameter($"@Operation{row}", (object)(metrics[j].Operation ?? string.Empty)));
                    parameters.Add(new SqlParameter($"@FromMachine{row}", (object)(metrics[j].FromMachine ?? string.Empty)));
                    parameters.Add(new SqlParameter($"@Accelerator{row}", (object)(metrics[j].Accelerator ?? string.Empty)));
                    parameters.Add(new SqlParameter($"@Created{row}", (object)metrics[j].Created));
                    parameters.Add(new SqlParameter($"@ModelPath{row}", (object)(metrics[j].ModelPath ?? string.Empty)));
                    // Only Metric keeps NULL, since an unset value is passed as DBNull.
                    parameters.Add(new SqlParameter($"@Metric{row}", metrics[j].Metric.HasValue ? (object)metrics[j].Metric.Value : DBNull.Value));
                }

                // Happens when the count is an exact multiple of 200, such as 400, leaving an
                // empty final batch that would be invalid SQL.
                if (values.Count == 0)
                {
                    break;
                }

                sqlString += string.Join(", ", values);

                try
                {
                    using (SqlConnection connection = new SqlConnection(_databaseConnectionString))
                    using (SqlCommand command = new SqlCommand(sqlString, connection))
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                        connection.Open();
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    _Log.Error($"InsertUntrackedMetrics(): An exception occured inserting multiple Untracked Revit Performance values", e);
                    ExceptionCount += 1;
                }

                i += 1;
            }
        }


        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
