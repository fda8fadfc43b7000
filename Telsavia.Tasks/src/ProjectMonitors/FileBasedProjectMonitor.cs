/*
 * Tracks the model files of file-based projects in two ways. A periodic crawl compares what is on
 * disk with the project's stored file list. Between crawls, one file system watcher per project
 * raises DatabaseChanged for each matching file event. Initialize must run before watchers are
 * built, because it sets whether watchers are allowed and how large their buffers are.
 * CheckProjectFileWatches adds, replaces or drops watchers in _watchers under a lock, and each
 * watcher's handlers turn an event into a one-file ProjectChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrafen.IProjectMonitor;
using Watcher = Dalrafen.IProjectMonitor.Win32Replacements.FileSystemWatcher;
using log4net;

namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// Exported through MEF as the "FILEBASED" monitor of projects whose type is "File": a crawl
    /// lists the model files of the working folder (and the additional working folders) and reports
    /// them against the project's stored models; a file system watcher on each working folder
    /// raises DatabaseChanged for files added, changed, renamed or deleted in between.
    /// </summary>
    [Export(typeof(IProjMonitor))]
    [ExportMetadata("ProjectName", "FILEBASED")]
    class FileBasedProjectMonitor : IProjMonitor, IFileSystemWatcher
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly FileDetailsHelper _fdHelper = new FileDetailsHelper();
        /// <summary>
        /// Maps each ProjectId to its watcher. Every read and write goes through lock(_watchers),
        /// because the count is read while watches are rebuilt.
        /// </summary>
        private readonly Dictionary<int, Watcher> _watchers = new Dictionary<int, Watcher>();
        /// <summary>
        /// When true, CheckProjectFileWatches builds no watchers and HasWatchEvents reports false.
        /// </summary>
        private bool _disableWatchers;
        /// <summary>
        /// The buffer is 4096 bytes times this value, so the default 8 gives 32768 bytes.
        /// </summary>
        private int _bufferMultiple = 8;

        public string Name { get { return "FileBased"; } }
        public string DatabaseProjectLookup { get { return "FILE"; } }
        public double CrawlInterval { get; set; } = 60;
        public bool HasWatchEvents { get { return !_disableWatchers; } }
        public bool AllProjectIsOneRevitVersion { get { return false; } }
        public bool CollectUserChangeHistory { get; set; }
        public bool UseParallelProjectScan { get; set; }

        public event EventHandler DatabaseChanged;

        public int WatchCount { get { lock (_watchers) return _watchers.Count; } }

        public bool Initialize(IList<SettingValues> settings)
        {
            // The setting name is upper-cased before comparing, so any casing matches. A missing
            // or unparsable value leaves watchers enabled, because TryParse yields false.
            bool.TryParse(settings.FirstOrDefault(s => s.Setting.ToUpper() == "DISABLEFSWATCHERS")?.Value, out _disableWatchers);
            // This name must match exactly. A missing setting falls back to "8". A value that is
            // not a number makes TryParse yield 0, which watch raises to 1, giving a 4096-byte
            // buffer.
            int.TryParse(settings.FirstOrDefault(s => s.Setting == "FileSystemBufferMultiple")?.Value ?? "8", out _bufferMultiple);
            return true;
        }

        /// <summary>
        /// A working folder that can't be reached fails the crawl, so its models are not reported
        /// as removed. A stored model counts as changed when its file's size or write time (beyond
        /// one second, the precision the database keeps) differs.
        /// </summary>
        public bool Crawl(ProjectData pd, ref ProjectChanges changes)
        {
            // A null changes object also fails the crawl, with the same warning about the folder.
            if (changes == null || string.IsNullOrEmpty(pd.WorkingDirectory) || !Directory.Exists(pd.WorkingDirectory))
            {
                _log.Warn("The working folder of project " + pd.ProjectName + " can not be reached: " + pd.WorkingDirectory);
                return false;
            }
            var found = new FindRevitFiles(pd.WorkingDirectory, pd.Recurse, pd.AdditionalWorkingFolders, FileExtensionsConverter.GetFilterExtensions(pd.ValidExtensions), _log).FindFiles();
            // If no stored list exists, every file found is reported as added.
            var known = pd.Files ?? new List<FileDetails>();
            var seen = new HashSet<FileDetails>();
            foreach (var rf in _fdHelper.GetFileList(pd, found.ToArray()))
            {
                // Stored and found files are matched by relative path, ignoring case. Each found
                // file scans the whole stored list.
                var old = known.FirstOrDefault(f => string.Equals(f.RelativePath, rf.RelativePath, StringComparison.OrdinalIgnoreCase));
                if (old == null)
                {
                    (changes.addedFiles = changes.addedFiles ?? new List<FileDetails>()).Add(_fdHelper.getFileDetails(rf));
                    continue;
                }
                // This holds the stored entries themselves, so the removal pass below picks
                // exactly the entries that no found file matched.
                seen.Add(old);
                var fd = _fdHelper.getFileDetails(rf, old);
                var mods = (ProjectChanges.ModifiedType)0;
                if (fd.Size != old.Size) mods |= ProjectChanges.ModifiedType.Size;
                var age = fd.LastModifiedDateTime - old.LastModifiedDateTime;
                // A missing date on either side counts as a change. Duration ignores the sign:
                // stored 10:00:00.4 against found 10:00:01.2 differs by 0.8 s and is no change,
                // while a 2 s gap is a change.
                if (age == null || age.Value.Duration() > TimeSpan.FromSeconds(1)) mods |= ProjectChanges.ModifiedType.LastModifiedDate;
                // Only a size or date difference makes a file modified. A different user, build or
                // version alone does not.
                if (mods == 0) continue;
                if (!string.IsNullOrEmpty(fd.LastModifiedBy) && fd.LastModifiedBy != old.LastModifiedBy) mods |= ProjectChanges.ModifiedType.LastModifiedBy;
                // UNKNOWN marks a build or version that could not be read, so it never counts as a
                // change.
                if (fd.RevitBuild != "UNKNOWN" && fd.RevitBuild != old.RevitBuild) mods |= ProjectChanges.ModifiedType.RevitBuild;
                if (fd.RevitVersion != "UNKNOWN" && fd.RevitVersion != old.RevitVersion) mods |= ProjectChanges.ModifiedType.RevitVersion;
                // A modified file keeps its stored ExternalId and moves one version up. Every
                // modified entry is flagged Version along with its other flags.
                fd.VersionNumber = old.VersionNumber + 1;
                fd.ExternalId = old.ExternalId;
                (changes.modifiedFiles = changes.modifiedFiles ?? new Dictionary<FileDetails, ProjectChanges.ModifiedType>()).Add(fd, mods | ProjectChanges.ModifiedType.Version);
            }
            var removed = known.Where(f => !seen.Contains(f)).ToList();
            // When nothing was removed, removedFiles is left as the caller passed it.
            if (removed.Count > 0) changes.removedFiles = removed;
            return true;
        }

        /// <summary>
        /// Keeps one watcher on the working folder of each given project: new projects get one,
        /// projects no longer given lose theirs. True when every project is watched.
        /// </summary>
        public bool CheckProjectFileWatches(List<ProjectData> projects, List<ProjectData> changedOrAdded)
        {
            // Returns without touching existing watchers, so watchers built before the setting
            // changed stay in place.
            if (_disableWatchers) return false;
            lock (_watchers)
            {
                // The keys are copied with ToList first, because removing from a dictionary while
                // enumerating its keys throws.
                foreach (var id in _watchers.Keys.Where(id => !projects.Any(p => p.ProjectId == id)).ToList())
                {
                    _watchers[id].Dispose();
                    _watchers.Remove(id);
                }
                // Projects that have no watcher, or that appear in changedOrAdded, are watched
                // again. A null changedOrAdded rebuilds none. The filter enumerates projects, not
                // _watchers, so changing _watchers inside the loop is allowed.
                foreach (var pd in projects.Where(p => !_watchers.ContainsKey(p.ProjectId) || (changedOrAdded != null && changedOrAdded.Any(c => c.ProjectId == p.ProjectId))))
                {
                    if (_watchers.ContainsKey(pd.ProjectId)) _watchers[pd.ProjectId].Dispose();
                    // The old entry is removed before the new watcher is built. If building fails,
                    // the project is left unwatched rather than holding a disposed watcher.
                    _watchers.Remove(pd.ProjectId);
                    try
                    {
                        _watchers[pd.ProjectId] = watch(pd);
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged, not thrown, and shows up as a false result.
                        _log.Warn("Unable to watch the working folder of project " + pd.ProjectName + ": " + pd.WorkingDirectory, ex);
                    }
                }
                // An empty project list gives true.
                return projects.All(p => _watchers.ContainsKey(p.ProjectId));
            }
        }

        private Watcher watch(ProjectData pd)
        {
            var w = new Watcher(pd.WorkingDirectory)
            {
                IncludeSubdirectories = pd.Recurse,
                InternalBufferSize = 4096 * Math.Max(1, _bufferMultiple),
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size
            };
            var extensions = FileExtensionsConverter.GetFilterExtensions(pd.ValidExtensions);
            // The path is lower-cased before the extension test, so only lower-case filter
            // extensions can match. Paths that the backup pattern matches are skipped.
            Func<string, bool> isModel = path => extensions.Any(x => path.ToLower().EndsWith(x)) && !FileDetailsHelper._BackupFiles.IsMatch(path);
            w.Created += (s, e) => { if (isModel(e.FullPath)) raise(s, new ProjectChanges { addedFiles = new List<FileDetails> { details(pd, e.FullPath) } }); };
            // The event is reported as a date and size change without comparing it with stored
            // values.
            w.Changed += (s, e) => { if (isModel(e.FullPath)) raise(s, modified(details(pd, e.FullPath), ProjectChanges.ModifiedType.LastModifiedDate | ProjectChanges.ModifiedType.Size)); };
            // The file is gone by now, so the entry is built from its path alone and nothing is
            // read from disk.
            w.Deleted += (s, e) => { if (isModel(e.FullPath)) raise(s, new ProjectChanges { removedFiles = new List<FileDetails> { new FileDetails { FullPath = e.FullPath, ProjectPath = pd.WorkingDirectory, RelativePath = FileDetails.extractRelativePath(pd.WorkingDirectory, e.FullPath) } } }); };
            // Only the new name is tested against the filter. A model renamed to a non-model name
            // raises nothing.
            w.Renamed += (s, e) =>
            {
                if (!isModel(e.FullPath)) return;
                // Details are read from the new path, so RelativePath is the new one. FullPath is
                // then set back to the old path, so that the receiver can find the stored entry by
                // it.
                var fd = details(pd, e.FullPath);
                fd.RenamedFullPath = e.FullPath;
                fd.FullPath = e.OldFullPath;
                raise(s, modified(fd, ProjectChanges.ModifiedType.Path));
            };
            // The watcher's own error arguments are passed on, not a ProjectMonitorEventArgs, so
            // subscribers must check the argument type.
            w.Error += (s, e) => DatabaseChanged?.Invoke(s, e);
            // Events are enabled only after every handler is attached, so no early event is
            // missed.
            w.EnableRaisingEvents = true;
            return w;
        }

        private FileDetails details(ProjectData pd, string fullPath)
        {
            // The file's details are read while the event is handled. ProjectPath is then set to
            // the working folder.
            var fd = _fdHelper.getFileDetails(new RevitFile { FullPath = fullPath, Project = pd.ProjectName, RelativePath = FileDetails.extractRelativePath(pd.WorkingDirectory, fullPath) });
            fd.ProjectPath = pd.WorkingDirectory;
            return fd;
        }

        private static ProjectChanges modified(FileDetails fd, ProjectChanges.ModifiedType type)
        {
            return new ProjectChanges { modifiedFiles = new Dictionary<FileDetails, ProjectChanges.ModifiedType> { { fd, type } } };
        }

        private void raise(object sender, ProjectChanges changes)
        {
            // With no subscribers, the changes are dropped.
            DatabaseChanged?.Invoke(sender, new ProjectMonitorEventArgs(changes));
        }
    }
}
