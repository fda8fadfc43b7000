/*
 * Defines data access for per-schedule time summaries, with reads and insert by schedule.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskScheduleTimeSummaryDataRepository
    {
        IList<TaskScheduleTimeSummary> GetTaskScheduleTimeSummaries(List<int> taskSchedules);

        /// <summary>
        /// A single summary is found by schedule id together with a target string.
        /// </summary>
        TaskScheduleTimeSummary GetTaskScheduleTimeSummary(int taskScheduleId, string target);

        bool InsertTaskScheduleTimeSummary(TaskScheduleTimeSummary taskScheduleTimeSummary);

        /// <summary>
        /// Save is a separate member next to the insert.
        /// </summary>
        void Save();
    }
}
