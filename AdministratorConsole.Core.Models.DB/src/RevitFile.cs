using System;
using System.Collections.Generic;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A model file of a project as the console lists it: its name, its external path (for
    /// example "RSN://server/folder/model.rvt"), its path relative to the project, its lock state
    /// and, once looked up, its history.
    /// </summary>
    public class RevitFile
    {
        public RevitFile(string name, string externalPath, string relativePath)
            : this(name, externalPath, relativePath, null)
        {
        }

        public RevitFile(string name, string externalPath, string relativePath, LockStatusType? lockStatus)
        {
            Name = name;
            ExternalPath = externalPath;
            RelativePath = relativePath;
            FilePath = relativePath;
            LockStatus = lockStatus;
            FileVersions = new List<RevitFileVersion>();
            FileLocks = new List<RevitFileLock>();
        }

        public string Name { get; set; }

        public string ExternalPath { get; set; }

        public string RelativePath { get; set; }

        public string FilePath { get; set; }

        public string FolderPath { get; set; }

        public LockStatusType? LockStatus { get; set; }

        public bool IsCloudFile { get; set; }

        public bool ShowRelativePathAsName { get; set; }

        /// <summary>
        /// FileFound is set once the server has answered for the file, HistoryFound once it has
        /// returned at least one version for it.
        /// </summary>
        public bool FileFound { get; set; }

        public bool HistoryFound { get; set; }

        public DateTime? LastUpdated { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? DateCreated { get; set; }

        public string CreatedBy { get; set; }

        public long ModelSize { get; set; }

        public long SupportFiles { get; set; }

        public string Comment { get; set; }

        public List<RevitFileVersion> FileVersions { get; set; }

        public List<RevitFileLock> FileLocks { get; set; }
    }

    /// <summary>
    /// One saved version of a model file.
    /// </summary>
    public class RevitFileVersion
    {
        public int Version { get; set; }

        public string Username { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateCreatedLocal
        {
            get
            {
                return DateCreated.ToLocalTime();
            }
        }

        public long ModelSize { get; set; }

        public string ModelSizeFormatted { get; set; }

        public long SupportFiles { get; set; }

        public string SupportFilesFormatted { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// A lock a user holds, or is taking, on a model file.
    /// </summary>
    public class RevitFileLock
    {
        public string Id { get; set; }

        public string Username { get; set; }

        public string ModelPath { get; set; }

        public string Type { get; set; }

        public string Access { get; set; }

        public DateTime Created { get; set; }
    }
}
