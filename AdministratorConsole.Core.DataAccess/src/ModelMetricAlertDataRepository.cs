using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Reads and writes model metric alerts through the data context; failures are logged and
    /// turned into empty or null results rather than thrown.
    /// </summary>
    public class ModelMetricAlertDataRepository : IModelMetricAlertDataRepository
    {
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ModelMetricAlertDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public ModelMetricAlertDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// On any failure this returns an empty list, so callers cannot tell an error from a table
        /// with no rows.
        /// </summary>
        public IList<ModelMetricAlert> GetAll()
        {
            try
            {
                return _dbContext.ModelMetricAlerts.ToList();
            }
            catch (System.Exception e)
            {
                _Log.Error($"GetAll(): An exception occured retrieving ModelMetricAlerts", e);
                return new List<ModelMetricAlert>();
            }
        }

        public ModelMetricAlert Get(int modelMetricAlertId)
        {
            try
            {
                // SingleOrDefault throws if more than one row shares the id; that is caught and
                // reported as null, the same as not found.
                return _dbContext.ModelMetricAlerts.SingleOrDefault(mma => mma.Id == modelMetricAlertId);
            }
            catch (System.Exception e)
            {
                _Log.Error($"Get({modelMetricAlertId}): An exception occured retrieving ModelMetricAlert", e);
            }

            return null;
        }

        public ModelMetricAlert Insert(ModelMetricAlert modelMetricAlert)
        {
            try
            {
                _dbContext.ModelMetricAlerts.InsertOnSubmit(modelMetricAlert);
                Save();

                return modelMetricAlert;
            }
            catch (System.Exception e)
            {
                _Log.Error($"Insert(): An exception occured inserting ModelMetricAlert", e);
                return null;
            }
        }

        /// <summary>
        /// Looks the alert up first so a missing id is logged and reported as false without
        /// touching the context.
        /// </summary>
        public bool Delete(int modelMetricAlertId)
        {
            var modelMetricAlert = Get(modelMetricAlertId);
            if (modelMetricAlert != null)
            {
                try
                {
                    _dbContext.ModelMetricAlerts.DeleteOnSubmit(modelMetricAlert);
                    Save();

                    return true;
                }
                catch (System.Exception e)
                {
                    _Log.Error($"Delete({modelMetricAlertId}): An exception occured deleting ModelMetricAlert", e);
                    return false;
                }
            }
            else
            {
                _Log.Error($"Delete({modelMetricAlertId}): An exception occured finding ModelMetricAlert");
            }

            return false;
        }

        /// <summary>
        /// Submits every pending change on the shared context, not only those made by this
        /// repository, and lets exceptions propagate.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
