/*
 * Maps one task definition row and owns two child collections: schedule parameters and post-task
 * action parameters. Each collection's attach and detach callbacks set or clear the child's
 * TaskSchedule property. That setter in turn adds the child to or removes it from these same sets
 * and copies Id into the child's TaskScheduleId. ProjectId and TaskTemplateId are plain columns
 * with no association here.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskSchedules: a task definition of a project.</summary>
    [Table(Name = "dbo.TaskSchedules")]
    public class TaskSchedule
    {
        /// <summary>
        /// Children whose TaskScheduleId equals this Id; kept in step by the callbacks set in the
        /// constructor.
        /// </summary>
        private EntitySet<TaskScheduleParameter> _TaskScheduleParameters;
        private EntitySet<TaskActionParameter> _TaskActionParameters;

        public TaskSchedule()
        {
            // Add calls p.TaskSchedule = this. That setter re-adds p only if the reference
            // changes, so the cycle ends after one round.
            _TaskScheduleParameters = new EntitySet<TaskScheduleParameter>(p => p.TaskSchedule = this, p => p.TaskSchedule = null);
            // Same wiring for action parameters; Remove runs the detach callback, which sets the
            // child's TaskSchedule to null.
            _TaskActionParameters = new EntitySet<TaskActionParameter>(p => p.TaskSchedule = this, p => p.TaskSchedule = null);
        }

        /// <summary>
        /// Identity key; children copy it when attached, so a schedule not yet inserted hands them
        /// 0.
        /// </summary>
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool Enabled { get; set; }
        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string TaskType { get; set; }
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Scope { get; set; }
        [Column(DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Target { get; set; }
        [Column(DbType = "Int NOT NULL")]
        public int ProjectId { get; set; }
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string ScheduleOption { get; set; }
        /// <summary>
        /// SQL Time maps to TimeSpan; null means no time of day is stored.
        /// </summary>
        [Column(DbType = "Time")]
        public TimeSpan? ScheduleTime { get; set; }
        [Column(DbType = "DateTime")]
        public DateTime? LastRunTime { get; set; }
        [Column(DbType = "DateTime")]
        public DateTime? NextRunTime { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool ManualLaunchable { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool EmailNotification { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool AdministratorRequired { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string Notes { get; set; }
        /// <summary>
        /// Int NOT NULL, so a schedule built in code without a Priority is saved with 0.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int Priority { get; set; }
        [Column(DbType = "NVarChar(255)")]
        public string DaysOfWeek { get; set; }
        [Column(DbType = "NVarChar(250)")]
        public string PostTaskActionType { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool OnlyOnChange { get; set; }
        /// <summary>
        /// Must be given a value before insert, since the default DateTime lies outside the SQL
        /// DateTime range.
        /// </summary>
        [Column(DbType = "DateTime NOT NULL")]
        public DateTime LastModified { get; set; }
        [Column(DbType = "NVarChar(50)")]
        public string TimedScheduleType { get; set; }
        [Column(DbType = "NVarChar(250)")]
        public string DaysOfMonth { get; set; }
        /// <summary>
        /// Nullable and not linked to any entity here; null means no template id is stored.
        /// </summary>
        [Column(DbType = "Int")]
        public int? TaskTemplateId { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool IsTemplate { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool SpecificUserCredentials { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool ManualTarget { get; set; }

        [Association(Name = "TaskSchedule_TaskScheduleParameter", Storage = "_TaskScheduleParameters", ThisKey = "Id", OtherKey = "TaskScheduleId")]
        public EntitySet<TaskScheduleParameter> TaskScheduleParameters
        {
            get { return _TaskScheduleParameters; }
            // Assign refills the existing set, so the constructor's callbacks also run for the new
            // items.
            set { _TaskScheduleParameters.Assign(value); }
        }

        [Association(Name = "TaskSchedule_TaskActionParameter", Storage = "_TaskActionParameters", ThisKey = "Id", OtherKey = "TaskScheduleId")]
        public EntitySet<TaskActionParameter> TaskActionParameters
        {
            get { return _TaskActionParameters; }
            // Same as above for action parameters: the contents are replaced while the set object
            // stays.
            set { _TaskActionParameters.Assign(value); }
        }
    }
}
