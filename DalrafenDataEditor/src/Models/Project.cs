using System.Data.Linq.Mapping;

namespace DalrafenDataEditor.Models
{
    /// <summary>Maps a row of dbo.Project: a project and the name of its own database.</summary>
    [Table(Name = "dbo.Project")]
    public class Project
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string ProjectDatabase { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
