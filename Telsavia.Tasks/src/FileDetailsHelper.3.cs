/*
 * Builds the list of Revit files for a project and collects the details of each file: size, last
 * write time, the user who last changed it, and its Revit build and version. GetFileList drops
 * numbered backup copies and files rejected by the project filter. getFileDetails reads
 * file-system data and, for .rvt files, reads basic file info and resolves the user through the
 * model's SLOG file. Parsed SLOG files are cached in _slogFiles per helper instance, and
 * getUserName both uses and prunes that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using log4net;
using Dalrafen.ModelStorage;
using Telsavia.Tasks.Worksharing;
using RVTReader.RVT;
using Dalrafen.IProjectMonitor;


namespace Telsavia.Tasks
{
    internal class FileDetailsHelper
    {
        /// <summary>
        /// The SLOG cache starts empty and belongs to this instance, so separate helpers do not
        /// share parsed SLOG files.
        /// </summary>
        internal FileDetailsHelper()
        {
            _slogFiles = new Dictionary<string, SLogFile>();
        }

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The key is the model's full path, not the SLOG path. An entry is reused on later calls
        /// for the same model and is guarded by lock wherever it is touched.
        /// </summary>
        private Dictionary<string, SLogFile> _slogFiles;

        /// <summary>
        /// A null array gives null, and an empty array gives an empty list. Each remaining
        /// non-backup path becomes a RevitFile marked Include and is kept only if
        /// projData.PassesFilter accepts its slash-form relative path. A failure on one path is
        /// logged and drops only that path.
        /// </summary>
        internal IList<RevitFile> GetFileList(ProjectData projData, string[] files)
        {
            if (files == null)
            {
                return null;
            }
            List<RevitFile> fileList = new List<RevitFile>();
            if (files.Length == 0)
            {
                return fileList;
            }
            foreach (string file in files)
            {
                if (!_BackupFiles.IsMatch(file))
                {
                    try
                    {
                        // RelativePath comes from FileDetails.extractRelativePath, while the
                        // filter below tests the separate "/sub/file" form built by
                        // MakeRelativePathForFilter.
                        RevitFile rf = new RevitFile() { FullPath = file, RelativePath = FileDetails.extractRelativePath(projData.WorkingDirectory, file), Project = projData.ProjectName, Include = true };
                        if (projData.PassesFilter(MakeRelativePathForFilter(projData.WorkingDirectory, file)))
                        {
                            fileList.Add(rf);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Error processing file: " + file, ex);
                    }
                }
            }
            return fileList;
        }

        /// <summary>
        /// Any failure while reading is logged as a warning and yields null, which callers treat as
        /// having no basic info.
        /// </summary>
        internal BasicFileInfo getBasicFileInfoRVT(string rvtFile)
        {
            try
            {
                ModelBasicFileInfoStream modelBasicFileInfoStream = new ModelBasicFileInfoStream(DataFormatVersion.HaveProjectInformationStream);
                BasicFileInfo bfi = modelBasicFileInfoStream.ReadFromRVTFile(rvtFile);
                return bfi;
            }
            catch (Exception ex)
            {
                _log.Warn("Unable to read basic file info for: " + rvtFile, ex);
            }
            return null;
        }

        /// <summary>
        /// The user is resolved in this order: a non-.rvt path gives "". A missing or unreadable
        /// SLOG falls back to bfi.Username, or "" when bfi is null. Otherwise a matching SLOG
        /// record's User is returned, and if there is no match, "" is returned after stale cache
        /// entries are pruned. Any exception also ends in "".
        /// </summary>
        internal string getUserName(RevitFile rf, BasicFileInfo bfi)
        {
            try
            {
                if (!rf.FullPath.ToUpper().EndsWith(".RVT"))
                {
                    return "";
                }
                var fi = new System.IO.FileInfo(rf.FullPath);

                _log.Debug("Attempting to update the model user for: " + rf.RelativePath);
                var slog = SLogFile.GetSLOGFilePath(rf.FullPath);
                if (!System.IO.File.Exists(slog)) // this file doesn't exist for a non-workshared model
                {
                    if (bfi != null)
                    {
                        return bfi.Username;
                    }
                    _log.Info("Did not find SLOG file, expected: " + slog + " perhaps not a workshared file?");
                    return "";
                }

                SLogFile sf = null;
                // The lookup or insert is locked so that concurrent callers on the same helper do
                // not both add the same key or corrupt the dictionary.
                lock (_slogFiles)
                {
                    if (!_slogFiles.ContainsKey(rf.FullPath))
                    {
                        sf = new SLogFile(slog);
                        _slogFiles.Add(rf.FullPath, sf);
                    }
                    else
                    {
                        sf = _slogFiles[rf.FullPath];
                    }
                }
                if (!sf.ReadFile())
                {
                    if (bfi != null)
                    {
                        return bfi.Username;
                    }
                    return "";
                }
                // Only when this search finds a record does the SLOG supply the user; a null
                // result falls through to logging and pruning.
                var record = sf.FindLastClosestRecord("<", "STC");

                if (record != null)
                {
                    _log.Debug("Matched model save time with SLOG record: " + record);
                    return record.User;
                }

                _log.Debug("No matching SLOG STC record found for model: " + fi.Name + " ("+FileDetails.checkDateTimeRange(fi.LastWriteTimeUtc, m => _log.Info(m)).ToString() + ")");

                // Pruning runs only on this no-match path. An entry whose LastReadTime is 4 hours
                // ago is removed, and one read 2 hours ago stays. Keys are gathered first because
                // the dictionary cannot be changed while it is being enumerated.
                lock (_slogFiles)
                {
                    // remove any slog files we haven't read in the past 3 hours
                    List<string> keysToRemove = new List<string>();
                    foreach (var kvp in _slogFiles)
                    {
                        if ((DateTime.Now - kvp.Value.LastReadTime).TotalHours > 3)
                        {
                            keysToRemove.Add(kvp.Key);
                        }
                    }
                    if (keysToRemove.Count > 0)
                    {
                        _log.Debug("Cleaning up " + keysToRemove.Count.ToString() + " old in-memory files: " + String.Join(",", keysToRemove));
                    }
                    foreach (var key in keysToRemove)
                    {
                        _slogFiles.Remove(key);
                    }

                }
            }
            catch (FileNotFoundException fnf)
            {
                _log.Info("File Not Found (SLOG file) - possibly not a workshared model?", fnf);
            }
            catch (Exception ex)
            {
                //we could not read the slog file, don't fail just because we couldn't read this file
                _log.Error("Unable to read data from SLOG file: " + ex.GetType().Name + ":" + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// The UTC last write time goes through FileDetails.checkDateTimeRange, which reports
        /// through _log.Info.
        /// </summary>
        private DateTime getLastModifiedDateTime(RevitFile rf)
        {
            var fi = new System.IO.FileInfo(rf.FullPath);
            return FileDetails.checkDateTimeRange(fi.LastWriteTimeUtc, m => _log.Info(m));
        }

        private long getSize(RevitFile rf)
        {
            var fi = new System.IO.FileInfo(rf.FullPath);
            return fi.Length;
        }

        /// <summary>
        /// For example, workingFolder "C:\Proj" and file "C:\Proj\Sub\A.rvt" become "\Sub\A.rvt",
        /// then "Sub\A.rvt", then "Sub/A.rvt", and finally "/Sub/A.rvt". Every case-insensitive
        /// occurrence of the folder is removed, not only the leading one.
        /// </summary>
        internal string MakeRelativePathForFilter(string workingFolder, string file)
        {
            if (file == null)
            {
                return null;
            }
            string result = replaceString(file, workingFolder, "", StringComparison.CurrentCultureIgnoreCase); //remove the front part of the path
            result = result.TrimStart(new char[] { '\\' }); //remove any leading slash
            result = result.Replace('\\', '/');
            return "/" + result; //filter needs to start with a slash
        }

        /// <summary>
        /// Copies the text between matches and appends newValue in place of each match, resuming
        /// the search after the match, so matches never overlap. For example, "abcab" with "ab"
        /// replaced by "" gives "c".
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
        /// Matches a dot, four digits and ".rvt" after at least one character, ignoring case.
        /// "Tower.0003.rvt" matches, but "Tower.rvt" and "Tower.03.rvt" do not.
        /// </summary>
        public static Regex _BackupFiles = new Regex(@".+\.[0-9]{4}\.rvt", RegexOptions.IgnoreCase);

        /// <summary>
        /// When the file is missing, only the three path fields are filled. Build, version and
        /// VersionNumber are set only when basic info could be read: VersionNumber is 1 with no
        /// previous details, or the previous number plus one, so 4 becomes 5.
        /// </summary>
        internal FileDetails getFileDetails(RevitFile rf, FileDetails fdOld = null)
        {
            FileDetails fd = new FileDetails();
            if (System.IO.File.Exists(rf.FullPath))
            {
                fd.Size = this.getSize(rf);
                fd.LastModifiedDateTime = this.getLastModifiedDateTime(rf);
                if (rf.FullPath.ToUpper().EndsWith(".RVT"))
                {
                    BasicFileInfo basicInfo = getBasicFileInfoRVT(rf.FullPath);
                    fd.LastModifiedBy = getUserName(rf, basicInfo);
                    if (basicInfo != null)
                    {
                        _log.Info("Found Revit Version: " + basicInfo.BuildVersion + " for model: " + rf.FullPath);
                        fd.RevitBuild = basicInfo.BuildVersion;
                        fd.RevitVersion = basicInfo.RevitVersion;
                        fd.VersionNumber = fdOld == null ? 1 : fdOld.VersionNumber + 1;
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
