/*
 * Maps one tag row: a NOT NULL Value of up to 250 characters under the category id in
 * TagCategoryId, with an Id the database generates.
 */
using System.Data.Linq.Mapping;

namespace Dalrafen.ProjectUtility.Data
{
    /// <summary>Maps a row of dbo.Tag: a tag projects can carry.</summary>
    [Table(Name = "dbo.Tag")]
    public class Tag
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int TagCategoryId { get; set; }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string Value { get; set; }
    }
}
