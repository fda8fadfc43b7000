/*
 * Holds a folder and its folder type, both kept as strings.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class GoogleDriveProvider
    {
        public string googleDriveFolder { get; set; }
        public string googleDriveFolderType { get; set; }
    }
}
