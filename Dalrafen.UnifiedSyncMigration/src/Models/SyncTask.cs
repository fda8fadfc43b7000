/*
 * Holds the settings of one sync task in static properties. Because they are static, the whole
 * process shares a single copy rather than one copy per instance, and a new value replaces the old
 * one everywhere.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class SyncTask
    {
        public static string GoogleDriveFolderType { get; set; }
        public static string GoogleDriveFolder { get; set; }
        public static string SynchronizeOption { get; set; }
        public static string CreateSubfolders { get; set; }
        public static string IncludeSubFolders { get; set; }
        public static string ExcludeEmptyFolders { get; set; }
        public static string PropagateDelete { get; set; }
        public static string IncludeMetadata { get; set; }
        public static string FileWildcards { get; set; }
        public static string DateFilter { get; set; }
        /// <summary>
        /// Every setting, including counts such as NumberofDays and yes/no options, is stored as
        /// text, so callers must parse it.
        /// </summary>
        public static string NumberofDays { get; set; }
        public static string DestinationPath { get; set; }
        public static string VersionedFile { get; set; }
        public static string ZipFiles { get; set; }
        public static string Worksets { get; set; }

    }
}
