/*
 * Holds one folder node of a model tree: its name, path, lock state, child folders and files. Both
 * constructors start with empty child lists and OrderFilesBy set to "Name", and the two getters
 * return new sorted copies, leaving RevitFiles in its insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A folder of a project's model tree with its sub-folders and files. OrderFilesBy is "Name"
    /// or "RelativePath" and picks how the file list is sorted.
    /// </summary>
    public class RevitFolder
    {
        public RevitFolder(string name = null)
        {
            Name = name;
            OrderFilesBy = "Name";
            RevitFolders = new List<RevitFolder>();
            RevitFiles = new List<RevitFile>();
        }

        public RevitFolder(string name, string path, LockStatusType lockStatus, bool hasContents)
            : this(name)
        {
            Path = path;
            LockStatus = lockStatus;
            HasContents = hasContents;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public LockStatusType? LockStatus { get; set; }

        public bool HasContents { get; set; }

        public string OrderFilesBy { get; set; }

        public List<RevitFolder> RevitFolders { get; set; }

        public List<RevitFile> RevitFiles { get; set; }

        /// <summary>
        /// Sorts ordinally, ignoring case, so "b.rvt" and "B.rvt" tie and keep their insertion
        /// order because OrderBy is stable, and "A10" sorts before "A9" because '1' precedes '9'.
        /// </summary>
        public List<RevitFile> GetRevitFilesByName()
        {
            return RevitFiles.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public List<RevitFile> GetRevitFilesByRelativePath()
        {
            return RevitFiles.OrderBy(f => f.RelativePath, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
