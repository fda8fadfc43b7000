/*
 * Holds a folder and its folder type, both kept as strings.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class OneDriveProvider
    {
        public string onedriveFolder { get; set; }
        public string onedriveFolderType { get; set; }

    }
}
