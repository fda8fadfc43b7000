/*
 * Holds folder descriptions: ForgeFolder carries an id, name, type and optional naming-standard
 * ids, and ForgeTopFolder adds hub, region and the path above the folder.
 * ForgeTopFolder.FullFolderPathWithName joins that path and the name with a backslash, giving the
 * string that project path checks compare against.
 */
namespace Dalrafen.SkyScraperApiProxy
{
    public class ForgeFolder
    {
        /// <summary>
        /// Leaves NamingStandardIds null; the four-argument overload below sets it.
        /// </summary>
        public ForgeFolder(string id, string n, string type)
        {
            Id = id;
            Name = n;
            Type = type;
        }

        public ForgeFolder(string id, string n, string type, string[] namingStandardIds)
        {
            Id = id;
            Name = n;
            Type = type;
            NamingStandardIds = namingStandardIds;
        }

        /// <summary>
        /// A null or empty type is replaced by the default project type string before construction.
        /// </summary>
        internal static ForgeFolder createBIM360Folder(string id, string folderName, string type, string[] namingStandardIds, bool hidden = false)
        {
            if (string.IsNullOrEmpty(type))
            {
                type = "projects:autodesk.core:Project";
            }       

            return new ForgeFolder(id, folderName, type, namingStandardIds);
        }

        public string Name { get; internal set; }

        public string Type { get; }

        public string Id { get; internal set; }

        public string RelativePath { get; internal set; }

        public string ProjectType { get; internal set; }
        
        internal bool Hidden { get; set; }
        
        public string[] NamingStandardIds { get; set; }
    }

    public class ForgeTopFolder : ForgeFolder
    {
        public ForgeTopFolder(string id, string n, string hubId, string hubName, string region, string type, string projectType, string fullFolderPath) 
            : base(id, n, type)
        {
            HubId = hubId;
            HubName = hubName;
            Region = region;
            ProjectType = projectType;
            FullfolderPath = fullFolderPath;
        }

        public string HubId { get; }

        public string HubName { get; }

        public string Region { get; }

        public string FullfolderPath { get; }

        /// <summary>
        /// Joins with a backslash, so an empty FullfolderPath with the name "Plans" gives "\Plans".
        /// </summary>
        public string FullFolderPathWithName => FullfolderPath + "\\" + Name;

        internal static ForgeTopFolder createTopFolder(string id, string hubId, string hubName, string region, string name, string type, string projectType, string fullFolderPath)
        {
            return new ForgeTopFolder(id, name, hubId, hubName, region, type, projectType, fullFolderPath);
        }
    }
}
