/*
 * Opens the SelvaTia database through LINQ to SQL from a connection string and exposes one
 * Table<T> per mapped entity class.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>
    /// LINQ to SQL context over the SelvaTia database: the tables the Controller reads and writes.
    /// </summary>
    [Database(Name = "SelvaTia")]
    public class SelvaTiaDataContext : DataContext
    {
        /// <summary>
        /// Static, so every context shares one attribute mapping source, which reads the Table,
        /// Column and Association attributes on the entity classes.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// The string is handed to DataContext as its connection; the mapping comes from the shared
        /// source.
        /// </summary>
        public SelvaTiaDataContext(string connection) : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// Each property calls GetTable on every access; queries on it go to the table named by the
        /// class's Table attribute, for example Logs to dbo.Log.
        /// </summary>
        public Table<Project> Projects { get { return GetTable<Project>(); } }
        public Table<Office> Offices { get { return GetTable<Office>(); } }
        public Table<Task> Tasks { get { return GetTable<Task>(); } }
        public Table<TaskLog> TaskLogs { get { return GetTable<TaskLog>(); } }
        public Table<TaskParameter> TaskParameters { get { return GetTable<TaskParameter>(); } }
        public Table<Log> Logs { get { return GetTable<Log>(); } }
        public Table<TaskSchedule> TaskSchedules { get { return GetTable<TaskSchedule>(); } }
        public Table<TaskScheduleParameter> TaskScheduleParameters { get { return GetTable<TaskScheduleParameter>(); } }
        public Table<TaskActionParameter> TaskActionParameters { get { return GetTable<TaskActionParameter>(); } }
        public Table<TaskSequence> TaskSequences { get { return GetTable<TaskSequence>(); } }
        public Table<TaskProcessor> TaskProcessors { get { return GetTable<TaskProcessor>(); } }
        public Table<TaskPlugin> TaskPlugins { get { return GetTable<TaskPlugin>(); } }
        /// <summary>
        /// The two preference tables; their rows tie to Projects and, for offices, to Offices
        /// through the association attributes on their classes.
        /// </summary>
        public Table<PreferredTaskProcessor> PreferredTaskProcessors { get { return GetTable<PreferredTaskProcessor>(); } }
        public Table<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices { get { return GetTable<PreferredTaskProcessorOffice>(); } }
    }
}
