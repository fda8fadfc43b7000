/*
 * Maps one row of the file filter table. Project lists its filters through the FileFilters
 * association, matched on ProjectId.
 */
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.FileFilter: a filter choosing which files of a project are monitored.</summary>
    [Table(Name = "dbo.FileFilter")]
    public class FileFilter
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// ExternalId holds at most 38 characters, and the database rejects longer values.
        /// </summary>
        [Column(DbType = "NVarChar(38) NOT NULL", CanBeNull = false)]
        public string ExternalId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProjectId { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool Include { get; set; }

        [Column(DbType = "NVarChar(25) NOT NULL", CanBeNull = false)]
        public string FilterType { get; set; }

        /// <summary>
        /// Text has no length limit but, like FilterType, must not be null on insert.
        /// </summary>
        [Column(DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Text { get; set; }
    }
}
