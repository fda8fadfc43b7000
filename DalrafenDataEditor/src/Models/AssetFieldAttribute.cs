using System.Data.Linq.Mapping;

namespace DalrafenDataEditor.Models
{
    /// <summary>
    /// Maps a row of dbo.AssetFieldAttribute: how one field of a project's additional table shows
    /// in the editor (caption, band, tooltip, editable, editor kind; Additional holds a combo's
    /// comma list or lookup query).
    /// </summary>
    [Table(Name = "dbo.AssetFieldAttribute")]
    public class AssetFieldAttribute
    {
        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProjectId { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string TableName { get; set; }

        [Column(DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string FieldName { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string GroupName { get; set; }

        [Column(DbType = "NVarChar(250)")]
        public string DisplayName { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Tooltip { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsEditable { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string DataType { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Additional { get; set; }
    }
}
