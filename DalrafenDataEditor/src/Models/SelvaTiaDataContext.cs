using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DalrafenDataEditor.Models
{
    /// <summary>
    /// LINQ to SQL context over the SelvaTia database: projects, system settings, the field
    /// attributes of additional tables and the Revit Server models of projects.
    /// </summary>
    [Database(Name = "SelvaTia")]
    public class SelvaTiaDataContext : DataContext
    {
        private static MappingSource mappingSource = new AttributeMappingSource();

        public SelvaTiaDataContext(string connection) : base(connection, mappingSource)
        {
        }

        public Table<Project> Projects { get { return GetTable<Project>(); } }
        public Table<SystemSetting> SystemSettings { get { return GetTable<SystemSetting>(); } }
        public Table<AssetFieldAttribute> AssetFieldAttributes { get { return GetTable<AssetFieldAttribute>(); } }
        public Table<RevitServerModel> RevitServerModels { get { return GetTable<RevitServerModel>(); } }
    }
}
