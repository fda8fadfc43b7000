/*
 * Reads task schedules through TaskScheduleDataAccess and checks access to their store.
 */
using System.Collections.Generic;
using System.Linq;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks.DataServices
{
    public class TaskScheduleService
    {
        TaskScheduleDataAccess _TaskScheduleDataAccess;

        public TaskScheduleService(string connectionString)
        {
            _TaskScheduleDataAccess = new TaskScheduleDataAccess(connectionString);
        }

        public bool TestAccess()
        {
            return _TaskScheduleDataAccess.TestAccess();
        }

        /// <summary>
        /// Sorts all schedules by Name; GetAllActiveTaskSchedules applies no sorting and returns
        /// the list in the order the data layer gives.
        /// </summary>
        public IList<TaskSchedule> GetAllTaskSchedules()
        {
            return _TaskScheduleDataAccess.GetAll()
                                          .OrderBy(p => p.Name)
                                          .ToList();
        }




        internal IList<TaskSchedule> GetAllActiveTaskSchedules()
        {
           return _TaskScheduleDataAccess.GetAllActive();
        }
    }
}
