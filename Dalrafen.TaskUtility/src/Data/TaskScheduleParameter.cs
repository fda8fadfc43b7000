/*
 * Maps one name/value parameter of a task definition, with a flag for whether it may be
 * customized. The TaskSchedule setter keeps the object link, the parent's TaskScheduleParameters
 * set and the TaskScheduleId key consistent. The parent's set calls back into this setter when
 * items are added or removed.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskScheduleParameter: one parameter of a task definition.</summary>
    [Table(Name = "dbo.TaskScheduleParameter")]
    public class TaskScheduleParameter
    {
        private int _TaskScheduleId;
        /// <summary>
        /// Holds the owning schedule; TaskScheduleId is written from it by the setter.
        /// </summary>
        private EntityRef<TaskSchedule> _TaskSchedule;

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Storage = "_TaskScheduleId", DbType = "Int NOT NULL")]
        public int TaskScheduleId { get { return _TaskScheduleId; } set { _TaskScheduleId = value; } }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Value { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsCustomizable { get; set; }

        [Association(Name = "TaskSchedule_TaskScheduleParameter", Storage = "_TaskSchedule", ThisKey = "TaskScheduleId", OtherKey = "Id", IsForeignKey = true)]
        public TaskSchedule TaskSchedule
        {
            get { return _TaskSchedule.Entity; }
            set
            {
                TaskSchedule previousValue = _TaskSchedule.Entity;
                // Proceeds on a real change, or on the first assignment even if the value is
                // unchanged.
                if (previousValue != value || !_TaskSchedule.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        // The reference must be null before Remove, because Remove triggers this
                        // setter with null and that nested call has to find no change.
                        _TaskSchedule.Entity = null;
                        previousValue.TaskScheduleParameters.Remove(this);
                    }
                    _TaskSchedule.Entity = value;
                    if (value != null)
                    {
                        // Entity is already set, so the nested call from Add sees the same
                        // schedule and does nothing.
                        value.TaskScheduleParameters.Add(this);
                        // Copies the parent's Id as it is now; this is 0 until the parent has been
                        // inserted.
                        _TaskScheduleId = value.Id;
                    }
                    else _TaskScheduleId = default(int);
                }
            }
        }
    }
}
