/*
 * Keeps a small JSON record of scan state in one file of machine-wide, assembly-scoped isolated
 * storage. The record holds the last full-scan time, whether the initial new-project scan
 * happened, and the list of projects already created. Each Set method does a read-modify-write: it
 * loads the existing record if the file exists, changes one field, then rewrites the whole file.
 * Each Get method reads the file and returns one field. A missing file or an error gives a fixed
 * fallback instead of an exception. Set methods report failure by returning false after logging a
 * warning.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using log4net;
using Newtonsoft.Json;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Serialized as-is with Json.NET, so the property names are the JSON keys; renaming one makes
    /// records already on disk load that field as its default.
    /// </summary>
    class ProjectScanStorage
    {
        public DateTime BIMDateLastFullScan { get; set; }
        public bool ScanForNewProjectsOccurred { get; set; }
        public System.Collections.Generic.IList<string> NewProjectsCreated { get; set; }
    }

    class MonitoringSessionIsolatedStorage
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every method reads and writes this single file, so all three fields live in one record.
        /// </summary>
        private const string _scanIsoStoreFile = "dalrafenProjectScan.txt";

        #region public methods

        public MonitoringSessionIsolatedStorage()
        {
        }

        /// <summary>
        /// Logs the store's root folder and file names through the class logger. It is called on
        /// each GetBIM360LastDateFullScan that finds the file.
        /// </summary>
        void OutputLocation()
        {
#pragma warning disable 618
            // Assembly | Machine scope gives one store per assembly shared by every user of the
            // machine, so services under different accounts see the same record.
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
            {
                _log.Info("Isolated Storage Location = ");
                try
                {
                    // Reads a non-public field by reflection; if the field is not present,
                    // GetField returns null, the call throws, and the empty catch swallows it, so
                    // only the header line is logged.
                    string rootDir = isf.GetType().GetField("m_RootDir", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(isf).ToString();
                    _log.Info(" => RootDir : " + rootDir);
                }
                catch
                {
                    // ignored
                }

                try
                {
                    string files = string.Join(",", isf.GetFileNames());
                    _log.Info(" => FileNames : " + files);
                }
                catch
                {
                    // ignored
                }
#pragma warning restore 618
            }
        }

        /// <summary>
        /// Same logging as the private overload but sent to the caller's delegate; logF must not be
        /// null.
        /// </summary>
        public void OutputLocation(Action<string> logF)
        {
#pragma warning disable 618
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
            {
                logF.Invoke("Isolated Storage Location = ");
                try
                {
                    string rootDir = isf.GetType().GetField("m_RootDir", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(isf).ToString();
                    logF.Invoke(" => RootDir : " + rootDir);
                }
                catch
                {
                    // ignored
                }

                try
                {
                    string files = string.Join(",", isf.GetFileNames());
                    logF.Invoke(" => FileNames : " + files);
                }
                catch
                {
                    // ignored
                }
#pragma warning restore 618
            }
        }

        /// <summary>
        /// Stamps the current UTC time as the last full scan, keeping the other two fields when a
        /// record exists. Without a file, the new record has ScanForNewProjectsOccurred false and
        /// no project list.
        /// </summary>
        public bool SetBIM360LastDateFullScan()
        {
            _log.Debug("Isolated Storage SetBIM360LastDateFullScan");
            try
            {
                var json = new ProjectScanStorage { BIMDateLastFullScan = DateTime.UtcNow };
#pragma warning disable 618
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    //Check if existing file
                    if (isf.FileExists(_scanIsoStoreFile))
                    {
                        //Get the last date and save 
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isf))
                        {
                            // The read stream is disposed before the FileMode.Create stream opens
                            // the same file below, so the two never hold the file at once.
                            using (StreamReader sr = new StreamReader(isfs))
                            {
                                string lastDate = sr.ReadToEnd();
                                // The whole stored record replaces the fresh object, and then only
                                // the date is overwritten. If the file's content deserializes to
                                // null, the next line throws and the method returns false.
                                json = JsonConvert.DeserializeObject<ProjectScanStorage>(lastDate);
                                json.BIMDateLastFullScan = DateTime.UtcNow;
                            }
                        }
                    }

                    //Save the new date
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Create, isf))
                    {
                        // FileMode.Create truncates the file, so the serialized record replaces
                        // the old content entirely; disposing the writer flushes it before the
                        // stream closes.
                        using (StreamWriter sw = new StreamWriter(isfs))
                        {
                            sw.WriteLine(JsonConvert.SerializeObject(json));
                        }
                    }
#pragma warning restore 618
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to save date of last full scan in isolated storage. " + ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks the initial new-project scan as done. Without a file, the record is written with
        /// BIMDateLastFullScan DateTime.MinValue.
        /// </summary>
        public bool SetBIM360InitalNewProjectScanOccurred()
        {
            _log.Debug("Isolated Storage SetBIM360InitalNewProjectScanOccurred");
            try
            {
                // Because MinValue is stored rather than left absent, GetBIM360LastDateFullScan
                // afterwards returns DateTime.MinValue instead of null.
                var json = new ProjectScanStorage { BIMDateLastFullScan = DateTime.MinValue, ScanForNewProjectsOccurred = true };
#pragma warning disable 618
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    //Check if existing file
                    if (isf.FileExists(_scanIsoStoreFile))
                    {
                        //Get the last date and save 
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isf))
                        {
                            using (StreamReader sr = new StreamReader(isfs))
                            {
                                string lastDate = sr.ReadToEnd();
                                json = JsonConvert.DeserializeObject<ProjectScanStorage>(lastDate);
                                json.ScanForNewProjectsOccurred = true;
                            }
                        }
                    }

                    //Save the new date
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Create, isf))
                    {
                        using (StreamWriter sw = new StreamWriter(isfs))
                        {
                            sw.WriteLine(JsonConvert.SerializeObject(json));
                        }
                    }
#pragma warning restore 618
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to save new projects scan occurred in isolated storage. " + ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the stored project list with projectsCreated. Without a file, the new record
        /// also sets ScanForNewProjectsOccurred true. With a file, the stored flag is kept as it
        /// was.
        /// </summary>
        internal bool SetBIM360NewProjectsCreated(System.Collections.Generic.IList<string> projectsCreated)
        {
            _log.Debug("Isolated Storage SetBIM360NewProjectsCreated");
            try
            {
                var json = new ProjectScanStorage { BIMDateLastFullScan = DateTime.MinValue, ScanForNewProjectsOccurred = true, NewProjectsCreated = projectsCreated };
#pragma warning disable 618
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    //Check if existing file
                    if (isf.FileExists(_scanIsoStoreFile))
                    {
                        //Get the last date and save 
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isf))
                        {
                            using (StreamReader sr = new StreamReader(isfs))
                            {
                                string lastDate = sr.ReadToEnd();
                                json = JsonConvert.DeserializeObject<ProjectScanStorage>(lastDate);
                                // The whole list is replaced, not merged; passing an empty list
                                // clears it.
                                json.NewProjectsCreated = projectsCreated;
                            }
                        }
                    }

                    //Save the new date
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Create, isf))
                    {
                        using (StreamWriter sw = new StreamWriter(isfs))
                        {
                            sw.WriteLine(JsonConvert.SerializeObject(json));
                            // Logs the full serialized record at Info level, including every
                            // project name in the list.
                            _log.Info("Isolated storage saved: " + JsonConvert.SerializeObject(json));
                        }
                    }
#pragma warning restore 618
                }

            }
            catch (Exception ex)
            {
                _log.Warn("Unable to save new projects already created in isolated storage. " + ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fallbacks differ by case: a missing file gives false, but any exception, such as
        /// unreadable JSON, gives true.
        /// </summary>
        internal bool GetBIM360InitalNewProjectScanOccurred()
        {
            try
            {
#pragma warning disable 618
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    //Check if existing file
                    if (!isf.FileExists("dalrafenProjectScan.txt"))
                    {
                        // The literal matches the value of _scanIsoStoreFile.
                        return false;
                    }
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isf))
                    {
                        using (StreamReader sr = new StreamReader(isfs))
                        {
                            string lastDate = sr.ReadToEnd();
                            ProjectScanStorage json = JsonConvert.DeserializeObject<ProjectScanStorage>(lastDate);
#pragma warning restore 618
                            return json.ScanForNewProjectsOccurred;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to find new scan for projects occurred in isolated storage. " + ex);
                // Logs a warning and returns true.
                return true;
            }
        }

        /// <summary>
        /// Returns an empty list when the file is missing or reading fails.
        /// </summary>
        internal System.Collections.Generic.IList<string> GetBIM360NewProjectsCreated()
        {
            try
            {
#pragma warning disable 618
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    //Check if existing file
                    if (!isf.FileExists("dalrafenProjectScan.txt"))
                    {
                        return new System.Collections.Generic.List<string>();
                    }
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isf))
                    {
                        using (StreamReader sr = new StreamReader(isfs))
                        {
                            string lastDate = sr.ReadToEnd();
                            ProjectScanStorage json = JsonConvert.DeserializeObject<ProjectScanStorage>(lastDate);
#pragma warning restore 618
                            // May be null when the stored record has no project list, for example
                            // after only SetBIM360LastDateFullScan has ever run.
                            return json.NewProjectsCreated;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to find new projects already created in isolated storage. " + ex);
                return new System.Collections.Generic.List<string>();
            }
        }

        /// <summary>
        /// Null means no file or a read error; a stored DateTime.MinValue comes back as that value,
        /// not null.
        /// </summary>
        internal DateTime? GetBIM360LastDateFullScan()
        {
            try
            {
#pragma warning disable 618
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null))
                {
                    //Check if existing file
                    if (!isf.FileExists(_scanIsoStoreFile))
                    {
                        return null;
                    }

                    // Logs the store location and file names on every successful lookup, before
                    // the record is read.
                    OutputLocation();

                    //Get the last date
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_scanIsoStoreFile, FileMode.Open, isf))
                    {
                        using (StreamReader sr = new StreamReader(isfs))
                        {
                            var json = JsonConvert.DeserializeObject<ProjectScanStorage>(sr.ReadToEnd());
                            return json.BIMDateLastFullScan;
                        }
                    }
#pragma warning restore 618
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to find last date of full scan in isolated storage. " + ex);
                return null;
            }
        }

        #endregion

    }
}
