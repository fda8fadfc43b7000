/*
 * Maps one project row. Through three EntitySet associations it also reaches the model, external
 * model and file filter rows whose ProjectId equals its Id. The sets are created with the object,
 * so they are never null, and LINQ to SQL loads an attached project's set when it is first read.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.Project: a monitored project, with its models and file filters.</summary>
    [Table(Name = "dbo.Project")]
    public class Project
    {
        /// <summary>
        /// Storage names this field for the association, so LINQ to SQL writes here directly rather
        /// than through the property setter.
        /// </summary>
        private EntitySet<RevitServerModel> _RevitServerModels = new EntitySet<RevitServerModel>();
        private EntitySet<ExternalRevitModel> _ExternalRevitModels = new EntitySet<ExternalRevitModel>();
        private EntitySet<FileFilter> _FileFilters = new EntitySet<FileFilter>();

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
        [Column(DbType = "NVarChar(38) NOT NULL", CanBeNull = false)]
        public string ExternalId { get; set; }
        [Column(DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string ProjectDatabase { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string GlobalMessage { get; set; }
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string RevitServerVersion { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string WorkingFolder { get; set; }
        /// <summary>
        /// UpdateCheck.Never keeps the photo out of the optimistic concurrency comparison, so an
        /// update does not compare the stored image with the one first read.
        /// </summary>
        [Column(DbType = "VarBinary(MAX)", UpdateCheck = UpdateCheck.Never)]
        public Binary Photo { get; set; }
        [Column(DbType = "NVarChar(25)")]
        public string PhotoMime { get; set; }
        [Column(DbType = "NVarChar(MAX)")]
        public string Location { get; set; }
        /// <summary>
        /// Decimal(9,6) keeps three whole digits and six decimals, from -999.999999 to 999.999999.
        /// That range covers latitude -90 to 90 and longitude -180 to 180.
        /// </summary>
        [Column(DbType = "Decimal(9,6)")]
        public decimal? LocationLat { get; set; }
        [Column(DbType = "Decimal(9,6)")]
        public decimal? LocationLong { get; set; }
        [Column(DbType = "NVarChar(100)")]
        public string ExternalProjectId { get; set; }
        [Column(DbType = "NVarChar(100)")]
        public string ExternalProjectRevitVersion { get; set; }
        [Column(DbType = "NVarChar(2000)")]
        public string ExternalWorkingFolder { get; set; }
        [Column(DbType = "Int")]
        public int? OfficeId { get; set; }
        /// <summary>
        /// IsSecure is NOT NULL, so a new project stores false unless it is set.
        /// </summary>
        [Column(DbType = "Bit NOT NULL")]
        public bool IsSecure { get; set; }

        [Association(Name = "Project_RevitServerModel", Storage = "_RevitServerModels", ThisKey = "Id", OtherKey = "ProjectId")]
        public EntitySet<RevitServerModel> RevitServerModels
        {
            get { return _RevitServerModels; }
            // Assign replaces the contents of the existing set without swapping the field, so the
            // tracked set instance stays the same.
            set { _RevitServerModels.Assign(value); }
        }

        [Association(Name = "Project_ExternalRevitModel", Storage = "_ExternalRevitModels", ThisKey = "Id", OtherKey = "ProjectId")]
        public EntitySet<ExternalRevitModel> ExternalRevitModels
        {
            get { return _ExternalRevitModels; }
            set { _ExternalRevitModels.Assign(value); }
        }

        [Association(Name = "Project_FileFilter", Storage = "_FileFilters", ThisKey = "Id", OtherKey = "ProjectId")]
        public EntitySet<FileFilter> FileFilters
        {
            get { return _FileFilters; }
            set { _FileFilters.Assign(value); }
        }
    }
}
