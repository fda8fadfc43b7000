/*
 * Maps one row of the server process table: a requested action with its creator, type, status and
 * times.
 */
using System;
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.ServerProcess: a request for the monitoring service (e.g. a rescan).</summary>
    [Table(Name = "dbo.ServerProcess")]
    public class ServerProcess
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// ProjectId is nullable, so a request need not name a project.
        /// </summary>
        [Column(DbType = "Int")]
        public int? ProjectId { get; set; }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string CreatedBy { get; set; }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string ActionType { get; set; }

        [Column(DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
        public string Status { get; set; }

        /// <summary>
        /// Created must be set before insert, because an unset DateTime holds DateTime.MinValue,
        /// which is below the SQL DateTime range. Completed may stay null.
        /// </summary>
        [Column(DbType = "DateTime NOT NULL")]
        public DateTime Created { get; set; }

        [Column(DbType = "DateTime")]
        public DateTime? Completed { get; set; }
    }
}
