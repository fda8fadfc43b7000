/*
 * Wraps the task schedule data access. TestAccess passes its check through, GetAllTaskSchedules
 * returns every schedule sorted by Name, and GetAllActiveTaskSchedules returns the active list as
 * the data access gives it, without sorting it here.
 */
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks.DataServices
{
    public class TaskScheduleService
    {
        private TaskScheduleDataAccess _TaskScheduleDataAccess;
        public TaskScheduleService(string connectionString)
        {
            _TaskScheduleDataAccess = new TaskScheduleDataAccess(connectionString);
        }

        public bool TestAccess()
        {
            return _TaskScheduleDataAccess.TestAccess();
        }

        public IList<TaskSchedule> GetAllTaskSchedules()
        {
            // OrderBy is stable, so schedules that share a name keep the order the data access
            // returned.
            return _TaskScheduleDataAccess.GetAll().OrderBy(p => p.Name).ToList();
        }

        internal IList<TaskSchedule> GetAllActiveTaskSchedules()
        {
            return _TaskScheduleDataAccess.GetAllActive();
        }
    }
}
