/*
 * Describes one monitored project: its identity, working folders, accepted extensions, known files
 * and settings. It also applies the per-project checks used while scanning. A caller-supplied
 * predicate decides which files pass, a path test decides whether a name lies under the working
 * directory, and an OAuth token test decides whether a given token applies to this project.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace Dalrafen.IProjectMonitor
{
    public class SettingValues
    {
        public string Setting { get; private set; }
        public string Value { get; private set; }
        public string Type { get; private set; }
        public string Category { get; private set; }

        public SettingValues(string s, string v, string t, string c)
        {
            Setting = s;
            Value = v;
            Type = t;
            Category = c;
        }
    }

    public class ProjectData
    {
        private Func<string, bool> _testFileAgainstFilters;

        /// <summary>
        /// This overload leaves ExternalDataSource, AdditionalWorkingFolders and ValidExtensions
        /// null.
        /// </summary>
        public ProjectData(string name, int id, string externalProjectId, string workingDir, DateTime lastScan, Func<string, bool> filterMethod, List<FileDetails> files)
        {
            ProjectId = id;
            ProjectName = name;
            ExternalProjectId = externalProjectId;
            Files = files;
            RevitVersion = "";
            WorkingDirectory = workingDir;
            VersionNumber = 0;
            _testFileAgainstFilters = filterMethod;
            LastScan = lastScan;
        }

        public ProjectData(string name, int id, string externalProjectId, string workingDir, DateTime lastScan, string extDataSource, string revitVersion,
            Func<string, bool> filterMethod, List<FileDetails> files, List<string> additionalFolder, IList<string> validExt)
            : this(name, id, externalProjectId, workingDir, lastScan, filterMethod, files)
        {
            RevitVersion = revitVersion;
            ExternalDataSource = extDataSource;
            VersionNumber = 0;
            _testFileAgainstFilters = filterMethod;
            AdditionalWorkingFolders = additionalFolder;

            // The default "rvt" has no dot. FileExtensionsConverter adds the "." or "*." prefix
            // when it sees none.
            if(validExt != null)
                ValidExtensions = validExt;
            else
                ValidExtensions = new List<string>{"rvt"};
        }

        public int ProjectId { get; private set; }
        public string ProjectName { get; private set; }
        public string WorkingDirectory { get; private set; }
        public string ExternalDataSource { get; private set; }
        public List<string> AdditionalWorkingFolders { get; private set; }
        public DateTime LastScan { get; private set; }
        public IList<string> ValidExtensions { get; private set; }
        public string RevitVersion { get; private set; }
        public int VersionNumber { get; private set; }

        public bool Recurse { get; set; }
        public bool ForceFileVersion { get; set; }
        public int FileFilterHash { get; set; }

        /// <summary>
        /// With no predicate supplied, every file passes.
        /// </summary>
        public bool PassesFilter(string file)
        {
            if (_testFileAgainstFilters == null)
                return true;

            return _testFileAgainstFilters(file);
        }

        public List<FileDetails> Files { get; private set; }

        public string ExternalProjectId { get; set; }

        public IDictionary<string, string> Settings { get; set; }

        public int OAuthTokenId { get; set; }

        public bool IsInTheWorkingDirectory(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            // An empty working directory, or one made only of slashes, accepts every non-empty
            // name.
            if (string.IsNullOrEmpty(WorkingDirectory))
                return true;

            // Strip slashes at start & end of name or working directory
            // Replace any / with \
            string wd = WorkingDirectory.Trim('/', '\\').Replace('/', '\\');
            string n = name.Trim('/', '\\').Replace('/', '\\');

            if (string.IsNullOrEmpty(wd))
                return true;

            if (string.IsNullOrEmpty(n))
                return false;

            // The trailing separator makes the prefix test stop at a folder boundary, so
            // "Projects\AB" is not inside "Projects\A". For example, a working directory of
            // "/Projects/A/" and a name of "projects\a\b.rvt" compare "projects\a\b.rvt\" against
            // "Projects\A\" and match, ignoring case.
            string wdSlash = wd + @"\";
            string nSlash = n + @"\";

            return n.Equals(wd, StringComparison.OrdinalIgnoreCase) ||
                   nSlash.StartsWith(wdSlash, StringComparison.OrdinalIgnoreCase);
        } 

        /// <summary>
        /// The project is restricted only when its own OAuthTokenId is positive. Even then, a
        /// caller passing no token is accepted, and any other token must equal this project's.
        /// </summary>
        public bool PassesOAuthTest(int? oauthTokenId)
        {
            if (OAuthTokenId <= 0)
                return true;
            
            if (!oauthTokenId.HasValue)
                return true;

            if (oauthTokenId == OAuthTokenId)
                return true;

            return false;

        }
    }
}
