/*
 * Maps one log line of a task. The Task setter moves the entry between tasks' TaskLogs collections
 * and copies the new task's Id into TaskId, so the object link and the foreign key stay in step.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskLog: one log line of a task.</summary>
    [Table(Name = "dbo.TaskLog")]
    public class TaskLog
    {
        private int _TaskId;
        /// <summary>
        /// Holds the owning task; the TaskId column is kept equal to its Id by the setter below.
        /// </summary>
        private EntityRef<Task> _Task;

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Storage = "_TaskId", DbType = "Int NOT NULL")]
        public int TaskId { get { return _TaskId; } set { _TaskId = value; } }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime Created { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string LogEntry { get; set; }

        [Association(Name = "Task_TaskLog", Storage = "_Task", ThisKey = "TaskId", OtherKey = "Id", IsForeignKey = true)]
        public Task Task
        {
            get { return _Task.Entity; }
            set
            {
                Task previousValue = _Task.Entity;
                // The HasLoadedOrAssignedValue test lets the first assignment run even when it
                // repeats the current value.
                if (previousValue != value || !_Task.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        // Cleared before Remove so that Remove's callback into this setter sees
                        // null already set and does nothing.
                        _Task.Entity = null;
                        previousValue.TaskLogs.Remove(this);
                    }
                    _Task.Entity = value;
                    if (value != null)
                    {
                        // Add happens after Entity is set, so any callback to this setter finds
                        // the same task and returns.
                        value.TaskLogs.Add(this);
                        _TaskId = value.Id;
                    }
                    else _TaskId = default(int);
                }
            }
        }
    }
}
