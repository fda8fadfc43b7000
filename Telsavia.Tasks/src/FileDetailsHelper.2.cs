/*
 * Turns raw file paths into RevitFile entries and gathers per-file details for them. GetFileList
 * drops four-digit backup copies and anything the project filter rejects, matching against a
 * slash-separated path built by MakeRelativePathForFilter. getFileDetails then records size and
 * range-checked modification time, and for .rvt files it reads the model's basic file info and the
 * last saving user. That user comes from the model's SLOG file when one exists and can be read,
 * falling back to the basic file info username. Parsed SLOG files are cached per model path across
 * calls and evicted once unread for over three hours.
 */
using Dalrafen.IProjectMonitor;
using Dalrafen.ModelStorage;
using Telsavia.Tasks.Worksharing;
using log4net;
using Newtonsoft.Json.Linq;
using RVTReader.RVT;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Task = System.Threading.Tasks.Task;

namespace Telsavia.Tasks
{
    internal class FileDetailsHelper
    {
        /// <summary>
        /// Matches a dot, exactly four digits and .rvt in any letter case, e.g. "Tower.0012.rvt";
        /// "Tower.rvt" and "Tower.12.rvt" don't match.
        /// </summary>
        public static Regex _BackupFiles = new Regex(@".+\.[0-9]{4}\.rvt", RegexOptions.IgnoreCase);
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keyed by the model's full path rather than the SLOG path, shared by every call on this
        /// instance, and accessed under a lock on the dictionary itself.
        /// </summary>
        private Dictionary<string, SLogFile> _slogFiles;

        internal FileDetailsHelper()
        {
            this._slogFiles = new Dictionary<string, SLogFile>();
        }

        /// <summary>
        /// Converts a string and file names into List of RevitFile.
        /// </summary>
        /// <param name="projData"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        internal IList<RevitFile> GetFileList(ProjectData projData, string[] files)
        {
            // Null is passed through rather than turned into an empty list, so callers can tell a
            // failed check apart from a folder with no files.
            if (files == null)
            {
                // This indicates there was an issue checking, likely a RunTimeBinderException
                // due to the assembly not found on the server.  This is a transient issue
                // for the most part...
                return null;
            }

            List<RevitFile> list = new List<RevitFile>();
            if (files?.Length == 0)
            {
                // Treat this as successful.
                return list;
            }

            foreach (var file in files)
            {
                // Special case, ignore backup files: .NNNN.rvt (4-digit number) files.
                if (_BackupFiles.IsMatch(file))
                {
                    continue;
                }

                var revitFile = new RevitFile
                {
                    FullPath = file,
                    RelativePath = FileDetails.extractRelativePath(projData.WorkingDirectory, @file),
                    Project = projData.ProjectName,
                    Include = true
                };

                // The RevitFile is built first and dropped if the filter rejects it; the filter
                // sees the leading-slash form, not RelativePath.
                if (projData.PassesFilter(MakeRelativePathForFilter(projData.WorkingDirectory, @file)))
                {
                    list.Add(revitFile);
                }
            }
            return list;
        }

        /// <summary>
        /// Uses the RVT Reader library to read the Basic File Information stored in the Revit Model file.
        /// </summary>
        /// <param name="rvtFile"></param>
        /// <returns></returns>
        internal BasicFileInfo getBasicFileInfoRVT(string rvtFile)
        {
            // Any failure is logged as a warning and turned into null, which getUserName and
            // getFileDetails treat as no basic info.
            try
            {
                ModelBasicFileInfoStream bfi = new ModelBasicFileInfoStream(DataFormatVersion.HaveProjectInformationStream);

                return bfi.ReadFromRVTFile(rvtFile);
            }
            catch (Exception e)
            {
                _log.Warn("Unable to read basic file info for: " + rvtFile, e);
            }
            return null;
        }

        /// <summary>
        /// Prefers the user of the SLOG record found by FindLastClosestRecord. Without a SLOG file,
        /// or when it can't be read, it returns the basic file info username, and otherwise an
        /// empty string. Non-.rvt paths and any exception also give an empty string, and when a
        /// record is found the method returns before the cache cleanup below runs.
        /// </summary>
        internal string getUserName(RevitFile rf, BasicFileInfo bfi)
        {
            try
            {
                // Comparison is on the upper-cased path, so .rvt, .RVT and .Rvt all pass.
                if (!rf.FullPath.ToUpper().EndsWith(".RVT"))
                {
                    return "";
                }

                FileInfo finfo = new FileInfo(rf.FullPath);

                _log.Debug("Attempting to update the model user for: " + rf.RelativePath);

                var slogFullName = SLogFile.GetSLOGFilePath(rf.FullPath);
                if (!File.Exists(slogFullName))
                {
                    if (bfi != null)
                        return bfi.Username;

                    _log.Info("Did not find SLOG file, expected: " + slogFullName + " perhaps not a workshared file?");
                    return "";
                }

                SLogFile slogFile = null;
                // Check and insert happen under one lock so two concurrent calls for the same
                // model can't both try to Add the key, which would throw on the duplicate.
                lock (_slogFiles)
                {
                    if (!_slogFiles.ContainsKey(rf.FullPath))
                    {
                        slogFile = new SLogFile(slogFullName);
                        _slogFiles.Add(rf.FullPath, slogFile);
                    }
                    else
                    {
                        slogFile = _slogFiles[rf.FullPath];
                    }
                }
                
                if (!slogFile.ReadFile())
                {
                    if (bfi != null)
                        return bfi.Username;
                    return "";
                }

                SLogRecord stc = slogFile.FindLastClosestRecord("<", "STC");
                if (stc != null)
                {
                    _log.Debug("Matched model save time with SLOG record: " + stc);
                    return stc.User;
                }
                else
                {
                    _log.Debug("No matching SLOG STC record found for model: " + finfo.Name +
                        " (" + FileDetails.checkDateTimeRange(finfo.LastWriteTimeUtc, m => _log.Info(m)) + ")");

                }

                // Clean up any files in memory that haven't been accessed in around 3 Hours.
                lock (_slogFiles)
                {
                    // Keys are gathered first and removed afterwards, since removing from a
                    // Dictionary while enumerating it throws. This cleanup is reached only when no
                    // matching record was found.
                    var clean = new List<string>();
                    foreach (var slog in _slogFiles)
                    {
                        // An entry last read 3 h 1 min ago has TotalHours of about 3.02 and is
                        // evicted; one read 2 h 59 min ago stays.
                        if ((DateTime.Now - slog.Value.LastReadTime).TotalHours > 3)
                        {
                            clean.Add(slog.Key);
                        }
                    }
                    if (clean.Count > 0)
                        _log.Debug("Cleaning up " + clean.Count + " old in-memory files: " + string.Join(",", clean));
                    foreach (var removeKey in clean)
                    {
                        _slogFiles.Remove(removeKey);
                    }
                }
            }
            catch (FileNotFoundException fnfe)
            {
                // Missing files are logged at Info, other failures at Error without the stack
                // trace; both fall through to the empty-string result.
                _log.Info("File Not Found (SLOG file) - possibly not a workshared model?", fnfe);
            }
            catch (Exception e)
            {
                _log.Error("Unable to read data from SLOG file: " + e.GetType().Name + ":" + e.Message);
            }
            return "";
        }

        private DateTime getLastModifiedDateTime(RevitFile rf)
        {
            FileInfo finfo = new FileInfo(rf.FullPath);

            return FileDetails.checkDateTimeRange(finfo.LastWriteTimeUtc, m => _log.Info(m));
        }

        private long getSize(RevitFile rf)
        {
            FileInfo finfo = new FileInfo(rf.FullPath);
            return finfo.Length;
        }

        /// <summary>
        /// Returns a path string that's similar to "Project.GetPath()"
        /// ----------------------------------------------------
        /// workingFolder: D:\inetpub\wwwroot\RSAgent
        /// file: D:\inetpub\wwwroot\RSAgent\2_TestUpload\SampleModel.rvt
        /// 
        /// MakeRelativePathForFilter returns
        /// /2_TestUpload/SampleModel.rvt
        /// ----------------------------------------------------
        /// workingFolder: D:/inetpub\wwwroot\RevitServerRoot\SampleProject
        /// file         : D:/inetpub\wwwroot\RevitServerRoot\SampleProject\2_TestUploads\SampleModel.rvt
        /// 
        /// MakeRelativePathForFilter returns
        /// /2_TestUploads/SampleModel.rvt        
        /// </summary>
        internal string MakeRelativePathForFilter(string workingFolder, string file)
        {
            if (file == null)
            {
                return null;
            }
            // Every occurrence of the working folder is removed, case-insensitively, not just a
            // leading one; a file outside the folder keeps its full path, e.g. E:\x.rvt becomes
            // /E:/x.rvt.
            string path = replaceString(file, workingFolder, "", StringComparison.CurrentCultureIgnoreCase);
            path = path.TrimStart('\\');
            path = path.Replace('\\', '/');
            return "/" + path;
        }

        /// <summary>
        /// Replacement driven by IndexOf with the given comparison: it copies the text between
        /// matches and appends newValue in place of each match, e.g. "aXbxc" with "x" replaced by
        /// "" under an ignore-case comparison gives "abc".
        /// </summary>
        private string replaceString(string str, string oldValue, string newValue, StringComparison comparison)
        {
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                // Searching resumes after the match, so matches never overlap and inserted text is
                // never rescanned.
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }
        /// <summary>
        /// When the file no longer exists, only the three path fields are filled, and size, dates,
        /// user and version stay at their defaults. VersionNumber is set only when basic info was
        /// read: 1 with no previous details, otherwise one more than the old value, e.g. 4 becomes
        /// 5.
        /// </summary>
        internal FileDetails getFileDetails(RevitFile rf, FileDetails fdOld = null)
        {
            FileDetails fd = new FileDetails();

            if (File.Exists(rf.FullPath))
            {
                fd.Size = getSize(rf);
                fd.LastModifiedDateTime = getLastModifiedDateTime(rf);

                if (rf.FullPath.ToUpper().EndsWith(".RVT"))
                {
                    // Read before the user name because getUserName falls back to its Username.
                    BasicFileInfo bfi = getBasicFileInfoRVT(rf.FullPath);
                    fd.LastModifiedBy = getUserName(rf, bfi);

                    if (bfi != null)
                    {
                        _log.Info("Found Revit Version: " + bfi.BuildVersion + " for model: " + rf.FullPath);
                        fd.RevitBuild = bfi.BuildVersion;
                        fd.RevitVersion = bfi.RevitVersion;
                        fd.VersionNumber = (fdOld is null ? 1 : fdOld.VersionNumber + 1);
                    }
                }
            }

            fd.RelativePath = rf.RelativePath;
            fd.ProjectPath = rf.Project;
            fd.FullPath = rf.FullPath;

            return fd;
        }
    }
}
