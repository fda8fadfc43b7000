/*
 * Pairs one task schedule input parameter with the schedule it belongs to. Both are set once and
 * exposed read-only.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared.CustomTaskConfig
{
    /// <summary>
    /// One input parameter of a task schedule.
    /// </summary>
    public class TaskParameterModel
    {
        /// <summary>
        /// Both references are stored as given; null is not rejected here.
        /// </summary>
        public TaskParameterModel(TaskScheduleInputParameter parameter, TaskSchedule schedule)
        {
            Parameter = parameter;
            TaskSchedule = schedule;
        }

        public TaskScheduleInputParameter Parameter { get; }
        public TaskSchedule TaskSchedule { get; }
    }
}
