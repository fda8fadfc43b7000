/*
 * Finds when a schedule last finished, either for any target or for one model path. It reads the
 * Tasks table, keeps the completed runs of the schedule, treats the one with the highest Id as the
 * latest and returns its DateCompleted. No matching run, or any error, gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    class RevitServerModelsDataAccess
    {

        #region logging
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion


        private string _connStr = string.Empty;

        internal RevitServerModelsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        public DateTime? GetLastTimeRan(TaskSchedule schedule, RevitServerModel revitServerModel = null)
        {
            try
            {
                using (TaskDataClassesDataContext DCC = new TaskDataClassesDataContext(_connStr))
                {
                    List<Task> list = new List<Task>();

                    // Without a model, any completed run of the schedule counts; with one, the
                    // run's Target must equal the model's Path after both are trimmed and
                    // lower-cased.
                    if (revitServerModel == null)
                    {
                        list = (from t in DCC.Tasks
                                where (t.DefinitionId == schedule.Id && t.Status.Trim().ToLower() == "completed")
                                orderby t.Id descending
                                select t).Take(1).ToList();
                    }
                    else
                    {
                        list = (from t in DCC.Tasks
                                where (t.DefinitionId == schedule.Id && t.Status.Trim().ToLower() == "completed" && t.Target.Trim().ToLower() == revitServerModel.Path.Trim().ToLower())
                                orderby t.Id descending
                                select t).Take(1).ToList();
                    }

                    // Take(1) leaves at most one row. Example: if tasks 10 and 12 both completed
                    // for the schedule, task 12's date is returned.
                    if (list.Count > 0)
                    {
                        return list.First().DateCompleted;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("GetProject(): Unable to retrieve Revit Server Model " + schedule.Name, ex);
                return null;
            }
        }
    }
}
