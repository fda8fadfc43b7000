/*
 * Maps one name/value parameter of a task. Assigning Task keeps both sides linked: the setter
 * detaches the parameter from the old task's TaskParameters, attaches it to the new one and copies
 * that task's Id into TaskId.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskParameters: one parameter of a task.</summary>
    [Table(Name = "dbo.TaskParameters")]
    public class TaskParameter
    {
        private int _TaskId;
        private EntityRef<Task> _Task;

        /// <summary>
        /// Identity key filled by the database; AutoSync.OnInsert writes it back after insert.
        /// </summary>
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Storage = "_TaskId", DbType = "Int NOT NULL")]
        public int TaskId { get { return _TaskId; } set { _TaskId = value; } }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Value { get; set; }

        [Association(Name = "Task_TaskParameter", Storage = "_Task", ThisKey = "TaskId", OtherKey = "Id", IsForeignKey = true)]
        public Task Task
        {
            get { return _Task.Entity; }
            set
            {
                Task previousValue = _Task.Entity;
                // Skips work when the same task is reassigned, unless nothing has been loaded or
                // assigned yet.
                if (previousValue != value || !_Task.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        // Nulling the reference first stops the removal's callback from
                        // re-entering this branch.
                        _Task.Entity = null;
                        previousValue.TaskParameters.Remove(this);
                    }
                    _Task.Entity = value;
                    if (value != null)
                    {
                        value.TaskParameters.Add(this);
                        // Takes the task's Id as it is now; for a task not yet inserted this is 0.
                        _TaskId = value.Id;
                    }
                    else _TaskId = default(int);
                }
            }
        }
    }
}
