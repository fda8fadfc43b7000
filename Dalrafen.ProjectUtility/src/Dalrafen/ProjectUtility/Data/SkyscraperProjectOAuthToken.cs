/*
 * Maps one link row that pairs SkyscraperProjectId with OauthTokenId. Both are NOT NULL ints and
 * no association is declared, so pairs are matched in queries.
 */
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.SkyscraperProjectOAuthToken: which token reaches which BIM360/ACC project.</summary>
    [Table(Name = "dbo.SkyscraperProjectOAuthToken")]
    public class SkyscraperProjectOAuthToken
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SkyscraperProjectId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int OauthTokenId { get; set; }
    }
}
