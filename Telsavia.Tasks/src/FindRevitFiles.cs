/*
 * Walks a base directory and gathers the paths of files whose names end with one of the configured
 * extensions, skipping numbered backup copies when asked. FindFiles resets the shared
 * ConcurrentBag and starts either the enumerator-based walk (the default) or the array-based walk.
 * Each walk adds the files of a directory and then recurses into subdirectories that pass the name
 * filter, using Parallel.ForEach by default, which is why results go into a concurrent collection.
 * When additional working folders are given, they limit which directories contribute files and are
 * descended into, and they force recursion on. Errors on a file or directory are logged through
 * WriteLog and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dalrafen.Tasks;
using System.Collections.Concurrent;
using log4net;

namespace Telsavia.Tasks
{
    //baseDir - existing base directory to search for files
    public class FindRevitFiles
    { 
        //base folder
        private string _baseWorkingDir;
        /// <summary>
        /// _recurse is the value the walk uses and can be forced on by FindFiles. _recurseDefault
        /// keeps the constructor's choice and decides whether subfolders of additional folders also
        /// count.
        /// </summary>
        private bool _recurse = true;
        private bool _recurseDefault;
        /// <summary>
        /// With the default false, traverseDirectory skips every folder whose name starts with a
        /// dot.
        /// </summary>
        private bool _showHiddenUnixDirs;
        /// <summary>
        /// Both default to true and have no setter in this class, so the enumerator walk with
        /// parallel processing is the path normally taken.
        /// </summary>
        private bool _useEnumerate = true;
        private bool _useParallel = true;

        //List of files that we return to consumers
        private ConcurrentBag<string> foundFiles = null;
        private static Regex _backupRegex = new Regex(@".+\.[0-9]{4}\.rvt", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Leaves the extensions and the logger unset; the five-argument constructor is the one
        /// that supplies them.
        /// </summary>
        public FindRevitFiles(string dir)
        {
            _baseWorkingDir = dir;
            IgnoreNumericBackupFiles = true;
        }

        /// <summary>
        /// The lists are kept by reference, so later changes by the caller to
        /// additionalWorkingFolders or extensions affect later searches.
        /// </summary>
        public FindRevitFiles(string dir, bool recurse, IList<string> additionalWorkingFolders, IList<string> extensions, ILog log) : this(dir)
        {
            _baseWorkingDir = dir;
            IgnoreNumericBackupFiles = true;
            this.additionalWorkingFolders = additionalWorkingFolders;
            _recurse = recurse;
            _recurseDefault = recurse;
            _log = log;
            _validExtensions = extensions;
        }

        private ILog _log = null;
        private IList<string> _validExtensions;
        private IList<string> additionalWorkingFolders;
        /// <summary>
        /// When true, the value set by both constructors, names matching _backupRegex are left out
        /// of the results.
        /// </summary>
        public bool IgnoreNumericBackupFiles { get; set; }
        public bool HasAdditionalFolders
        {
            get
            {
                return (additionalWorkingFolders != null && additionalWorkingFolders.Count > 0);
            }
        }

        /// <summary>
        /// Each call starts with a fresh bag and returns a snapshot list whose order is not
        /// defined. A base directory that does not exist gives an empty list.
        /// </summary>
        public List<string> FindFiles()
        {
            foundFiles = new System.Collections.Concurrent.ConcurrentBag<string>();

            if (!Directory.Exists(_baseWorkingDir))
            {
                return foundFiles.ToList();
            }

            // _recurse is not restored afterwards, so once additional folders force it on, it
            // stays on for later calls on this instance.
            if (HasAdditionalFolders && !_recurse)
            {
                // users can specify additional folders to monitor
                _recurse = true; //ignore the value in this case
            }

            if (_useEnumerate)
            {
                getDirectoryContentsEnum(_baseWorkingDir);
            }
            else
            {
                getDirectoryContents(_baseWorkingDir);
            }

            return foundFiles.ToList();
        }

        /// <summary>
        /// using directory enumerator
        /// </summary>
        /// <param name="dInfo"></param>
        public void getFilesInDirectoryEnum(DirectoryInfo dInfo)
        {
            try
            {
                // The lower-cased full path is tested with EndsWith against each extension as
                // given, so an extension must be lower case to match anything. For example, ".rvt"
                // matches "A.RVT", but ".RVT" matches nothing.
                var files = System.IO.Directory.EnumerateFiles(dInfo.FullName).Where(file => _validExtensions.Any(file.ToLower().EndsWith)).ToList();
                _log.Debug(string.Format("Enumerated dir {0} has {1} files. (Extensions: {2})", dInfo.FullName, files.Count, string.Join(",",_validExtensions)));
                if (_useParallel)
                {
                    Parallel.ForEach(files, d =>
                   {
                       testValidFile(d, dInfo.FullName);
                   });
                }
                else
                {
                    foreach (var d in files)
                    {
                        testValidFile(d, dInfo.FullName);
                    }
                }
            }
            catch (Exception ex) //ignore anything that is not a valid file path etc.
            {
                // A failure here, such as denied access, loses only this directory's files; the
                // caller still goes on to its subdirectories.
                WriteLog("Exception in FindRevitFiles::GetFilesInDirectoryEnum: " + dInfo?.ToString() + " :" + ex.Message);
            }
        }

        /// <summary>
        /// The stored path is rebuilt from the directory and the file name. A path already in the
        /// bag is skipped, so a file reached twice is not added again.
        /// </summary>
        private void testValidFile(string d, string dir)
        {
            try
            {
                string fileName = Path.GetFileName(d);
                if (foundFiles.Contains(Path.Combine(dir, fileName)))
                {
                    return;
                }
                // With the flag set, "Plan.0007.rvt" is skipped and "Plan.rvt" is kept; with the
                // flag cleared, both are kept.
                if (!IgnoreNumericBackupFiles || !_backupRegex.IsMatch(fileName.Trim())) //don't include any back up files
                {
                    foundFiles.Add(Path.Combine(dir, fileName));
                }
            }
            catch (Exception ex)
            {
                WriteLog("Exception in FindRevitFiles::TestValidFile(): " + d + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Without additional folders, every directory passes. Otherwise a directory passes when
        /// any listed folder accepts it: through PathExt.IsSubPathOfOrEqual when the constructor
        /// asked for recursion, or through PathExt.IsEqual when it did not.
        /// </summary>
        public bool passesAdditionalFoldersTest(string dir)
        {
            if (!HasAdditionalFolders)
            {
                return true;
            }
            foreach (string x in additionalWorkingFolders)
            {
                if (_recurseDefault)
                {
                    if (PathExt.IsSubPathOfOrEqual(dir, x))
                    {
                        return true;
                    }
                }
                else
                {
                    if (PathExt.IsEqual(dir, x))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The files of a directory are collected only if the directory passes the
        /// additional-folder test. Subdirectories are visited only while _recurse is set.
        /// </summary>
        public void getDirectoryContentsEnum(string directory)
        {
            DirectoryInfo dInfo = new DirectoryInfo(directory);
            IEnumerable<DirectoryInfo> dirInfos = null;

            if (passesAdditionalFoldersTest(directory))
            {
                getFilesInDirectoryEnum(dInfo);
            }
            if (_recurse)
            {
                try
                {
                    dirInfos = dInfo.EnumerateDirectories();
                }
                catch (Exception)
                {
                    // Files already collected from this directory stay in the bag; only its
                    // subdirectories are skipped.
                    return; //invalid directory
                }
                List<string> localRecursionDirs = new List<string>();

                if (HasAdditionalFolders)
                {
                    // Subdirectories whose trimmed names end, ignoring case, in ".rvt", "_temp" or
                    // "_backup" are skipped, and so are hidden dot folders. For example,
                    // "Tower.rvt", "Site_TEMP" and ".git" are not entered. With additional
                    // folders, each remaining subdirectory must also pass
                    // passesAdditionalFoldersTest before it is descended into.
                    localRecursionDirs = dirInfos.Where(x => (!x.Name.Trim().ToLower().EndsWith(".rvt") &&
                        traverseDirectory(x.Name) &&
                        !x.Name.Trim().ToLower().EndsWith("_temp") &&
                        !x.Name.Trim().ToLower().EndsWith("_backup"))) //don't look in any folder that ends rvt
                    .Select(x => x.FullName).ToList();

                    List<string> folderList = new List<string>();
                    foreach (string tmp in localRecursionDirs)
                    {
                        if (passesAdditionalFoldersTest(tmp))
                        {
                            folderList.Add(tmp);
                        }
                    }
                    localRecursionDirs = folderList;
                }
                else
                {
                    localRecursionDirs = dirInfos.Where(x => (!x.Name.Trim().ToLower().EndsWith(".rvt") &&
                        traverseDirectory(x.Name) &&
                        !x.Name.Trim().ToLower().EndsWith("_temp") &&
                        !x.Name.Trim().ToLower().EndsWith("_backup"))) //don't look in any folder that ends rvt
                    .Select(x => x.FullName).ToList();
                }

                // Recursive calls nest Parallel.ForEach, so many directories can add to foundFiles
                // at once, which the concurrent bag allows.
                if (_useParallel)
                {
                    Parallel.ForEach(localRecursionDirs, d =>
                   {
                       getDirectoryContentsEnum(d);
                   });
                }
                else
                {
                    foreach (string d in localRecursionDirs)
                    {
                        getDirectoryContentsEnum(d);
                    }
                }
            }
        }

        /// <summary>
        /// The extension is checked on the trimmed, lower-cased file name, and the stored path is
        /// built as dir followed by a backslash and the file name.
        /// </summary>
        private void testValidFileExt(FileInfo d, string dir)
        {
            try
            {
                if (foundFiles.Contains(dir + @"\" + d.Name))
                {
                    return;
                }

                //files need to have extension
                if (_validExtensions.Any(x => d.Name.Trim().ToLower().EndsWith(x)) && (!IgnoreNumericBackupFiles || !_backupRegex.IsMatch(d.Name.Trim()))) //don't include any back up files
                {
                    foundFiles.Add(dir + @"\" + d.Name);
                }
            }
            catch (Exception ex)
            {
                WriteLog("Exception in FindRevitFiles::TestValidFileExt(): " + d.FullName + " : " + ex.Message);
            }
        }

        private void getFilesInDirectory(DirectoryInfo dInfo)
        {
            if (_useParallel)
            {
                Parallel.ForEach(dInfo.GetFiles(), d =>
                   {
                       testValidFileExt(d, dInfo.FullName);
                   });
            }
            try
            {
                foreach (System.IO.FileInfo d in dInfo.GetFiles())
                {
                    testValidFileExt(d, dInfo.Name);
                }
            }
            catch (Exception ex)
            {
                WriteLog("Exception in FindRevitFiles::GetFilesInDirectory: " + ex.Message);
            }
        }

        /// <summary>
        /// Array-based counterpart of getDirectoryContentsEnum, used only when _useEnumerate is
        /// false; it applies the same additional-folder test and subdirectory name filter.
        /// </summary>
        private void getDirectoryContents(string dirToFindInRecursion)
        {
            DirectoryInfo dInfo = new DirectoryInfo(dirToFindInRecursion);
            DirectoryInfo[] localRecursionDirs = new DirectoryInfo[0];

            if (passesAdditionalFoldersTest(dirToFindInRecursion))
            {
                getFilesInDirectory(dInfo);
            }

            // only if the user wants to recurse through the main directories
            if (_recurse)
            {
                try
                {
                    localRecursionDirs = dInfo.GetDirectories();
                }
                catch (Exception)
                {
                    return; //invalid directory
                }
                try
                {
                    //depending on what type of operation we are doint
                    //we need a different evaluator
                    List<string> localRecursionDirs1;
                    if (HasAdditionalFolders)
                    {
                        localRecursionDirs1 = localRecursionDirs.Where(x => (!x.Name.Trim().ToLower().EndsWith(".rvt") &&
                            traverseDirectory(x.Name) && 
                            !x.Name.Trim().ToLower().EndsWith("_temp") &&
                            !x.Name.Trim().ToLower().EndsWith("_backup"))) //don't look in any folder that ends rvt
                        .Select(x => x.FullName).ToList();

                        List<string> folderList = new List<string>();
                        foreach (string tmp in localRecursionDirs1)
                        {
                            if (passesAdditionalFoldersTest(tmp))
                            {
                                folderList.Add(tmp);
                            }
                        }
                        localRecursionDirs1 = folderList;
                    }
                    else
                    {
                        localRecursionDirs1 = localRecursionDirs.Where(x => (!x.Name.Trim().ToLower().EndsWith(".rvt") &&
                            traverseDirectory(x.Name) &&
                            !x.Name.Trim().ToLower().EndsWith("_temp") &&
                            !x.Name.Trim().ToLower().EndsWith("_backup"))) //don't look in any folder that ends rvt
                        .Select(x => x.FullName).ToList();
                    }
                    if (_useParallel)
                    {
                        Parallel.ForEach(localRecursionDirs1, d =>
                       {
                           getDirectoryContentsEnum(d);
                       });
                    }
                    else
                    {
                        foreach (string d in localRecursionDirs1)
                        {
                            // Each sequential descent has its own try, so one failing subtree is
                            // logged without stopping its siblings.
                            try
                            {
                                getDirectoryContents(d);
                            }
                            catch (Exception ex)
                            {
                                WriteLog("Exception in FindRevitFiles::GetDirectoryContents: " + d + " :" + ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog("Exception in FindRevitFiles::GetDirectoryContents: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Does nothing when no logger was supplied, as with the single-argument constructor;
        /// otherwise it logs at Warn level.
        /// </summary>
        private void WriteLog(string msg)
        {
            if(_log != null)
            {
                _log.Warn(msg);
            }
        }

        /// <summary>
        /// A name not starting with "." always passes, and a dot name passes only when hidden
        /// folders are enabled. For example, ".cache" is rejected by default.
        /// </summary>
        private bool traverseDirectory(string name)
        {
            return ((name.StartsWith(".") && _showHiddenUnixDirs) || !name.StartsWith("."));
        }
    
    }
}
