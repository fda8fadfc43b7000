using System.Collections.Generic;
using System.Linq;

namespace Dalrafen.ProjectUtility.Objects
{
    /// <summary>
    /// A folder of a source being browsed for projects (a disk folder, a Revit Server folder or a
    /// BIM360 hub/project): its sub folders, its model files, whether it or a sub folder holds
    /// models, and the existing project it already is, if any.
    /// </summary>
    internal class Folder
    {
        internal enum ContentsEnum { Unknown, NoModels, ContainsModels, ChildContainsModels }

        internal string Name { get; set; }

        internal string FullName { get; set; }

        /// <summary>The source's own id of the folder (a path, a hub or project id).</summary>
        internal object InternalId { get; set; }

        /// <summary>The id of the external project the folder is (BIM360 project id).</summary>
        internal string ExternalIdentifier { get; set; }

        internal string HostName { get; set; }

        internal Folder Parent { get; set; }

        internal List<Folder> Children { get; } = new List<Folder>();

        internal List<File> Files { get; } = new List<File>();

        internal ContentsEnum Contents { get; set; }

        /// <summary>The existing project whose working folder this is; null when none.</summary>
        internal DalrafenProject Project { get; set; }

        /// <summary>The name a project made from this folder gets.</summary>
        internal string GetProjectName()
        {
            return Name;
        }

        /// <summary>The files of this folder and of all its sub folders.</summary>
        internal IList<File> GetAllFiles()
        {
            return Files.Concat(Children.SelectMany(c => c.GetAllFiles())).ToList();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
