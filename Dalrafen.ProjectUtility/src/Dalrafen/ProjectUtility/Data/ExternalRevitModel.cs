/*
 * Maps one row of the external models table to a LINQ to SQL entity. Project reaches these rows
 * through its ExternalRevitModels association on ProjectId.
 */
using System;
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.ExternalRevitModels: a model of a project kept outside its working folder.</summary>
    [Table(Name = "dbo.ExternalRevitModels")]
    public class ExternalRevitModel
    {
        /// <summary>
        /// The database fills this in on insert, and it is read back after SubmitChanges, so a new
        /// row needs no Id.
        /// </summary>
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string ExternalId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProjectId { get; set; }

        /// <summary>
        /// Path, ExternalId and LastModifiedBy are NOT NULL, so leaving any of them null makes the
        /// insert fail.
        /// </summary>
        [Column(DbType = "NVarChar(1024) NOT NULL", CanBeNull = false)]
        public string Path { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string RevitVersion { get; set; }

        /// <summary>
        /// Nullable columns map to int?, long? and strings that may be null, and null is stored as
        /// SQL NULL.
        /// </summary>
        [Column(DbType = "Int")]
        public int? VersionNumber { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Priority { get; set; }

        [Column(DbType = "Int")]
        public int? AddedBy { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime Added { get; set; }

        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string LastModifiedBy { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime LastModified { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string URN { get; set; }

        [Column(DbType = "BigInt")]
        public long? ModelSize { get; set; }
    }
}
