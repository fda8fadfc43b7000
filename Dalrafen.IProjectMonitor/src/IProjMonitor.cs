using System;
using System.Collections.Generic;

namespace Dalrafen.IProjectMonitor
{
    /// <summary>
    /// A project monitor plug-in, exported through MEF and found by the monitoring service.
    /// Name is the project type it crawls; DatabaseProjectLookup selects its projects.
    /// </summary>
    public interface IProjMonitor
    {
        string Name { get; }
        double CrawlInterval { get; set; }
        bool HasWatchEvents { get; }
        bool AllProjectIsOneRevitVersion { get; }
        string DatabaseProjectLookup { get; }
        bool CollectUserChangeHistory { get; set; }
        bool UseParallelProjectScan { get; set; }

        bool Initialize(IList<SettingValues> settings);
        bool Crawl(ProjectData project, ref ProjectChanges changes);
    }

    /// <summary>
    /// A monitor that watches project folders and raises DatabaseChanged with ProjectMonitorEventArgs
    /// (or ErrorEventArgs) when files change.
    /// </summary>
    public interface IFileSystemWatcher
    {
        event EventHandler DatabaseChanged;
        int WatchCount { get; }
        bool CheckProjectFileWatches(List<ProjectData> projects, List<ProjectData> changedOrAdded);
    }
}
