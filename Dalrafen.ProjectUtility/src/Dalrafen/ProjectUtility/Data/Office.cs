using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.Office: an office projects belong to.</summary>
    [Table(Name = "dbo.Office")]
    public class Office
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }
    }
}
