/*
 * Collects per-file details for model files under a project's working directory. It filters path
 * lists, reads basic file info from RVT files, and works out who last saved a model from its SLOG
 * file. getFileDetails ties these together, calling getBasicFileInfoRVT and then passing that
 * result to getUserName as the fallback source. SLogFile objects are cached per RVT path in a
 * dictionary shared across calls and guarded with lock. Entries idle for more than three hours are
 * dropped. Read errors are logged and turn into null or empty results.
 */
using Dalrafen.ModelStorage;
using Telsavia.Tasks.Worksharing;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks
{
    internal class FileDetailsHelper
    {

        /// <summary>
        /// Matches paths with a four-digit number before ".rvt", such as "Model.0003.rvt", in any
        /// case. The pattern is unanchored, so the match can be anywhere in the path.
        /// </summary>
        public static Regex _BackupFiles = new Regex(".+\\.[0-9]{4}\\.rvt", RegexOptions.IgnoreCase);
        private static readonly log4net.ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keyed by RVT full path. Every read and write of it happens inside lock(_slogFiles).
        /// </summary>
        private Dictionary<string, SLogFile> _slogFiles;

        internal FileDetailsHelper()
        {
            _slogFiles = new Dictionary<string, SLogFile>();
        }

        /// <summary>
        /// Returns null for a null array and an empty list for an empty one. Backup names and paths
        /// failing the project filter are skipped. An exception for one path is logged, and only
        /// that path is dropped.
        /// </summary>
        internal IList<RevitFile> GetFileList(Dalrafen.IProjectMonitor.ProjectData projData, string[] files)
        {
            if (files == null)
            {
                return null;
            }

            var fileList = new List<RevitFile>();

            if (files.Length == 0)
            {
                return fileList;
            }

            foreach (var fullPath in files)
            {
                //exclude backup files...
                if (_BackupFiles.IsMatch(fullPath))
                {
                    //skip this file
                    continue;
                }

                try
                {
                    var f = new RevitFile
                    {
                        FullPath = fullPath,
                        RelativePath = Dalrafen.IProjectMonitor.FileDetails.extractRelativePath(projData.WorkingDirectory, fullPath),
                        Project = projData.ProjectName,
                        Include = true
                    };

                    // The filter sees a slash-separated path rooted at "/" from
                    // MakeRelativePathForFilter, not the RelativePath stored on the RevitFile.
                    if (!projData.PassesFilter(MakeRelativePathForFilter(projData.WorkingDirectory, fullPath)))
                    {
                        //skipping since it didn't pass the filter
                        continue;
                    }

                    fileList.Add(f);
                }
                catch (Exception e)
                {
                    _log.Error("Error processing file: " + fullPath, e);
                }
            }

            return fileList;
        }

        /// <summary>
        /// Returns null, after logging a warning, when the basic file info stream cannot be read.
        /// </summary>
        internal BasicFileInfo getBasicFileInfoRVT(string rvtFile)
        {
            try
            {

                var bfi_reader = new ModelBasicFileInfoStream(RVTReader.RVT.DataFormatVersion.HaveProjectInformationStream);
                return bfi_reader.ReadFromRVTFile(rvtFile);
            }
            catch (Exception e)
            {
                _log.Warn("Unable to read basic file info for: " + rvtFile, e);
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string for non-RVT files and whenever nothing better is found. If the
        /// SLOG file is missing or cannot be read, the user name from basic file info is used when
        /// bfi is not null.
        /// </summary>
        internal string getUserName(RevitFile rf, BasicFileInfo bfi)
        {
            var defUsername = "";

            try
            {
                if (!rf.FullPath.ToUpper().EndsWith(".RVT"))
                {
                    //block for handling DWG, RFA and IFC files... 
                    //also downloaded files?
                    return defUsername;
                }

                var fileInfo = new FileInfo(rf.FullPath);

                _log.Debug("Attempting to update the model user for: " + rf.RelativePath);

                var slogFile = SLogFile.GetSLOGFilePath(rf.FullPath);

                if (!File.Exists(slogFile))
                {
                    //didnt find the SLOG file - might not be a workshared file? use the model file save time to check in slog
                    if (bfi != null)
                    {
                        return bfi.Username;
                    }

                    _log.Info("Did not find SLOG file, expected: " + slogFile + " perhaps not a workshared file?");
                    return defUsername;
                }

                SLogFile slf = null;

                //BEGIN LOCKED
                lock (_slogFiles)
                {
                    // Reusing the cached object keeps one SLogFile per model across calls instead
                    // of building a new one every time.
                    if (!_slogFiles.ContainsKey(rf.FullPath)) //first key is the rvt file - should refresh the slog being used when the rvt file changes (if it changes).
                    {
                        slf = new SLogFile(slogFile);
                        _slogFiles.Add(rf.FullPath, slf); //need a read file process that isn't the first read or will create a new file every time
                    }
                    else
                    {
                        slf = _slogFiles[rf.FullPath];
                    }
                }
                //END LOCKED

                if (!slf.ReadFile())
                {
                    if (bfi != null)
                    {
                        return bfi.Username;
                    }

                    return defUsername;
                }

                // Control reaches the cache cleanup below only when no record is found. Every
                // earlier path returns first.
                var rec = slf.FindLastClosestRecord("<", "STC");

                if (rec != null)
                {
                    _log.Debug("Matched model save time with SLOG record: " + rec);
                    return rec.User; //is this UTC?
                }
                else
                {
                    _log.Debug("No matching SLOG STC record found for model: " + fileInfo.Name + " (" + Dalrafen.IProjectMonitor.FileDetails.checkDateTimeRange(fileInfo.LastWriteTimeUtc, m => _log.Info(m)) + ")");
                }

                //cleanup old entries?
                lock (_slogFiles)
                {
                    //iterate
                    var toRemove = new List<string>();
                    foreach (var kv in _slogFiles)
                    {
                        // Entries whose LastReadTime is more than three hours before now are
                        // removed. Keys are collected first because a Dictionary cannot be changed
                        // while it is enumerated.
                        if ((DateTime.Now - kv.Value.LastReadTime).TotalHours > 3)
                        {
                            toRemove.Add(kv.Key);
                        }
                    }
                    if (toRemove.Count > 0)
                    {
                        _log.Debug("Cleaning up " + toRemove.Count + " old in-memory files: " + String.Join(",", toRemove));
                    }

                    foreach (var key in toRemove)
                    {
                        _slogFiles.Remove(key);
                    }
                }
            }
            catch (FileNotFoundException fnfe)
            {
                //not a workshared model? or change in forums.
                _log.Info("File Not Found (SLOG file) - possibly not a workshared model?", fnfe);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to read data from SLOG file: " + ex.GetType().Name + ":" + ex.Message);
            }

            return defUsername;
        }

        private DateTime getLastModifiedDateTime(RevitFile rf)
        {
            var fileInfo = new FileInfo(rf.FullPath);
            return Dalrafen.IProjectMonitor.FileDetails.checkDateTimeRange(fileInfo.LastWriteTimeUtc, m => _log.Info(m));
        }

        private Int64 getSize(RevitFile rf)
        {
            var fileInfo = new FileInfo(rf.FullPath);
            return fileInfo.Length;
        }

        /// <summary>
        /// Strips every case-insensitive occurrence of workingFolder, trims leading backslashes and
        /// switches to forward slashes. Example: working folder "C:\Proj" and file
        /// "C:\proj\A\b.rvt" give "\A\b.rvt", then "A\b.rvt", then "A/b.rvt", returned as
        /// "/A/b.rvt".
        /// </summary>
        internal string MakeRelativePathForFilter(string workingFolder, string file)
        {
            if (file == null)
            {
                return null;
            }

            //case-insensitive replacement of the working folder
            var relativePath = replaceString(file, workingFolder, "", StringComparison.CurrentCultureIgnoreCase);
            relativePath = relativePath.TrimStart('\\');
            relativePath = relativePath.Replace('\\', '/');
            return "/" + relativePath;
        }

        /// <summary>
        /// Walks str with IndexOf under the given comparison, copying the text between matches and
        /// appending newValue for each match. Example: "xAbyab" with "ab", ignoring case and an
        /// empty newValue, copies "x", skips "Ab", copies "y", skips "ab", and returns "xy".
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
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Size and last modified time are set only when the file exists. Otherwise only the three
        /// path fields are filled. For RVT files, the build and version fields are set only when
        /// basic file info could be read. VersionNumber then becomes 1, or one more than fdOld's
        /// value when fdOld is given.
        /// </summary>
        internal Dalrafen.IProjectMonitor.FileDetails getFileDetails(RevitFile rf, Dalrafen.IProjectMonitor.FileDetails fdOld = null)
        {
            var fd = new Dalrafen.IProjectMonitor.FileDetails();

            if (File.Exists(rf.FullPath))
            {
                fd.Size = getSize(rf);
                fd.LastModifiedDateTime = getLastModifiedDateTime(rf);
                if (rf.FullPath.ToUpper().EndsWith(".RVT"))
                {
                    var bfi = getBasicFileInfoRVT(rf.FullPath);
                    // bfi is read first because getUserName falls back to its user name.
                    fd.LastModifiedBy = getUserName(rf, bfi);
                    if (bfi != null)
                    {
                        _log.Info("Found Revit Version: " + bfi.BuildVersion + " for model: " + rf.FullPath);
                        fd.RevitBuild = bfi.BuildVersion;
                        fd.RevitVersion = bfi.RevitVersion;
                        fd.VersionNumber = fdOld == null ? 1 : (fdOld.VersionNumber + 1);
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
