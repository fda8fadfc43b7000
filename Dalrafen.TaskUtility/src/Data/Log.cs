/*
 * Maps audit rows for LINQ to SQL; DateLogged is required, while the text columns may be null.
 */
using System;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.Log: the audit trail of administrative actions.</summary>
    [Table(Name = "dbo.Log")]
    public class Log
    {
        /// <summary>
        /// An identity key: the database assigns it, and it is read back into the object on insert.
        /// </summary>
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime DateLogged { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string Username { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Action { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Additional { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Target { get; set; }
    }
}
