using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.ProjectTags: a tag on a project.</summary>
    [Table(Name = "dbo.ProjectTags")]
    public class ProjectTag
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProjectId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int TagId { get; set; }
    }
}
