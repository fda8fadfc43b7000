using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.TaskSequence: child schedule ChildId runs as step SequenceNo of ParentId.</summary>
    [Table(Name = "dbo.TaskSequence")]
    public class TaskSequence
    {
        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int ParentId { get; set; }

        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int ChildId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SequenceNo { get; set; }
    }
}
