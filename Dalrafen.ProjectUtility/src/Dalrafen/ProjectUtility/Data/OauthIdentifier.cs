using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.OauthIdentifier: an OAuth provider (BIM360, ...).</summary>
    [Table(Name = "dbo.OauthIdentifier")]
    public class OauthIdentifier
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }
    }
}
