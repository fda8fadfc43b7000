/*
 * Stores a small ProjectScanStorage record as JSON in one isolated-storage file scoped to the
 * machine and assembly, and exposes setters and getters for its flags, project list and last
 * full-scan date. Every setter reads the current record, changes one field and rewrites the whole
 * file, so the other fields survive. Read and write failures are logged as minor errors: readers
 * fall back to defaults, and writers return false. The constructor logs the storage root and file
 * names through OutputLocation.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Holds a project with two dates and a count, exactly as passed to the constructor; the
    /// setters are private.
    /// </summary>
    class DormantProjectInfo
    {
        public Project p { get; private set; }
        public DateTime lastModified { get; private set; }
        public DateTime recently { get; private set; }
        public int count { get; private set; }
        public DormantProjectInfo(Project p, DateTime lastModified, DateTime recently, int count)
        {
            this.p = p;
            this.lastModified = lastModified;
            this.recently = recently;
            this.count = count;

        }
    }

    internal class ProjectScanStorage
    {
        public bool ScanForNewProjectsOccurred { get; set; }
        /// <summary>
        /// DateTime.MinValue marks a record in which no full scan has been written.
        /// </summary>
        public DateTime BIMDateLastFullScan { get; set; } = DateTime.MinValue;
        public IList<String> NewProjectsCreated { get; set; } = new List<String>();
        public bool PopulateFullPaths { get; set; }
    }

    internal class MonitoringSessionIsolatedStorage
    {
        /// <summary>
        /// Every read and write uses this one file name, so all setters share a single record.
        /// </summary>
        const string _scanIsoStoreFile = "dalrafenProjectScan.txt";
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MonitoringSessionIsolatedStorage()
        {
            OutputLocation();
        }

        void OutputLocation()
        {
            // Machine plus assembly scope means every user on this machine running this assembly
            // shares the same store.
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
            {
                _log.Info("Isolated Storage Location = ");

                try
                {
                    // Reads the store's private root-directory field by reflection. If that field
                    // is absent, the exception is swallowed and only the heading is logged.
                    string name = isoStore.GetType().GetField("m_RootDir", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(isoStore).ToString();
                    _log.Info(" => RootDir : " + name);
                }
                catch { } // eat it

                try
                {
                    string names = string.Join(",", isoStore.GetFileNames());
                    _log.Info(" => FileNames : " + names);
                }
                catch { } // eat it

            }
        }

        /// <summary>
        /// Same steps as the private overload, but each line goes to the given delegate instead of
        /// the class logger.
        /// </summary>
        public void OutputLocation(Action<string> logF)
        {
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
            {
                logF("Isolated Storage Location = ");

                try
                {
                    string name = isoStore.GetType().GetField("m_RootDir", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(isoStore).ToString();
                    logF(" => RootDir : " + name);
                }
                catch { } // eat it

                try
                {
                    string names = string.Join(",", isoStore.GetFileNames());
                    logF(" => FileNames : " + names);
                }
                catch { } // eat it

            }
        }

        public Boolean SetBIM360LastDateFullScan()
        {
            _log.Debug("Isolated Storage SetBIM360LastDateFullScan");
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            if (projectScanStorage == null)
            {
                projectScanStorage = new ProjectScanStorage();
            }
            // Stored in UTC; GetBIM360LastDateFullScan returns it unchanged.
            projectScanStorage.BIMDateLastFullScan = DateTime.UtcNow;
            return writeIsolatedStorage(projectScanStorage);
        }

        public bool SetBIM360InitalNewProjectScanOccurred()
        {
            _log.Debug("Isolated Storage SetBIM360InitalNewProjectScanOccurred");
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            if (projectScanStorage == null)
            {
                projectScanStorage = new ProjectScanStorage();
            }
            projectScanStorage.ScanForNewProjectsOccurred = true;
            return writeIsolatedStorage(projectScanStorage);
        }

        public bool SetPopulatedFullPathsOccurred()
        {
            _log.Debug("Isolated Storage SetPopulatedFullPathsOccurred");
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            if (projectScanStorage == null)
            {
                projectScanStorage = new ProjectScanStorage();
            }
            projectScanStorage.PopulateFullPaths = true;
            return writeIsolatedStorage(projectScanStorage);
        }

        internal bool SetBIM360NewProjectsCreated(IList<string> projectsCreated)
        {
            _log.Debug("Isolated Storage SetBIM360NewProjectsCreated");
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            if (projectScanStorage == null)
            {
                projectScanStorage = new ProjectScanStorage();
            }
            // Replaces the stored list rather than appending to it.
            projectScanStorage.NewProjectsCreated = projectsCreated;
            return writeIsolatedStorage(projectScanStorage);
        }

        internal bool GetBIM360InitalNewProjectScanOccurred()
        {
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            // With no record (file absent or unreadable) this reports true, whereas
            // GetPopulatedFullPaths reports false in the same case.
            return projectScanStorage == null || projectScanStorage.ScanForNewProjectsOccurred;
        }

        internal IList<string> GetBIM360NewProjectsCreated()
        {
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            // Both a missing record and a null list give a new empty list.
            return projectScanStorage?.NewProjectsCreated ?? new List<string>();
        }

        internal bool GetPopulatedFullPaths()
        {
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            return projectScanStorage != null && projectScanStorage.PopulateFullPaths;
        }

        internal DateTime? GetBIM360LastDateFullScan()
        {
            ProjectScanStorage projectScanStorage = getFromIsolatedStorage();
            // With no record, the result is one day before now in UTC. For a record that never
            // stored a scan, the result is DateTime.MinValue, because ?? only replaces a missing
            // record.
            return projectScanStorage?.BIMDateLastFullScan ?? DateTime.UtcNow.Subtract(TimeSpan.FromDays(1));
        }

        private Boolean writeIsolatedStorage(ProjectScanStorage projectScanStorage)
        {
            JsonSerializer serializer = new JsonSerializer();

            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    // FileMode.Create truncates any existing file, so each write replaces the
                    // whole record.
                    using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Create, isoStore))
                    {
                        using (StreamWriter writer = new StreamWriter(isoStream))
                        {
                            serializer.Serialize(writer, projectScanStorage);
                            _log.Info("Isolated storage saved: " + JsonConvert.SerializeObject(projectScanStorage));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Info(string.Format("Minor Cache Error: Unable to save isolated storage: {0}. Details: {1} - {2}", _scanIsoStoreFile, ex.GetType(), ex.Message));
                return false;
            }
            return true;
        }

        private static ProjectScanStorage getFromIsolatedStorage()
        {
            JsonSerializer jsonSerializer = new JsonSerializer();

            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    // No file means no record; the getters turn null into their defaults.
                    if (!isoStore.FileExists(_scanIsoStoreFile)) return null;

                    using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isoStore))
                    {
                        using (StreamReader reader = new StreamReader(isoStream))
                        {
                            using (JsonReader jsonReader = new JsonTextReader(reader))
                            {
                                ProjectScanStorage projectScanStorage = new ProjectScanStorage();
                                // An empty file skips this loop and returns a fresh default record
                                // instead of null.
                                while (!reader.EndOfStream)
                                {
                                    projectScanStorage = jsonSerializer.Deserialize<ProjectScanStorage>(jsonReader);
                                }
                                return projectScanStorage;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON and I/O errors both end here and are treated the same as a
                // missing file.
                _log.Info(string.Format("Minor Cache Error: Unable to read isolated storage: {0}. Details: {1} - {2}", _scanIsoStoreFile, ex.GetType(), ex.Message));
                return null;
            }
        }
    }
}
