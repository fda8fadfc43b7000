/*
 * LINQ to SQL entity for one row of the settings table: a database-generated key, a required name
 * of at most 100 characters and a required value.
 */
using System.Data.Linq.Mapping;

namespace DalrafenDataEditor.Models
{
    /// <summary>Maps a row of dbo.SystemSettings: a named system-wide setting.</summary>
    [Table(Name = "dbo.SystemSettings")]
    public class SystemSetting
    {
        /// <summary>
        /// AutoSync.OnInsert copies the IDENTITY value back into Id once SubmitChanges inserts the
        /// row.
        /// </summary>
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Value { get; set; }
    }
}
