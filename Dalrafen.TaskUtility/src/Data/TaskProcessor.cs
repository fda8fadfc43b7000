/*
 * Maps a task server row with two relations: an optional Office and a set of TaskPlugin rows. The
 * plug-in set's callbacks set each plug-in's TaskProcessor as it is added or removed. The Office
 * setter detaches this processor from the old office's TaskProcessors, attaches it to the new one
 * and updates OfficeId. Because OfficeId is nullable, clearing the office sets the key to null
 * rather than 0.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskProcessor: a task server, optionally in an office, with its plug-ins.</summary>
    [Table(Name = "dbo.TaskProcessor")]
    public class TaskProcessor
    {
        /// <summary>
        /// Nullable because the OfficeId column allows NULL; a processor without an office keeps
        /// null here.
        /// </summary>
        private int? _OfficeId;
        private EntityRef<Office> _Office;
        private EntitySet<TaskPlugin> _TaskPlugins;

        public TaskProcessor()
        {
            // The attach callback points each added plug-in back at this processor, and the detach
            // callback clears it. This keeps both ends of the relation in step.
            _TaskPlugins = new EntitySet<TaskPlugin>(p => p.TaskProcessor = this, p => p.TaskProcessor = null);
        }

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Server { get; set; }
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }
        [Column(DbType = "DateTime")]
        public DateTime? DateLastUpdated { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string DalrafenVersion { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string Environment { get; set; }
        [Column(DbType = "DateTime")]
        public DateTime? DateLastCheckedIn { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string UpdateVersion { get; set; }
        /// <summary>
        /// Int NOT NULL, so an unset value is stored as 0.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int MaxNumberOfProcesses { get; set; }
        [Column(DbType = "Int NOT NULL")]
        public int MaxMemoryConsumption { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool AllowMultipleWinSessions { get; set; }
        [Column(DbType = "Bit NOT NULL")]
        public bool IsPaused { get; set; }
        [Column(DbType = "NVarChar(250)")]
        public string UpdateStatus { get; set; }
        [Column(DbType = "NVarChar(250)")]
        public string TimeZone { get; set; }
        [Column(DbType = "DateTime")]
        public DateTime? LastTaskProcessed { get; set; }
        [Column(Storage = "_OfficeId", DbType = "Int")]
        public int? OfficeId { get { return _OfficeId; } set { _OfficeId = value; } }

        /// <summary>
        /// Plug-ins are matched by their ProcessorId column against this processor's Id.
        /// </summary>
        [Association(Name = "TaskProcessor_TaskPlugin", Storage = "_TaskPlugins", ThisKey = "Id", OtherKey = "ProcessorId")]
        public EntitySet<TaskPlugin> TaskPlugins
        {
            get { return _TaskPlugins; }
            // Assign replaces the set's contents with the given items instead of swapping the set
            // object, so the callbacks above stay attached.
            set { _TaskPlugins.Assign(value); }
        }

        [Association(Name = "Office_TaskProcessor", Storage = "_Office", ThisKey = "OfficeId", OtherKey = "Id", IsForeignKey = true)]
        public Office Office
        {
            get { return _Office.Entity; }
            set
            {
                Office previousValue = _Office.Entity;
                // Runs on a change, or on the very first assignment when nothing has been loaded
                // yet.
                if (previousValue != value || !_Office.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        // Cleared before Remove so that a callback from the office's collection
                        // finds nothing left to undo.
                        _Office.Entity = null;
                        previousValue.TaskProcessors.Remove(this);
                    }
                    _Office.Entity = value;
                    if (value != null)
                    {
                        value.TaskProcessors.Add(this);
                        // Copies the office's current Id into the nullable key.
                        _OfficeId = value.Id;
                    }
                    else _OfficeId = null;
                }
            }
        }
    }
}
