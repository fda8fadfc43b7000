/*
 * Maps one row of the SkyscraperProject table. SkyscraperId is the only required text, up to 100
 * characters, and every other text column may be null.
 */
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.SkyscraperProject: a BIM360/ACC project found through a token.</summary>
    [Table(Name = "dbo.SkyscraperProject")]
    public class SkyscraperProject
    {
        /// <summary>
        /// The database generates Id on insert, so the value is usable in link rows only after
        /// SubmitChanges.
        /// </summary>
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
        public string SkyscraperId { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string HostName { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string HubType { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string HubId { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string HubRegion { get; set; }
    }
}
