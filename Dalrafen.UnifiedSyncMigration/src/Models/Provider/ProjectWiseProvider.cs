/*
 * Holds a path and a versionFile setting, both kept as strings.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class ProjectWiseProvider
    {
        public string projectwisePath { get; set; }
        public string versionFile { get; set; }

    }
}
