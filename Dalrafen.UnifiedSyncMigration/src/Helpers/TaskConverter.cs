/*
 * Converts one legacy sync task into the parameter list of a UnifiedSync task. Convert first
 * copies the old parameters by name into the static properties of SyncTask. GetProvider and
 * MakeProvider then turn the task's type and target into a source provider, and the destination
 * path into a network provider, each as a type name plus JSON. These and the remaining SyncTask
 * values go into the static properties of UnifiedSyncTask, whose non-null values become the
 * returned parameters. SyncTask and UnifiedSyncTask are shared static state, and GetProvider reads
 * SyncTask, so the fill step must run first.
 */
using Dalrafen.UnifiedSyncMigration.Models;
using Dalrafen.UnifiedSyncMigration.Models.Provider;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dalrafen.UnifiedSyncMigration.Helpers
{
    /// <summary>
    /// Turns a legacy sync task's parameters into the parameter set of a UnifiedSync task.
    /// </summary>
    public static class TaskConverter
    {
        /// <summary>
        /// Program writes this into the TaskType of each migrated task.
        /// </summary>
        public const string UnifiedSyncTaskType = "UnifiedSync";

        /// <summary>
        /// Fills SyncTask from the old parameters (by name), then UnifiedSyncTask from SyncTask and
        /// the task's provider, and returns the new parameters (their TaskScheduleId not yet set).
        /// </summary>
        public static List<TaskScheduleParameter> Convert(TaskSchedule task, List<TaskScheduleParameter> parameters)
        {
            // Every public static property of SyncTask is overwritten, with null when no old
            // parameter has its name, so no value from a previously converted task carries over;
            // with duplicate names the first parameter wins.
            foreach (var property in typeof(SyncTask).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                property.SetValue(null, parameters.FirstOrDefault(p => p.Name == property.Name)?.Value);
            }

            var source = GetProvider(task);
            // The destination is always a network path, built from the DestinationPath just filled
            // in above.
            var destination = MakeProvider(new NetworkProvider { networkPath = SyncTask.DestinationPath });

            UnifiedSyncTask.ProviderType1 = source.type;
            UnifiedSyncTask.Provider1 = source.json;
            UnifiedSyncTask.ProviderType2 = destination.type;
            UnifiedSyncTask.Provider2 = destination.json;
            // Properties set to null here are left out of the result by the filter below.
            UnifiedSyncTask.FolderMapping = null;
            UnifiedSyncTask.Direction = SyncTask.SynchronizeOption;
            UnifiedSyncTask.ParallelProcessing = null;
            UnifiedSyncTask.CreateFolders = SyncTask.CreateSubfolders;
            UnifiedSyncTask.IncludeSubFolders = SyncTask.IncludeSubFolders;
            UnifiedSyncTask.ExcludeEmptyFolders = SyncTask.ExcludeEmptyFolders;
            UnifiedSyncTask.PropagateDelete = SyncTask.PropagateDelete;
            UnifiedSyncTask.IncludeMetadata = SyncTask.IncludeMetadata;
            UnifiedSyncTask.FileWildcards = SyncTask.FileWildcards;
            UnifiedSyncTask.FilterByDate = SyncTask.DateFilter;
            UnifiedSyncTask.ExcludeRevitFiles = null;
            UnifiedSyncTask.ModifiedinLastXDays = SyncTask.NumberofDays;

            // Only non-null properties become parameters, named after the property; e.g. if no old
            // DateFilter parameter existed, FilterByDate is null and no FilterByDate parameter is
            // returned.
            return typeof(UnifiedSyncTask).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.GetValue(null) != null)
                .Select(property => new TaskScheduleParameter { Name = property.Name, Value = (string)property.GetValue(null) })
                .ToList();
        }

        /// <summary>
        /// The legacy task's source: its TaskType names the provider and its Target the folder.
        /// </summary>
        public static ActionProvider GetProvider(TaskSchedule task)
        {
            // Matching is case-insensitive through ToLower; any type not listed falls to a network
            // provider that uses Target as its path.
            switch (task.TaskType.ToLower())
            {
                case "a360download":
                    return MakeProvider(new AccProvider { sourceFolder = task.Target });
                case "boxsync":
                    return MakeProvider(new BoxProvider { boxFolder = task.Target });
                case "dropboxsync":
                    return MakeProvider(new DropBoxProvider { dropboxFolder = task.Target });
                case "egnytesync":
                    return MakeProvider(new EgnyteProvider { egnyteFolder = task.Target });
                case "googledrivesync":
                    // An old GoogleDriveFolder parameter takes precedence over Target.
                    return MakeProvider(new GoogleDriveProvider { googleDriveFolder = SyncTask.GoogleDriveFolder ?? task.Target, googleDriveFolderType = SyncTask.GoogleDriveFolderType });
                case "onedrivesync":
                    return MakeProvider(new OneDriveProvider { onedriveFolder = task.Target });
                case "procoresync":
                    return MakeProvider(new ProcoreProvider { procoreFolder = task.Target });
                case "projectwisedownload":
                    return MakeProvider(new ProjectWiseProvider { projectwisePath = task.Target, versionFile = SyncTask.VersionedFile });
                default:
                    return MakeProvider(new NetworkProvider { networkPath = task.Target });
            }
        }

        /// <summary>
        /// The provider's type is its class name without "Provider", e.g. "GoogleDrive".
        /// </summary>
        static ActionProvider MakeProvider(object provider)
        {
            // Replace drops every occurrence of "Provider" from the class name, so NetworkProvider
            // gives "Network"; json holds the provider's fields as Newtonsoft.Json writes them.
            return new ActionProvider
            {
                type = provider.GetType().Name.Replace("Provider", ""),
                json = JsonConvert.SerializeObject(provider)
            };
        }
    }
}
