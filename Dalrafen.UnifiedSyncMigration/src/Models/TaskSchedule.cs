/*
 * Entity for one scheduled task, mapped to the table behind the TaskSchedules set.
 * GetFilteredTaskSchedules selects rows by TaskType, InsertTask adds new rows, and RemoveTask
 * deletes them by Id. Nullable members such as ScheduleTime, the run times and TaskTemplateId
 * allow the column to be empty.
 */
using System;

namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class TaskSchedule
    {

        /// <summary>
        /// Key that the database generates on insert. InsertTask reads it back after SaveChanges.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Matched case-insensitively against the fixed list of task types in
        /// GetFilteredTaskSchedules.
        /// </summary>
        public string TaskType { get; set; }
        public string Scope { get; set; }
        public string Target { get; set; }
        public int ProjectId { get; set; }
        public string ScheduleOption { get; set; }
        public TimeSpan? ScheduleTime { get; set; }
        public DateTime? LastRunTime { get; set; }
        public DateTime? NextRunTime { get; set; }
        public bool ManualLaunchable { get; set; }
        public bool EmailNotification { get; set; }
        public bool AdministratorRequired { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Defaults to 0 when a new task is created without setting a priority.
        /// </summary>
        public int Priority { get; set; } = 0;
        public string DaysOfWeek { get; set; }
        public string PostTaskActionType { get; set; }
        public bool OnlyOnChange { get; set; }
        public DateTime LastModified { get; set; }
        public string TimedScheduleType { get; set; }
        public string DaysOfMonth { get; set; }

        public int? TaskTemplateId { get; set; }
        public bool IsTemplate { get; set; }


        public DateTime? Starting { get; set; }
        public bool SpecificUserCredentials { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool ManualTarget { get; set; }


        public string WebTriggerId { get; set; }
        public string TriggerType { get; set; }

    }
}
