/*
 * Two plain data classes with one auto-property per field and no logic. Each class marks its Id
 * with Key as the entity key. The non-nullable value types (int, bool, DateTime) always carry a
 * value: 0, false or DateTime.MinValue when never set. The nullable ones stay null until given a
 * value, so a consumer can tell "not set" from a real value only for those.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting.Admin
{
    /// <summary>
    /// A task definition (TaskSchedules row) as the admin feed serves it.
    /// </summary>
    public class TaskScheduleOdata
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public string TaskType { get; set; }

        public string Scope { get; set; }

        public string Target { get; set; }

        /// <summary>
        /// ProjectId is an int here but an int? on TaskOdata. A schedule row therefore always
        /// reports a project number, 0 if none was set, while a task can report none at all.
        /// </summary>
        public int ProjectId { get; set; }

        public string ScheduleOption { get; set; }

        public TimeSpan? ScheduleTime { get; set; }

        public DateTime? LastRunTime { get; set; }

        public DateTime? NextRunTime { get; set; }

        public bool ManualLaunchable { get; set; }

        public bool EmailNotification { get; set; }

        public bool AdministratorRequired { get; set; }

        public string Notes { get; set; }

        public int Priority { get; set; }

        public string DaysOfWeek { get; set; }

        public string PostTaskActionType { get; set; }

        public bool OnlyOnChange { get; set; }

        /// <summary>
        /// Unlike CreatedOn and the run times, LastModified is not nullable, so an unset value
        /// shows up as DateTime.MinValue rather than null.
        /// </summary>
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

        public string CreatedBy { get; set; }

        public DateTime? CreatedOn { get; set; }

        public string LastModifiedBy { get; set; }

        public DateTime? Ending { get; set; }
    }

    /// <summary>
    /// A task (Tasks row) as the admin feed serves it.
    /// </summary>
    public class TaskOdata
    {
        [Key]
        public int Id { get; set; }

        public int RevitUserId { get; set; }

        public string TypeName { get; set; }

        public string Scope { get; set; }

        public string Target { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// DateCreated always holds a value; DateCompleted, StartDate and DateClaimed are nullable
        /// and stay null while unset.
        /// </summary>
        public DateTime DateCreated { get; set; }

        public DateTime? DateCompleted { get; set; }

        public int Priority { get; set; }

        public string Processor { get; set; }

        public string ErrorMessage { get; set; }

        public string Server { get; set; }

        public int DefinitionId { get; set; }

        public DateTime? StartDate { get; set; }

        public string Name { get; set; }

        public int? ProjectId { get; set; }

        public string LogFile { get; set; }

        public int? TaskProcessId { get; set; }

        public int? FileLoadTime { get; set; }

        public string ErrorType { get; set; }

        public int? OutputFileCount { get; set; }

        public int? ParentId { get; set; }

        public string ProcessingApplication { get; set; }

        public double? ExternalJobTime { get; set; }

        public string ExternalJobData { get; set; }

        public bool SpecificUserCredentials { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string OutputRootFolder { get; set; }

        public bool IsLocal { get; set; }

        public int? ErrorNumber { get; set; }

        public DateTime? DateClaimed { get; set; }

        public string LaunchedByType { get; set; }

        /// <summary>
        /// RetryCount is a plain int, so a task that was never retried and one whose count was
        /// never filled in both read 0.
        /// </summary>
        public int RetryCount { get; set; }
    }
}
