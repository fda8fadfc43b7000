/*
 * Opens a LINQ to SQL context on the given connection and exposes each mapped table as a Table<T>
 * property. These support queries and queue inserts and deletes until SubmitChanges. The mapping
 * comes from the attributes on the entity classes, read through one mapping source shared by all
 * contexts.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Dalrafen.TaskUtility.Data;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>
    /// LINQ to SQL context over the SelvaTia database: the tables the Project Utility reads and writes.
    /// </summary>
    [Database(Name = "SelvaTia")]
    public class SelvaTiaDataContext : DataContext
    {
        /// <summary>
        /// This is static so the attribute metadata is built once and reused by every context,
        /// rather than read again for each instance.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        public SelvaTiaDataContext(string connection) : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// Within one context, GetTable returns the same Table&lt;T&gt; for a type, so these
        /// properties can be called repeatedly. A type without a Table attribute makes GetTable
        /// throw.
        /// </summary>
        public Table<Project> Projects { get { return GetTable<Project>(); } }
        public Table<Office> Offices { get { return GetTable<Office>(); } }
        public Table<RevitServerModel> RevitServerModels { get { return GetTable<RevitServerModel>(); } }
        public Table<ExternalRevitModel> ExternalRevitModels { get { return GetTable<ExternalRevitModel>(); } }
        public Table<FileFilter> FileFilters { get { return GetTable<FileFilter>(); } }
        public Table<OauthIdentifier> OauthIdentifiers { get { return GetTable<OauthIdentifier>(); } }
        public Table<OauthToken> OauthTokens { get { return GetTable<OauthToken>(); } }
        public Table<ServerProcess> ServerProcesses { get { return GetTable<ServerProcess>(); } }
        public Table<SkyscraperProject> SkyscraperProjects { get { return GetTable<SkyscraperProject>(); } }
        public Table<SkyscraperProjectOAuthToken> SkyscraperProjectOAuthTokens { get { return GetTable<SkyscraperProjectOAuthToken>(); } }
        public Table<Tag> Tags { get { return GetTable<Tag>(); } }
        public Table<ProjectTag> ProjectTags { get { return GetTable<ProjectTag>(); } }
        public Table<TaskSchedule> TaskSchedules { get { return GetTable<TaskSchedule>(); } }
        public Table<TaskScheduleParameter> TaskScheduleParameters { get { return GetTable<TaskScheduleParameter>(); } }
        public Table<TaskActionParameter> TaskActionParameters { get { return GetTable<TaskActionParameter>(); } }
    }
}
