using System.Data.Linq.Mapping;

namespace DalrafenDataEditor.Models
{
    /// <summary>Maps a row of dbo.RevitServerModels: a model file found for a project.</summary>
    [Table(Name = "dbo.RevitServerModels")]
    public class RevitServerModel
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(1024) NOT NULL", CanBeNull = false)]
        public string Path { get; set; }

        [Column(DbType = "Int")]
        public int? ProjectId { get; set; }
    }
}
