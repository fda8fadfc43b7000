/*
 * Links a project to an office whose task processors it prefers, or to no office when OfficeId is
 * null. Each of the two associations, Project and Office, keeps both sides in step: the old
 * parent's PreferredTaskProcessorOffices loses this row, the new parent's gains it, and the
 * matching key follows the new parent's Id.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
    /// <summary>Maps a row of dbo.PreferredTaskProcessorOffice: an office whose task servers a project prefers (OfficeId null: any).</summary>
    [Table(Name = "dbo.PreferredTaskProcessorOffice")]
    public class PreferredTaskProcessorOffice
    {
        private int _ProjectId;
        /// <summary>
        /// Nullable to match the Int column, which has no NOT NULL.
        /// </summary>
        private int? _OfficeId;
        private EntityRef<Project> _Project;
        private EntityRef<Office> _Office;

        [Column(AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Storage = "_ProjectId", DbType = "Int NOT NULL")]
        public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

        /// <summary>
        /// Writes _OfficeId directly, so a loaded Office entity is not changed by setting OfficeId
        /// alone.
        /// </summary>
        [Column(Storage = "_OfficeId", DbType = "Int")]
        public int? OfficeId { get { return _OfficeId; } set { _OfficeId = value; } }

        [Association(Name = "Project_PreferredTaskProcessorOffice", Storage = "_Project", ThisKey = "ProjectId", OtherKey = "Id", IsForeignKey = true)]
        public Project Project
        {
            get { return _Project.Entity; }
            set
            {
                Project previousValue = _Project.Entity;
                if (previousValue != value || !_Project.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        _Project.Entity = null;
                        previousValue.PreferredTaskProcessorOffices.Remove(this);
                    }
                    _Project.Entity = value;
                    if (value != null)
                    {
                        value.PreferredTaskProcessorOffices.Add(this);
                        // A null project resets ProjectId to 0, whereas a null office resets
                        // OfficeId to null.
                        _ProjectId = value.Id;
                    }
                    else _ProjectId = default(int);
                }
            }
        }

        [Association(Name = "Office_PreferredTaskProcessorOffice", Storage = "_Office", ThisKey = "OfficeId", OtherKey = "Id", IsForeignKey = true)]
        public Office Office
        {
            get { return _Office.Entity; }
            set
            {
                Office previousValue = _Office.Entity;
                // The same rule as for Project: it also runs when no office has been loaded or
                // assigned yet.
                if (previousValue != value || !_Office.HasLoadedOrAssignedValue)
                {
                    if (previousValue != null)
                    {
                        _Office.Entity = null;
                        previousValue.PreferredTaskProcessorOffices.Remove(this);
                    }
                    _Office.Entity = value;
                    if (value != null)
                    {
                        value.PreferredTaskProcessorOffices.Add(this);
                        // For example, an office whose Id is 3 sets OfficeId to 3; clearing Office
                        // sets OfficeId back to null.
                        _OfficeId = value.Id;
                    }
                    else _OfficeId = null;
                }
            }
        }
    }
}
