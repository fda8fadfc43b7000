using System.IO;

namespace Dalrafen.ProjectUtility.Objects
{
    /// <summary>
    /// One candidate file for backup. New instances are included by default and carry Size -1,
    /// meaning not measured.
    /// </summary>
    internal class File
    {
        /// <summary>
        /// Specify whether to include/exclude this file in the backup
        /// </summary>
        internal bool Include { get; set; }

        /// <summary>
        /// A short file name like foo.txt
        /// </summary>
        internal string Name { get; set; }

        /// <summary>
        /// Full file path name like z:\backups\foo.txt
        /// </summary>
        internal string FullName { get; set; }

        /// <summary>
        /// Size of file on disk. This doesn't appear to be populated...
        /// </summary>
        internal long Size { get; set; }

        /// <summary>
        /// Creates a new file with defaults
        /// </summary>
        public File()
        {
            //Default to true
            this.Include = true;

            //Default to size of -1 - we don't bother estimating this here
            this.Size = -1;
        }

        public override string ToString()
        {
            // FullName z:\backups\foo.txt with Include true gives "z:\backups\foo.txt(INCLUDE)",
            // with no space before the marker. A null FullName leaves only the marker.
            return $"{this.FullName}{(this.Include ? "(INCLUDE)" : "(NO)")}";
        }
    }

}
