/*
 * Describes the differences found in one scan of a project, as carried to listeners. Added and
 * removed files are lists, modified files map to a bit set of ModifiedType flags, and per-file
 * user history and changed project settings are kept in their own dictionaries. The history
 * classes record one version entry each, with or without the file it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace Dalrafen.IProjectMonitor
{
    public class ProjectChanges
    {
        /// <summary>
        /// Values are powers of two so several changes can be combined. For example, Path | Size is
        /// 68. Each alias at the end has the same value as its base flag, so both names test
        /// identically.
        /// </summary>
        [Flags]
        public enum ModifiedType
        {
            LastModifiedBy = 1,
            LastModifiedDate = 2,
            Path = 4,
            BuildChange = 8,
            LastModifiedVersion = 16,
            RevitVersion = 32,
            Size = 64,
            ProjectSettingChanged = 128,

            // The names the monitors use for the same flags.
            User = LastModifiedBy, ModifiedUser = LastModifiedBy, UserModified = LastModifiedBy,
            Date = LastModifiedDate, ModifiedDate = LastModifiedDate, DateModified = LastModifiedDate,
            File = Path, Renamed = Path,
            Build = BuildChange, RevitBuild = BuildChange,
            Version = LastModifiedVersion
        }

        public bool projectDeleted { get; set; }

        /// <summary>
        /// Any non-null collection counts, even an empty one, so collections are left null when
        /// nothing changed. userModificationHistory and projectDeleted do not affect this result.
        /// </summary>
        public bool HasChanges
        {
            get { return !(addedFiles == null && modifiedFiles == null && removedFiles == null) || projectSettingChanged != null; }
        }

        public IList<FileDetails> addedFiles = null;
        public IList<FileDetails> removedFiles = null;
        /// <summary>
        /// FileDetails does not override Equals or GetHashCode, so lookups in both dictionaries
        /// match only the same object instance.
        /// </summary>
        public IDictionary<FileDetails, ModifiedType> modifiedFiles = null;
        public IDictionary<FileDetails, IList<ModelHistory>> userModificationHistory = null;
        public IDictionary<string, string> projectSettingChanged = null;

        public ProjectChanges()
        {
            
        }
    }


    public class ModelFileHistory
    {
        public string Comment { get; private set; }
        public string User { get; private set; }
        public string FullUserName { get; set; }
        public string VersionNumber { get; private set; }
        public DateTime Date { get; private set; }

        public string File { get; set; }

        public ModelFileHistory(string file, string user, string fullUserName, DateTime date, string comment, string version)
        {
            User = user;
            Date = date;
            VersionNumber = version;
            Comment = comment;
            FullUserName = fullUserName;
            File = file;
        }
    }

    public class ModelHistory
    {
        public string Comment { get; private set; }
        public string User { get; private set; }
        public string FullUserName { get; set; }
        public string VersionNumber { get; private set; }
        public DateTime Date { get; private set; }

        /// <summary>
        /// FullUserName starts as "Unknown" until a caller sets it, unlike ModelFileHistory, which
        /// takes it in its constructor.
        /// </summary>
        public ModelHistory(string user, DateTime date, string comment, string version)
        {
            User = user;
            Date = date;
            VersionNumber = version;
            Comment = comment;
            FullUserName = "Unknown";
        }
    }
}
