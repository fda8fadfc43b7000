/*
 * Holds the settings of one unified sync task in internal static string properties. The process
 * therefore keeps a single shared copy that each assignment replaces.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    internal class UnifiedSyncTask
    {
        /// <summary>
        /// Two provider slots, each with a type and a provider value, alongside folder mapping,
        /// direction and filter options. All of them, flags and day counts included, are kept as
        /// text.
        /// </summary>
        public static string ProviderType1 { get; set; }
        public static string ProviderType2 { get; set; }
        public static string Provider1 { get; set; }
        public static string Provider2 { get; set; }
        public static string FolderMapping { get; set; }
        public static string Direction { get; set; }
        public static string ParallelProcessing { get; set; }
        public static string CreateFolders { get; set; }
        public static string IncludeSubFolders { get; set; }
        public static string ExcludeEmptyFolders { get; set; }
        public static string PropagateDelete { get; set; }
        public static string IncludeMetadata { get; set; }
        public static string FileWildcards { get; set; }
        public static string FilterByDate { get; set; }
        public static string ExcludeRevitFiles { get; set; }
        public static string ModifiedinLastXDays { get; set; }

    }
}
