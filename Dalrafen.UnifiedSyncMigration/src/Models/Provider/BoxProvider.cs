/*
 * Holds a folder and its folder type, both kept as strings.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class BoxProvider
    {
        public string boxFolder { get; set; }
        public string boxFolderType { get; set; }
    }
}
