/*
 * Reads, inserts and deletes task server metric alert rows through one data context held for the
 * repository's lifetime. Reads return null or an empty list on error. Insert returns null and
 * Delete returns false on failure. Save submits every pending change and lets its exceptions reach
 * the caller.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class TaskServerMetricAlertDataRepository : ITaskServerMetricAlertDataRepository
    {
        private IRevitDataContext _dbContext;

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TaskServerMetricAlertDataRepository(string connectionString)
        {
            this._dbContext = new RevitDataContext(connectionString);
        }

        public TaskServerMetricAlertDataRepository(IRevitDataContext context)
        {
            this._dbContext = context;
        }

        public IList<TaskServerMetricAlert> GetAll()
        {
            try
            {
                return _dbContext.TaskServerMetricAlerts.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving TaskServerMetricAlerts", ex);
                return new List<TaskServerMetricAlert>();
            }
        }

        public TaskServerMetricAlert Get(int taskServerMetricAlertId)
        {
            try
            {
                // SingleOrDefault throws on duplicate ids. The catch returns null, the same as for
                // a missing row.
                return _dbContext.TaskServerMetricAlerts.SingleOrDefault(tsma => tsma.Id == taskServerMetricAlertId);
            }
            catch (Exception ex)
            {
                _Log.Error($"Get({taskServerMetricAlertId}): An exception occured retrieving TaskServerMetricAlert", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the same instance on success and null once the error is logged.
        /// </summary>
        public TaskServerMetricAlert Insert(TaskServerMetricAlert taskServerMetricAlert)
        {
            try
            {
                this._dbContext.TaskServerMetricAlerts.InsertOnSubmit(taskServerMetricAlert);
                Save();
                return taskServerMetricAlert;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting TaskServerMetricAlert", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the row was found and the submit succeeded. Because Get returns
        /// null on lookup errors too, both missing rows and lookup failures take the else branch.
        /// </summary>
        public bool Delete(int taskServerMetricAlertId)
        {
            var message = Get(taskServerMetricAlertId);
            if (message != null)
            {
                try
                {
                    this._dbContext.TaskServerMetricAlerts.DeleteOnSubmit(message);
                    Save();
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error($"Delete({taskServerMetricAlertId}): An exception occured deleting TaskServerMetricAlert", ex);
                    return false;
                }
            }
            else
            {
                _Log.Error($"Delete({taskServerMetricAlertId}): An exception occured finding TaskServerMetricAlert");
                return false;
            }
        }

        /// <summary>
        /// No catch here, so Insert and Delete wrap their calls to it.
        /// </summary>
        public void Save()
        {
            this._dbContext.SubmitChanges();
        }
    }
}
