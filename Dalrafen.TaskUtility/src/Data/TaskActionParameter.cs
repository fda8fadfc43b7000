/*
 * Maps one post-task action parameter row and keeps its link to the owning TaskSchedule consistent
 * from both sides. The TaskSchedule setter updates three things together: the private reference,
 * the parent's TaskActionParameters set and the TaskScheduleId key. The parent's set calls back
 * into this setter whenever an item is added or removed.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskActionParameter: one post-task action parameter of a task definition.</summary>
    [Table(Name = "dbo.TaskActionParameter")]
    public class TaskActionParameter
    {
        private int _TaskScheduleId;
        /// <summary>
        /// Holds the parent once it is loaded or assigned; _TaskScheduleId mirrors that parent's
        /// Id.
        /// </summary>
        private EntityRef<TaskSchedule> _TaskSchedule;

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Storage = "_TaskScheduleId", DbType = "Int NOT NULL")]
        public int TaskScheduleId { get { return _TaskScheduleId; } set { _TaskScheduleId = value; } }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string ActionType { get; set; }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string ParameterName { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string ParameterValue { get; set; }

        [Association(Name = "TaskSchedule_TaskActionParameter", Storage = "_TaskSchedule", ThisKey = "TaskScheduleId", OtherKey = "Id", IsForeignKey = true)]
        public TaskSchedule TaskSchedule
        {
            get { return _TaskSchedule.Entity; }
            set
            {
                TaskSchedule previousValue = _TaskSchedule.Entity;
                // Runs on a real change, or on the first assignment even if the value is the same,
                // so the key is still written.
                if (previousValue != value || !_TaskSchedule.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        // The reference is cleared before Remove because Remove makes the parent's
                        // set call this setter with null, and that call must see no change and
                        // stop.
                        _TaskSchedule.Entity = null;
                        previousValue.TaskActionParameters.Remove(this);
                    }
                    _TaskSchedule.Entity = value;
                    if (value != null)
                    {
                        // Entity was set first, so the setter call that Add triggers finds the
                        // same value and returns.
                        value.TaskActionParameters.Add(this);
                        // Copies the parent's current Id. An unsaved parent still has 0 here until
                        // its identity column is synced on insert.
                        _TaskScheduleId = value.Id;
                    }
                    else _TaskScheduleId = default(int);
                }
            }
        }
    }
}
