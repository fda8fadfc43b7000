/*
 * Links a project to one task processor by id; the Project association keeps both sides of the
 * in-memory relation in step.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.PreferredTaskProcessor: a task server a project prefers.</summary>
    [Table(Name = "dbo.PreferredTaskProcessor")]
    public class PreferredTaskProcessor
    {
        private int _ProjectId;
        private EntityRef<Project> _Project;

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Writes _ProjectId directly without touching _Project, so setting ProjectId alone leaves
        /// an already loaded Project unchanged.
        /// </summary>
        [Column(Storage = "_ProjectId", DbType = "Int NOT NULL")]
        public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

        /// <summary>
        /// A plain column; this class maps no association for it.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int TaskProcessorId { get; set; }

        [Association(Name = "Project_PreferredTaskProcessor", Storage = "_Project", ThisKey = "ProjectId", OtherKey = "Id", IsForeignKey = true)]
        public Project Project
        {
            get { return _Project.Entity; }
            set
            {
                Project previousValue = _Project.Entity;
                // Also runs when nothing has been loaded or assigned yet, even if the value equals
                // the current entity.
                if (previousValue != value || !_Project.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        _Project.Entity = null;
                        previousValue.PreferredTaskProcessors.Remove(this);
                    }
                    _Project.Entity = value;
                    if (value != null)
                    {
                        value.PreferredTaskProcessors.Add(this);
                        // ProjectId follows the new project: assigning a project whose Id is 7
                        // sets ProjectId to 7, and assigning null sets it to 0.
                        _ProjectId = value.Id;
                    }
                    else _ProjectId = default(int);
                }
            }
        }
    }
}
