/*
 * Maps one stored OAuth token row to a LINQ to SQL entity. No association is declared, so related
 * rows are found by matching OauthIdentifierId in queries.
 */
using System;
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.OauthToken: a stored OAuth token of a provider.</summary>
    [Table(Name = "dbo.OauthToken")]
    public class OauthToken
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int OauthIdentifierId { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string Alias { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string AuthToken { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Expires is nullable, and a null value is stored as SQL NULL rather than as a minimum
        /// date.
        /// </summary>
        [Column(DbType = "DateTime")]
        public DateTime? Expires { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string AuthenticatedBy { get; set; }

        /// <summary>
        /// IsPrimary is NOT NULL, so a new row stores false unless it is set.
        /// </summary>
        [Column(DbType = "Bit NOT NULL")]
        public bool IsPrimary { get; set; }
    }
}
